/*
 * Runs the pause popup. It mirrors and edits the sound settings and closes with a PAUSE_RESULT of
 * resume, restart or quit for the caller to act on; help and feedback act without closing it.
 */
using UnityEngine;

public class PausePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	public tk2dUIToggleButton sfx;
	public tk2dUIToggleButton bgm;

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
		// The toggles are set from the current settings on every open, so changes made elsewhere
		// show up here.
		sfx.IsOn = BMSoundHelper.EnableSFX;
		bgm.IsOn = BMSoundHelper.EnableBGM;
		BMSoundHelper.Play("popup");
	}

	/// <summary>
	/// Ons the leave popup.
	/// 팝업이 닫힐때
	/// </summary>
	public void OnLeavePopup () {
		BMSoundHelper.Play("popdown");
	}

	#endregion


	void OnEscape() {
		// Escape counts as resume.
		Scene.ClosePopup("PausePopup", PAUSE_RESULT.RESUME);
	}

	void OnClickResume(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("PausePopup", PAUSE_RESULT.RESUME);
	}

	void OnClickRestart(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("PausePopup", PAUSE_RESULT.RESTART);
	}

	void OnClickFeedback(tk2dUIItem item) {
        // A recover point is recorded before the help page opens.
        PriveLio.Platform.SetRecoverPoint("SUPPORT_PAGE");
		Director.LinkToHelp();
		BMSoundHelper.Play("button_click");
	}


	void OnClickHelp(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ShowPopup("HowToPlayPopup");
	}

	void OnClickQuit(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("PausePopup", PAUSE_RESULT.QUIT);
	}

	void OnToggleSFX( tk2dUIToggleButton toggleButton ) {
		BMSoundHelper.EnableSFX = toggleButton.IsOn;
		BMSoundHelper.Play("button_click");
	}

	void OnToggleBGM( tk2dUIToggleButton toggleButton ) {
		BMSoundHelper.Play("button_click");
		// The click sound plays before the setting changes, and re-enabling music restarts the
		// play track.
		BMSoundHelper.EnableBGM = toggleButton.IsOn;
		if (BMSoundHelper.EnableBGM)
			BMSoundHelper.PlayBGM("play_bgm", 0, true, true);
	}
}
