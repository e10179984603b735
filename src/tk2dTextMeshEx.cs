using UnityEngine;
using System.Collections;

public static class tk2dTextMeshEx
{
	/// <summary>
	/// Counts the shown number (commas ignored) to target over secs, ending exactly on target.
	/// </summary>
	public static void			IncreaseNumberWithAnimation(tk2dTextMesh text, int target, float secs)
	{
		int from;
		int.TryParse((text.text ?? "").Replace(",", ""), out from);
		text.StartCoroutine(CoIncrease(text, from, target, secs));
	}

	static IEnumerator			CoIncrease(tk2dTextMesh text, int from, int target, float secs)
	{
		for(float time = 0f; time < secs; time += Time.deltaTime)
		{
			Show(text, (int)Mathf.Lerp(from, target, time / secs));
			yield return null;
		}
		Show(text, target);
	}

	static void					Show(tk2dTextMesh text, int number)
	{
		text.text = string.Format("{0:#,###0}", number);
		text.Commit();
	}
}
