using UnityEngine;
using Holoville.HOTween;

public static class GameObjectExtensions
{
	/// <summary>
	/// Shows the object fading in: its sprite's alpha from 0, or its scale from 0 without a sprite.
	/// </summary>
	public static void			PopupFadeIn(this GameObject go, float secs)
	{
		go.SetActive(true);
		tk2dSprite sprite = go.GetComponent<tk2dSprite>();
		if(sprite != null)
		{
			Color color = sprite.color;
			sprite.color = new Color(color.r, color.g, color.b, 0f);
			HOTween.To(sprite, secs, "color", new Color(color.r, color.g, color.b, 1f));
		}
		else
		{
			Vector3 scale = go.transform.localScale;
			go.transform.localScale = Vector3.zero;
			HOTween.To(go.transform, secs, "localScale", scale);
		}
	}
}
