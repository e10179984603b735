/*
 * Shows the level-failed popup from a FailInfo passed as the parameter: the level number, this
 * run's score and the level's best record. Each button and escape closes the popup with a
 * FAIL_RESULT: CLOSE for level and escape, REPLAY for replay.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

public class FailPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
	public Camera				cam;
	public tk2dTextMesh			title;
	public tk2dTextMesh			scoreText;
	public tk2dTextMesh			bestText;

	public GameObject[]			rewards;
	private Sequence			seq;
	private FailInfo			info;
	
	#region System
		public void					DoDataExchange() {}
		
		private void				Awake() { Director.InspectPublicField(this); }
	#endregion
	
	#region Callback
		public void					OnEnterPopup(object param)
		{
			// The direct cast throws if param is not a FailInfo. No check is made first.
			this.info = (FailInfo)param;

			title.text = string.Format("LEVEL {0}", info.level.GlobalIndex);
			title.Commit();
			// Scores get thousands separators: 12500 shows as "12,500".
			scoreText.text = string.Format("{0:#,###0}", info.score);
			scoreText.Commit();
			bestText.text = string.Format("{0:#,###0}", info.level.record.Score);
			bestText.Commit();

			BMSoundHelper.Play("gameover");
			BMSoundHelper.Play("popup");
		}

		public void					OnLeavePopup()
		{
			BMSoundHelper.Play("popdown");
		}

		void						OnEscape()
		{
			// Escape gives the same result as the level button.
			Scene.ClosePopup("FailPopup", FAIL_RESULT.CLOSE);
		}

		void						OnClickLevel(tk2dUIItem item)
		{
			BMSoundHelper.Play("button_click");

			Scene.ClosePopup("FailPopup", FAIL_RESULT.CLOSE);
		}

		void						OnClickReplay(tk2dUIItem item)
		{
			BMSoundHelper.Play("button_click");

			Scene.ClosePopup("FailPopup", FAIL_RESULT.REPLAY);
		}
	#endregion
}
