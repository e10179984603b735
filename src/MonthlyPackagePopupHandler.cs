/*
 * Sells the monthly package. A buy request goes to the store, and on success the purchase month is
 * recorded, the rewards are credited and saved, ads are turned off and the popup closes with true.
 * Close and escape return false.
 */
using UnityEngine;
using System;

public class MonthlyPackagePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	#region IHandlerBase implementation

	/// <summary>
	/// Does the data exchange.
	/// 팝업이 열릴때 데이터를 설정.
	/// </summary>
	public void DoDataExchange () {
	}

	/// <summary>
	/// Ons the enter popup.
	/// 팝업이 열릴때.
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void OnEnterPopup (object param) {
	}

	/// <summary>
	/// Ons the leave popup.
	/// 팝업이 닫힐때
	/// </summary>
	public void OnLeavePopup () {
	}

	#endregion

	void OnClickBuy(tk2dUIItem item) {
		var shopItem = PriveLio.Context.UncleBill.GetShopItemByID("monthlypackage");
        // The purchase callback releases the lock before checking success, and a failed purchase
        // leaves the popup open.
        Scene.Lock("Loading...");
        PriveLio.Store.UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, delegate (bool success)
        {
            Scene.Unlock();
            if (success)
            {
                var record = DataContainer<Data.Root>.Data.gameData.record;
                // Only the month number, 1 to 12, is kept; a purchase in March stores 3.
                record.packageBuyToMonth = System.DateTime.Now.Month;
                DataContainer<Data.Root>.Data.gameData.SaveContext();

                foreach (var reward in shopItem.rewards)
                {
                    PriveLio.Wallet.Gain(reward.itemId, reward.count);
                }
                PriveLio.Wallet.Save();

                PriveLio.Context.AdManager.Stop();
                BannerAnchor.BannerActive = false;
                Scene.ClosePopup("MonthlyPackagePopup", true);
            }
        });
	}

	void OnClickClose() {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("MonthlyPackagePopup", false);
	}

	void OnEscape() {
		Scene.ClosePopup("MonthlyPackagePopup", false);
	}

}
