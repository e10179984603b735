using UnityEngine;

/// <summary>
/// Paged help popup that shows exactly one page of pages at a time, starting from the first each
/// time it opens.
/// </summary>
public class HowToPlayPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	public GameObject[] pages;

	int pageIndex;

	void Awake() {
		Director.InspectPublicField(this);
	}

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
		pageIndex = 0;
		UpdatePage(pageIndex);
	}

	/// <summary>
	/// Ons the leave popup.
	/// 팝업이 닫힐때
	/// </summary>
	public void OnLeavePopup () {
	}

	#endregion


	void OnEscape() {
		Scene.ClosePopup("HowToPlayPopup");
	}

	void OnClickClose(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("HowToPlayPopup");
	}

	void OnClickNext() {
		BMSoundHelper.Play("button_click");
		// Index is not clamped; past the last page every page is hidden, so the last page needs
		// the OK button.
		UpdatePage(++pageIndex);
	}

	void OnClickOk() {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("HowToPlayPopup");
	}

	void UpdatePage(int index) {
		for (int i = 0; i < pages.Length; i++)
			pages[i].SetActive(index == i);
	}
}
