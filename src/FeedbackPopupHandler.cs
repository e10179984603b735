/*
 * Asks the player for feedback. Each input handler returns early while Scene.IsPopupShowing is
 * true. The feedback button sets an "EMAIL_FEEDBACK" recover point, goes to the help link and
 * closes the popup. The no button only closes it.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

public class FeedbackPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
	#region System
		public void					DoDataExchange() {}
		
		private void				Awake() { Director.InspectPublicField(this); }
	#endregion
	
	#region Callback
		public void					OnEnterPopup(object param)
		{
			BMSoundHelper.Play("popup");
		}

		public void					OnLeavePopup()
		{
			BMSoundHelper.Play("popdown");
		}

		void						OnEscape()
		{
			if(Scene.IsPopupShowing)
				return;

			Scene.ClosePopup("FeedbackPopup");
		}

		void						OnClickFeedback(tk2dUIItem item)
		{
			if(Scene.IsPopupShowing)
				return;

			// The recover point is set before leaving the app for the help link.
			Platform.SetRecoverPoint("EMAIL_FEEDBACK");
			Director.LinkToHelp();
			BMSoundHelper.Play("button_click");
			Scene.ClosePopup("FeedbackPopup");
		}

		void						OnClickNO(tk2dUIItem item)
		{
			if(Scene.IsPopupShowing)
				return;

			BMSoundHelper.Play("button_click");
			Scene.ClosePopup("FeedbackPopup");
		}
    #endregion
}
