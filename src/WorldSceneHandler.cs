/*
 * Runs the world map scene. On entry it selects the furthest opened theme and level, builds the
 * maps around them, and puts the character on the current level or walks it there from the
 * previous level. It then scrolls to the character. While scrolling, neighbouring themes are built
 * when the camera passes the edge of the loaded range, and themes far from it are torn down. Level
 * clicks pass through episode unlock checks to the ready popup. isMove blocks clicks while reward
 * or walk animations run. seq holds the endless bounce loop and is killed before any new move.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PriveLio.Diagnostics;
using System.Collections.Generic;

public class WorldSceneHandler : MonoBehaviour, IHandlerBase, IGameScene {

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

	
	/// <summary>
	/// Highest global level number shown on the map. Both WorldMapTheme.Setup and MoveCharacter
	/// compare against it.
	/// </summary>
	public static int lastLevel = 1230;
    private Data.Level currentLevel;
    private bool isMove = false;
    private Sequence seq;

    public tk2dUIScrollableArea scroll;
    
    public GameObject ME;

    /// <summary>
    /// Both dictionaries are cleared and refilled by Setup each time the loaded themes change. They
    /// only hold episodes of loaded themes.
    /// </summary>
    public static Dictionary<Data.Episode, LevelItem> episodeGateDic = new Dictionary<Data.Episode, LevelItem>();
    public static Dictionary<Data.Episode, LevelItem> jewelBoxDic = new Dictionary<Data.Episode, LevelItem>();
    public WorldMapTheme[] worldMapThemes;

    public GameObject[] themeClouds;
    public GameObject loadingLabel;
    /// <summary>
    /// Loaded themes; after each update they are sorted by theme index, so the first and last
    /// entries give lowestTheme and highestTheme.
    /// </summary>
    private List<WorldMapTheme> loadedWorldMapThemes = new List<WorldMapTheme>();

    private float lowestThemeYPos = 0.0f;
    private float highestThemeYPos = 0.0f;
    private WorldMapTheme lowestTheme = null;
    private WorldMapTheme highestTheme = null;
    
    private void Awake()
    {
        Debugger.Assert(scroll != null);
        Debugger.Assert(ME != null);
    }

    #region Handler
    public void DoDataExchange()
    {
    }
    #endregion

    public void OnEnterScene(object param)
    {
        // The parameter is the move type: "READY" or "MOVE" walks the character, and any other
        // value just places it.
        string paramstr = (string)param;
        LevelItem.onClickLevel += OnClickLevel;
	    

        Scene.ShowOverlay("WorldOverlay");

        // The order matters: the level is chosen inside the current theme, and that theme's items
        // must exist before MoveCharacter indexes them. Scrolling reads the character's final
        // position.
        SetCurrentTheme();
        SetCurrentLevel();
        UpdateWorldMapThemesWithNewIndex(DataContainer<Data.Root>.Data.currentTheme.Index);

        MoveCharacter(paramstr);
        ScrollMoveToCharacter();
    }

    /// <summary>
    /// Picks the last opened theme in list order; if none is opened, the current theme stays.
    /// </summary>
    private void SetCurrentTheme()
    {
        Data.Theme lastTheme = DataContainer<Data.Root>.Data.currentTheme;
        foreach (Data.Theme theme in DataContainer<Data.Root>.Data.themes)
		{
			if (theme.record.IsOpened) lastTheme = theme;
		}

        Debugger.Assert(lastTheme != null);
        DataContainer<Data.Root>.Data.currentTheme = lastTheme;
    }

    private void OnScroll()
    {
        UpdateWorldLevelItems();
    }

    
    private void UpdateWorldLevelItems()
    {       
        // Viewport (1,1) and (0,0) give the world y of the camera's top and bottom edges.
        float cam_top_y = cam.ViewportToWorldPoint(Vector3.one).y;
        float cam_bot_y = cam.ViewportToWorldPoint(Vector3.zero).y;

        if (highestTheme == null || lowestTheme == null) { return; }
        
        // Only one direction loads per call. The coroutine calls this again afterwards, so loading
        // continues one theme at a time until the camera is covered.
        if (cam_top_y > highestTheme.BgBounds.max.y)
        {
            if (highestTheme.theme.Index + 1 < worldMapThemes.Length)
            {
                StartCoroutine(CoUpdateWorld(highestTheme.theme.Index + 1));
            }
        }
        else if (cam_bot_y < lowestTheme.BgBounds.min.y)
        {
            if ((lowestTheme.theme.Index - 1) >= 0)
            {
                StartCoroutine(CoUpdateWorld(lowestTheme.theme.Index - 1));
            }
        }
    }

    private IEnumerator CoUpdateWorld(int index)
    {
        // A frame passes first, so the label is drawn before the rebuild runs.
        loadingLabel.SetActive(true);

        yield return null;

        UpdateWorldMapThemesWithNewIndex(index);
        
        yield return null;

        UpdateWorldLevelItems();

        loadingLabel.SetActive(false);
    }

    /// <summary>
    /// Adds the theme at index to the loaded set and rebuilds every loaded theme.
    /// </summary>
    private void UpdateWorldMapThemesWithNewIndex(int index)
    {
        if (!loadedWorldMapThemes.Contains(worldMapThemes[index]))
        {            
            loadedWorldMapThemes.Add(worldMapThemes[index]);
        }

        if (loadedWorldMapThemes.Count == 1)
        {
            lowestTheme = loadedWorldMapThemes[0];
            highestTheme = loadedWorldMapThemes[0];
        }

        for (int i = 0; i < loadedWorldMapThemes.Count; i++)
        {
            // Nothing is dropped while fewer than three are loaded. Because the check runs on each
            // pass, dropping stops once the count falls below three. Example: loaded {2,3,4},
            // index 5 → {2,3,4,5}; 2 is dropped, then 3, leaving {4,5}.
            if (loadedWorldMapThemes.Count < 3) { break; } //load all for issue #402

            if (Mathf.Abs(index - loadedWorldMapThemes[i].theme.Index) > 1)
            {
                loadedWorldMapThemes[i].AbandonLevelItems();
                loadedWorldMapThemes[i].gameObject.SetActive(false);
                loadedWorldMapThemes.Remove(loadedWorldMapThemes[i]);
                // Stepping i back keeps the loop from skipping the entry that shifts into the
                // removed slot.
                i--;
            }
        }

        jewelBoxDic.Clear();
        episodeGateDic.Clear();

        for (int i = 0; i < worldMapThemes.Length; i++)
        {            
            bool isLoaded = loadedWorldMapThemes.Contains(worldMapThemes[i]);
            worldMapThemes[i].gameObject.SetActive(isLoaded);
            
            if (isLoaded)
            {
                // Data themes and worldMapThemes are paired by array position.
                Data.Theme theme = DataContainer<Data.Root>.Data.themes[i];
                // Abandoning first gets past Setup's early return, so the items are rebuilt and
                // re-registered in the cleared dictionaries.
                worldMapThemes[i].AbandonLevelItems();
                worldMapThemes[i].Setup(theme);                
            }

            if (i - 1 >= 0)
            {
                themeClouds[i - 1].SetActive(isLoaded);
            }

            if (i < themeClouds.Length)
            {
                themeClouds[i].SetActive(isLoaded);
            }
        }


        loadedWorldMapThemes.Sort(delegate(WorldMapTheme s1, WorldMapTheme s2)
        {
            return s1.theme.Index.CompareTo(s2.theme.Index);
        });

        lowestTheme = loadedWorldMapThemes[0];
        highestTheme = loadedWorldMapThemes[loadedWorldMapThemes.Count - 1];
        

        for (int i = 0; i < themeClouds.Length; i++)
        {
            themeClouds[i].SetActive(false);
        }

        // For each loaded theme k, clouds k−1 and k are shown, clamped to the array; e.g. theme 3
        // shows clouds 2 and 3, and theme 0 shows cloud 0.
        for (int i = 0; i < loadedWorldMapThemes.Count; i++)
        {
            themeClouds[Mathf.Max(0, loadedWorldMapThemes[i].theme.Index - 1)].SetActive(true);
            themeClouds[Mathf.Min(themeClouds.Length - 1, loadedWorldMapThemes[i].theme.Index)].SetActive(true);
        }
    }

    private void MoveCharacter(string moveType)
    {
        // Passed on as useSpline: true walks along one theme's spline, and false tweens straight
        // across a theme boundary.
        bool finalLevel = true;
        // At or past the cap (e.g. GlobalIndex 1231 with lastLevel 1230), the character goes back
        // one level, and no walk is played.
        if (currentLevel.GlobalIndex - 1 >= lastLevel) // issue #242
        {
            if (currentLevel.Index != 0)
            {
                currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevel.Index - 1];
            }
            else // 언락된 레벨이 조각의 첫 번째 레벨일때 한단계 낮은 조각으로 옮김 issue #255
            {
                DataContainer<Data.Root>.Data.currentTheme = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index - 1];
                UpdateWorldMapThemesWithNewIndex(DataContainer<Data.Root>.Data.currentTheme.Index);
                currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[DataContainer<Data.Root>.Data.currentTheme.LevelCount - 1];
            }

            moveType = "NONE";
            Debugger.Assert(currentLevel != null, "MoveCharacter : Null currentLevel");
            StartCoroutine(CoRewardJewelBox()); // issue #243
        }

        if (moveType.Equals("READY") || moveType.Equals("MOVE"))
        {
            Data.Theme fromTheme = null;
            Data.Theme toTheme = null;
            Data.Level fromLevel = null;
            Data.Level toLevel = null;

			if (DataContainer<Data.Root>.Data.currentTheme.Index > 0 && currentLevel.Index == 0)//issue #255
            {
				int lastLevelIndex = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index - 1].levels.Length - 1;
                fromTheme = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index - 1];
                // The walk starts on the previous theme's items, so that theme is built too.
                UpdateWorldMapThemesWithNewIndex(fromTheme.Index);
                toTheme = DataContainer<Data.Root>.Data.currentTheme;
                fromLevel = DataContainer<Data.Root>.Data.themes[DataContainer<Data.Root>.Data.currentTheme.Index - 1].levels[lastLevelIndex];
                toLevel = currentLevel;
                finalLevel = false;
            }
            else
            {
                fromTheme = DataContainer<Data.Root>.Data.currentTheme;
                toTheme = fromTheme;
                // Inside one theme the walk starts from the level just before the current one.
                fromLevel = DataContainer<Data.Root>.Data.currentTheme.levels[currentLevel.Index - 1];
                toLevel = currentLevel;
            }

            Debugger.Assert(fromTheme != null, "MoveCharacter : Null fromTheme");
            Debugger.Assert(toTheme != null, "MoveCharacter : Null toTheme");
            Debugger.Assert(fromLevel != null, "MoveCharacter : Null fromLevel");
            Debugger.Assert(toLevel != null, "MoveCharacter : Null toLevel");
            StartCoroutine(CoRewardJewelBox(fromTheme, toTheme, fromLevel, toLevel, finalLevel, moveType));
        }
        else
        {
            // No walk: items are refreshed, the character is set on the current level's item, and
            // the bounce and jewel boxes are restarted.
            WorldMapTheme titem = worldMapThemes[DataContainer<Data.Root>.Data.currentTheme.Index];
            Debugger.Assert(titem != null, "titem is null");
            titem.UpdateLevel();

            ME.transform.position = worldMapThemes[DataContainer<Data.Root>.Data.currentTheme.Index].levelItems[currentLevel.Index].transform.position;
            CharacterBounce();
            SetJewelBox();
        }
    }

    private void ScrollMoveToCharacter()
    {
        // The first five levels of the first theme keep the scroll at the origin.
        if (DataContainer<Data.Root>.Data.currentTheme.Index == 0 && (currentLevel.Index >= 0 && currentLevel.Index < 5))
        {
            scroll.contentContainer.transform.localPosition = Vector3.zero;
        }
        else
        {
            // The character's offset from y=7 becomes a scroll fraction; e.g. y=27 with content
            // 100 and visible 10 gives 20/90 ≈ 0.22.
            float ypos = Mathf.Abs(ME.transform.localPosition.y - 7.0f);
            scroll.Value = ypos / (scroll.ContentLength - scroll.VisibleAreaLength);
        }        
    }                       

    /// <summary>
    /// The last opened level in array order becomes current; if none is opened, level 0 is used.
    /// </summary>
    private void SetCurrentLevel()
    {
        int i = 0;
        for (int j = 0; j < DataContainer<Data.Root>.Data.currentTheme.levels.Length; j++)
        {
            if (DataContainer<Data.Root>.Data.currentTheme.levels[j].Opened)
            {
                i = DataContainer<Data.Root>.Data.currentTheme.levels[j].Index;
            }
        }

        currentLevel = DataContainer<Data.Root>.Data.currentTheme.levels[i];

        Debugger.Assert(currentLevel != null);
    }

    private IEnumerator CoRewardJewelBox()
    {
        Data.Episode episode = DataContainer<Data.Root>.Data.GetEpisode(DataContainer<Data.Root>.Data.currentTheme, currentLevel);
        // A reward is given only when it is unclaimed, the level is cleared and the coin amount is
        // positive. isMove blocks clicks until the popup closes.
        if (!episode.record.GainedReward && currentLevel.record.Cleared && episode.rewardCoin > 0) // issue #243
        {
            isMove = true;
            WorldMapTheme t = worldMapThemes[DataContainer<Data.Root>.Data.currentTheme.Index];
            LevelItem lvItem = t.levelItems[currentLevel.Index];
            StartCoroutine(lvItem.CoOpenJewelBox());
            yield return new WaitForSeconds(5f);
            Scene.ShowPopup("EpisodeClearPopup", episode, delegate(object obj)
            {
                isMove = false;
                lvItem.SetJewelBox(episode);
            });
        }
    }

    /// <summary>
    /// A reward is checked only when fromLevel is the last level of its episode. In every branch
    /// CoNextLevel runs next; in the reward case it waits until the popup closes.
    /// </summary>
    private IEnumerator CoRewardJewelBox(Data.Theme fromTheme, Data.Theme toTheme, Data.Level fromLevel, Data.Level toLevel, bool useSpline, string moveType)
    {
        Data.Episode fEpisode = DataContainer<Data.Root>.Data.GetEpisode(fromTheme, fromLevel);
        int lvIdx = fEpisode.levels.Count - 1;
        if (fEpisode.levels[lvIdx] == fromLevel) // 제일 첫 에피소드의 첫 레벨(0-0)을 플레이할 때 에피소드 보상 #122
        {
            if (!fEpisode.record.GainedReward && fromLevel.record.Cleared && fEpisode.rewardCoin > 0) // issue #243
            {
                isMove = true;
                WorldMapTheme fTheme = worldMapThemes[fromTheme.Index];
                LevelItem fItem = fTheme.levelItems[fromLevel.Index];
                StartCoroutine(fItem.CoOpenJewelBox());
                yield return new WaitForSeconds(5f);
                Scene.ShowPopup("EpisodeClearPopup", fEpisode, delegate(object obj) 
                {
                    fItem.SetJewelBox(fEpisode);
                    StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType)); 
                });
            }
            else 
            {
                StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType)); 
            }
        }
        else 
        {
            StartCoroutine(CoNextLevel(fromTheme, toTheme, fromLevel, toLevel, useSpline, moveType));
        }
        yield return null;
    }

    private IEnumerator CoNextLevel(Data.Theme fromTheme, Data.Theme toTheme, Data.Level fromLevel, Data.Level toLevel, bool useSpline, string moveType)
    {
        isMove = true;

        Debugger.Assert(fromLevel != null);
        Debugger.Assert(toLevel != null);
        // The walk assumes the player came from a cleared level to an opened one.
        Debugger.Assert(fromLevel.record.Cleared);
        Debugger.Assert(toLevel.Opened);

        WorldMapTheme fTheme = worldMapThemes[fromTheme.Index];
        Debugger.Assert(fTheme != null, "fTheme is null");

        WorldMapTheme tTheme = worldMapThemes[toTheme.Index];
        Debugger.Assert(tTheme != null, "tTheme is null");

        LevelItem fItem = fTheme.levelItems[fromLevel.Index];
        Debugger.Assert(fItem != null);

        LevelItem tItem = tTheme.levelItems[toLevel.Index];
        Debugger.Assert(tItem != null);

        

        // The bounce loop is stopped so it does not fight the walk's position changes.
        if (seq != null)
            seq.Kill();

        ME.transform.position = fItem.transform.position + new Vector3( 0,-0.2f,0);

        // For a cleared level all three stars are hidden and shown again one by one. Example:
        // Grade 2 pops stars 0 and 1 in at 0.3s and 0.6s.
        if (fromLevel.record.Cleared)
        {
            fItem.emptyStars.SetActive(true);

            fItem.stars[0].gameObject.SetActive(false);
            fItem.stars[1].gameObject.SetActive(false);
            fItem.stars[2].gameObject.SetActive(false);
        }
        else
        {
            fItem.emptyStars.SetActive(false);
        }

        for (int i = 0; i < fItem.stars.Length; i++)
        {
            if (i < fromLevel.record.Grade)
            {
                fItem.stars[i].spriteName = "icon_star";
                fItem.stars[i].scale = Vector3.one * 0.5f;
                yield return new WaitForSeconds(0.3f);
                fItem.stars[i].gameObject.PopupFadeIn(0.3f);
            }
        }

        yield return new WaitForSeconds(0.3f);

        if (useSpline)
        {
            float dur = 0.5f;
            float time = 0.0f;
            float tVal = 0.0f;
            // Interpolation uses distances on fTheme's path only, which is why walks between
            // themes take the tween branch.
            float tDelta = tItem.splinePos - fItem.splinePos;

            while(time < dur)
            {
                time += Time.deltaTime;
                tVal = fItem.splinePos + tDelta * time / dur;

                Vector3 pos = fTheme.path.GetPointByDistance(tVal);
                ME.transform.position = pos;                

                yield return null;
            }

            // The last frame can overshoot dur, so the character is set exactly on the target.
            ME.transform.position = tItem.transform.position + new Vector3(0, -0.2f, 0);
        }
        else
        {
            HOTween.To(ME.transform, 0.5f, new TweenParms().Prop("position", tItem.transform.position + new Vector3(0, -0.2f, 0)).Ease(EaseType.Linear));
        }
        

        

        yield return new WaitForSeconds(0.5f);

        ParticlePlayer pp = BMPool.GetItem<ParticlePlayer>("ConvertToSpecial_02", null);
        pp.transform.position = tItem.transform.position;
        pp.Play();

        BMSoundHelper.Play("change_block");
        yield return new WaitForSeconds(0.5f);

        tItem.UpdateItem(DataContainer<Data.Root>.Data.currentTheme, toLevel);
        yield return new WaitForSeconds(0.5f);

        // isMove is cleared first, otherwise the OnClickLevel call below would return at once.
        isMove = false;

        if (moveType.Equals("READY"))
        {
            OnClickLevel(tItem, DataContainer<Data.Root>.Data.currentTheme, toLevel);
        }
        
        yield return new WaitForSeconds(1.0f);
        CharacterBounce();
    }

    public void OnLeaveScene()
    {
        isMove = false;
        if (seq != null)
            seq.Kill();
        // Undoes the subscription made in OnEnterScene, so a later entry does not add a second
        // handler.
        LevelItem.onClickLevel -= OnClickLevel;        
        Scene.CloseOverlay("WorldOverlay");
    }

    private void OnClickLevel(LevelItem item, Data.Theme theme, Data.Level level)
    {
        if (isMove)
            return;

        BMSoundHelper.Play("button_click");

        Debugger.Assert(theme != null);
        Debugger.Assert(level != null);
        DataContainer<Data.Root>.Data.currentTheme = theme;
        currentLevel = level;        

        Data.Episode episode = DataContainer<Data.Root>.Data.GetEpisode(theme, level);
        
        // Only an episode's first level is gated. With enough stars it is opened and saved; if it
        // was already opened it passes; otherwise the purchase popup decides, and a true result
        // updates the gate sign.
        if (level == episode.levels[0])
        {            
            if (DataContainer<Data.Root>.Data.TotalStarCount >= episode.requireStarCount)
            {
                episode.record.IsOpened = true;
                episode.SaveContext();
                ShowReadyPopup(level);                
            }
            else if (episode.record.IsOpened)
            {
                ShowReadyPopup(level);                
            }
            else
            {                
                Scene.ShowPopup("EpisodePurchasePopup", episode, delegate(object isOpen)
                {
                    bool ret = (bool)isOpen;
                    if (ret)
                    {
                        item.SetEpisodeSign(episode);
                    }
                });                
            }
        }
        else
        {
            ShowReadyPopup(level);
        }
        UpdateEpisodeSign();
    }

    private void ShowReadyPopup(Data.Level level)
    {
        Scene.ShowPopup("PlayReadyPopup", level, delegate(object param)
        {
            // Only the PLAY result leaves the scene; any other result keeps the map.
            READY_RESULT res = (READY_RESULT)param;
            if (res == READY_RESULT.PLAY)
            {
                Scene.ChangeTo("PlayScene", level);
            }
        });
    }

    private void CharacterBounce()
    {
        if (seq != null)
            seq.Kill();

        Vector3 orgPos = ME.transform.localPosition;
        // Loops(-1) repeats forever until seq.Kill. Each cycle waits 0.2s, dips 0.25 over 0.3s,
        // then returns over 0.6s, ending at 1.1s.
        seq = new Sequence(new SequenceParms().Loops(-1));
        seq.Insert(0.2f, HOTween.To(ME.transform, 0.3f, new TweenParms().Prop("localPosition", ME.transform.localPosition + new Vector3(0, -0.25f, 0)).Ease(EaseType.Linear)));
        seq.Append(HOTween.To(ME.transform, 0.6f, new TweenParms().Prop("localPosition", orgPos).Ease(EaseType.Linear)));
        seq.Play();
    }

    private void SetJewelBox()
    {
        foreach(Data.Episode episode in jewelBoxDic.Keys)
        {
            jewelBoxDic[episode].SetJewelBox(episode);
        }
    }

    /// <summary>
    /// The current episode's gate item must be in episodeGateDic, so its theme has to be loaded.
    /// </summary>
    private void UpdateEpisodeSign()
    {
        Data.Episode episode = DataContainer<Data.Root>.Data.GetEpisode(DataContainer<Data.Root>.Data.currentTheme, currentLevel);
        CheckUnlockedEpisode(episode);
        LevelItem item = episodeGateDic[episode];

        if (episode.levels[0] == currentLevel)
        {
            item.SetEpisodeSign(episode);
        }
    }

    private void OnEscape()
    {
        Scene.ChangeTo("MainScene");        
    }

    /// <summary>
    /// Opens and saves the episode once the total stars reach its requirement.
    /// </summary>
    private void CheckUnlockedEpisode(Data.Episode episode)
    {
        if (episode.requireStarCount <= DataContainer<Data.Root>.Data.TotalStarCount)
        {
            episode.record.IsOpened = true;
            episode.SaveContext();
        }                       
    }
}
