/*
 * Shows how many penguins remain in the current level: on enable it shows the level's total and
 * subscribes to the relay's count updates until disabled. Each update pulses the number, and a
 * count of zero or less swaps it for the completion icon.
 */
using UnityEngine;
using Holoville.HOTween;

public class PenguinMission : MonoBehaviour {

	public tk2dSprite icon;
	public tk2dSprite completeIcon;
	public tk2dTextMesh textMesh;


	void OnEnable () {
		completeIcon.gameObject.SetActive(false);
		textMesh.gameObject.SetActive(true);
		textMesh.text = JMFUtils.GM.CurrentLevel.numberOfPenguin.ToString();
		textMesh.Commit();

		JMFRelay.OnChangeRemainPenguinForDisplay += OnChangeRemainPenguinForDisplay;

	}

	
	void OnDisable() {
		JMFRelay.OnChangeRemainPenguinForDisplay -= OnChangeRemainPenguinForDisplay;
	}

	void OnChangeRemainPenguinForDisplay(int remainCount){
		textMesh.text = remainCount.ToString();
		textMesh.Commit();
		AnimateGain(textMesh.gameObject);

		if(remainCount <= 0){
			completeIcon.gameObject.SetActive(true);
			textMesh.gameObject.SetActive(false);
			AnimateGain(completeIcon.gameObject);
		}
	}

	Tweener AnimateGain(GameObject go)
    {
    	// Completing an earlier pulse with the same id resets it to its resting scale before the
    	// next one starts.
    	HOTween.Complete(go.GetInstanceID());
        // Two yoyo loops scale up to 1.5 and back, returning the object to its starting scale.
        TweenParms parms = new TweenParms().Prop("localScale", Vector3.one*1.5f).IntId(go.GetInstanceID()).Loops(2, LoopType.Yoyo).Ease(EaseType.EaseInOutQuad);
		return HOTween.To(go.transform, 0.2f, parms);
    }
}
