using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// One level on the world map (pooled prefab "Level"). The tk2dUIItem on the prefab sends
/// "OnClick"; a click on an opened level is passed on through onClickLevel.
/// </summary>
public class LevelItem : MonoBehaviour
{
    public static event Action<LevelItem, Data.Theme, Data.Level> onClickLevel;

    public Data.Level level;
    public Data.Theme theme;
    public float splinePos;

    public tk2dTextMesh numberText;
    public tk2dSprite bg;
    public GameObject emptyStars;
    public tk2dSprite[] stars = new tk2dSprite[3];
    // Episode gate on an episode's first level, with the sign telling the stars it needs.
    public GameObject gate;
    public tk2dTextMesh signText;
    // Jewel box on an episode's last level.
    public tk2dSprite jewelBox;

    /// <summary>
    /// Clears what a previous use of this pooled item left: level, stars, gate and jewel box.
    /// </summary>
    public void ResetObjects()
    {
        level = null;
        theme = null;
        splinePos = 0f;
        emptyStars.SetActive(false);
        for (int i = 0; i < stars.Length; i++)
            stars[i].gameObject.SetActive(false);
        gate.SetActive(false);
        jewelBox.gameObject.SetActive(false);
    }

    public void UpdateItem(Data.Theme theme, Data.Level level)
    {
        this.theme = theme;
        this.level = level;

        numberText.text = level.GlobalIndex.ToString();
        numberText.Commit();
        bg.SetSprite(level.Opened ? "level_open" : "level_lock");

        emptyStars.SetActive(level.record.Cleared);
        for (int i = 0; i < stars.Length; i++)
        {
            bool gained = i < level.record.Grade;
            stars[i].gameObject.SetActive(gained);
            if (gained)
            {
                stars[i].spriteName = "icon_star";
                stars[i].scale = Vector3.one * 0.5f;
            }
        }
    }

    public void SetEpisodeGate(Data.Episode ep)
    {
        signText.text = ep.requireStarCount.ToString();
        signText.Commit();
        SetEpisodeSign(ep);
    }

    /// <summary>
    /// The gate stands while the episode is not opened.
    /// </summary>
    public void SetEpisodeSign(Data.Episode ep)
    {
        gate.SetActive(!ep.record.IsOpened);
    }

    public void SetJewelBox(Data.Episode ep)
    {
        jewelBox.gameObject.SetActive(true);
        jewelBox.SetSprite(ep.record.GainedReward ? "jewelbox_open" : "jewelbox_close");
    }

    /// <summary>
    /// The box shakes (two scale pulses), then shows as open.
    /// </summary>
    public IEnumerator CoOpenJewelBox()
    {
        jewelBox.gameObject.SetActive(true);
        HOTween.To(jewelBox.transform, 0.25f, new TweenParms().Prop("localScale", Vector3.one * 1.2f).Loops(4, LoopType.Yoyo).Ease(EaseType.EaseInOutQuad));
        yield return new WaitForSeconds(1f);
        jewelBox.SetSprite("jewelbox_open");
    }

    private void OnClick()
    {
        if (level != null && level.Opened && onClickLevel != null)
            onClickLevel(this, theme, level);
    }
}
