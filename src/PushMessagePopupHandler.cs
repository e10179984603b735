/*
 * Shows a pushed control-center message. OnEnterPopup stores the message, SetPushMessage fills the
 * description and reward text, and the same message is handed back to the caller when the popup
 * closes.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class PushMessagePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

    public TextMesh description;
    public TextMesh RewardInfo;

    ControlCenter.Msg msg;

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
        msg = (ControlCenter.Msg)param;
        Debugger.Assert(msg != null, "message is null");

        SetPushMessage();
	}

	/// <summary>
	/// Ons the leave popup.
	/// 팝업이 닫힐때
	/// </summary>
	public void OnLeavePopup () {
	}

	#endregion

	void OnClickClose() {
		BMSoundHelper.Play("button_click");
        Scene.ClosePopup("PushMessagePopup", msg);
	}

    void OnEscape() {
        Scene.ClosePopup("PushMessagePopup", msg);
    }

    void SetPushMessage() {
        // If the message has neither an item nor a description, the text meshes keep whatever they
        // showed before.
        if (string.IsNullOrEmpty(msg.item) && string.IsNullOrEmpty(msg.desc))
            return;

        Debugger.Log("ControlCenter.ShowMessage - " + msg.idx);

        string description = WWW.UnEscapeURL(msg.desc);
        string rewardInfo = string.Empty;
        if (!string.IsNullOrEmpty(msg.item)) {
            try {
                // A failure in this conversion or in the item lookup is caught and logged below;
                // the reward text stays empty while the description still shows.
                int amount = System.Convert.ToInt32(msg.amount);
                Debugger.Assert(amount > 0, "ControlCenter.ShowMessage amount is Zero");
                    
                string item;
                // gamemoney is shown as coin; any other id uses the name of the matching inventory
                // item.
                if (msg.item == "gamemoney") {
                    item = "coin";
                } else {
                    InventoryItem inventory = PriveLio.Context.UncleBill.GetInventoryItemByID(msg.item);
                    Debugger.Assert(inventory != null, "ControlCenter.Showmessage inventory item not found " + msg.item);
                    item = inventory.name;
                }

                // A newline is added after a non-empty description when the message carries a
                // reward.
                description += string.IsNullOrEmpty(msg.desc) ? string.Empty : "\n";
                rewardInfo += item + " " + amount;
            }
            catch (System.Exception e) {
                Debugger.LogError("PushMessagePopup.SetPushMessage " + e.ToString()); 
            }
        }
    
        this.description.text = description;
        this.RewardInfo.text = rewardInfo;
    }
}
