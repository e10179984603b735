/// <summary>
/// Declares the handler contracts: data exchange, popup entry and exit with a parameter, and scene
/// entry and exit with a parameter.
/// </summary>
public interface IHandlerBase
{
	void DoDataExchange();
}

public interface IPopupWnd
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}

public interface IGameScene
{
	void OnEnterScene(object param);
	void OnLeaveScene();
}
