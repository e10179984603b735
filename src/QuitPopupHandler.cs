using UnityEngine;

/// <summary>
/// Quit confirmation; close and escape just dismiss it.
/// </summary>
public class QuitPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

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

	void OnClickClose(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("QuitPopup");
	}

	void OnClickQuit() {
		BMSoundHelper.Play("button_click");
		// Quitting goes through the native interface rather than closing the popup.
		PriveLio.NativeInterface.ApplicationQuit();
	}

	void OnEscape() {
		Scene.ClosePopup("QuitPopup");
	}
}
