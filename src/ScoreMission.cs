/*
 * Shows the level's first score target, digit-grouped, whenever enabled.
 */
using UnityEngine;

public class ScoreMission : MonoBehaviour {

	public tk2dTextMesh textMesh;

	void OnEnable () {
		textMesh.text = JMFUtils.GM.CurrentLevel.scoreToReach[0].ToString("N0");
	}
}
