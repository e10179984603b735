/*
 * Handles the popup for a locked episode. It shows how many more stars the episode needs, closes
 * with false on escape or close, and closes with true on OK. The unlock button buys the "key01"
 * shop item. On success it gains and then uses one key, opens the episode, closes the popup with
 * true and stops the banner ad if one is active.
 */
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using Data;

public class EpisodePurchasePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
	public tk2dTextMesh			requireCount;
	public tk2dTextMesh			requireStarCountText;

	private Episode				episode;
	
	#region System
		public void					DoDataExchange() {}
		
		private void				Awake() { Director.InspectPublicField(this); }
	#endregion
	
	#region Callback
		public void					OnEnterPopup(object param)
		{
			PriveLio.Diagnostics.Debugger.Assert(param is Episode, "EpisodePurchasePopupHandler.OnEnterPopup : Param is wrong.");

			episode = (Episode)param;
			SetRequireStarCount();
		}

		public void					OnLeavePopup()
		{
		}

		void						SetRequireStarCount()
		{
			PriveLio.Diagnostics.Debugger.Assert(episode != null, "EpisodePurchasePopupHandler.SetRequireStarCount : Param is wrong.");

			// Needed stars minus the player's total: 30 required with 22 earned shows 8. The
			// result goes negative once the total exceeds the requirement.
			int requireStar = episode.requireStarCount - DataContainer<Root>.Data.TotalStarCount;
			requireStarCountText.text = requireStar.ToString();
			requireStarCountText.Commit();
		}

		void						OnEscape()
		{
			// Escape is ignored while the scene is locked, for example during the purchase below.
			if(Scene.IsLocked)
				return;

			Scene.ClosePopup("EpisodePurchasePopup", false);
		}

		void						OnClickClose(tk2dUIItem item)
		{
			BMSoundHelper.Play("button_click");

			Scene.ClosePopup("EpisodePurchasePopup", false);
		}

		void						OnClickOK(tk2dUIItem item)
		{
			BMSoundHelper.Play("button_click");

			Scene.ClosePopup("EpisodePurchasePopup", true);
		}

		void						OnClickUnlock(tk2dUIItem item)
		{
			PriveLio.Diagnostics.Debugger.Assert(episode != null, "EpisodePurchasePopupHandler.SetRequireStarCount : Param is wrong.");

			BMSoundHelper.Play("button_click");

			// 하드코딩.
			ShopItem shopItem = Context.UncleBill.GetShopItemByID("key01");

			// The lock stays until the store callback runs. Scene.Unlock runs whether the purchase
			// succeeds or fails.
			Scene.Lock("Loading...");
			Store.UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, (success)=>{
				Scene.Unlock();
				if(success)
				{
					// The key is credited and saved, then spent right after the episode is marked
					// opened. The wallet ends with the same key count it started with.
					Wallet.Gain("key01", 1, "iap");
					Wallet.Save();

					episode.record.IsOpened = true;
					episode.SaveContext();

					Wallet.Use("key01", 1);
					Wallet.Save();

					Scene.ClosePopup("EpisodePurchasePopup", true);

					// A successful unlock also stops the ad manager and clears the banner flag.
					if(BannerAnchor.BannerActive)
					{
						Context.AdManager.Stop();
						BannerAnchor.BannerActive = false;
					}
				}
			});
		}
	#endregion
}
