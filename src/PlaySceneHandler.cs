using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    public GameManager gm;

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        gm.StartGame((Data.Level)param);
    }

    public void OnLeaveScene()
    {
    }
}
