/*
 * Shows the episode-clear popup. On entry it credits the episode's coin reward, saves the wallet,
 * marks the reward as gained on the episode record and saves that, then shows the amount. The OK
 * button closes the popup.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;

public class EpisodeClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
	public TextMesh				description;
	public tk2dTextMesh			rewardCoin;
	
	#region System
		public void					DoDataExchange() {}
		
		private void				Awake() { Director.InspectPublicField(this); }
	#endregion
	
	#region Callback
		public void					OnEnterPopup(object param)
		{
			PriveLio.Diagnostics.Debugger.Assert(param is Data.Episode, "EpisodeClearPopupHandler.OnEnterPopup : Param is wrong.");

			Data.Episode episode = (Data.Episode)param;
			// The credit happens on every entry. GainedReward is set and saved straight after, so
			// later code can check it.
			Wallet.Gain("coin", episode.rewardCoin, "clear");
			Wallet.Save();
			episode.record.GainedReward = true;
			episode.SaveContext();

			// A reward of 50 shows as "+50".
			rewardCoin.text = string.Format("+{0}", episode.rewardCoin);
			rewardCoin.Commit();
			description.text = "Episode is cleared.\nChallenge the next episode!";

			BMSoundHelper.Play("popup");
		}

		public void					OnLeavePopup()
		{
			BMSoundHelper.Play("popdown");
		}

		void						OnClickOK(tk2dUIItem item)
		{
			BMSoundHelper.Play("button_click");

			Scene.ClosePopup("EpisodeClearPopup");
		}
	#endregion
}
