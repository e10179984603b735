/*
 * Starts the game with the Data.Level given as the scene parameter and shows the mission widgets
 * that fit its goals.
 */
using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    public GameManager gm;
    public ScoreMission scoreMission;
    public PenguinMission penguinMission;

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        Data.Level level = (Data.Level)param;
        gm.StartGame(level);
        // Off first, so a widget shown again reads the new level in OnEnable.
        scoreMission.gameObject.SetActive(false);
        penguinMission.gameObject.SetActive(false);
        // The score widget shows for timer levels, or for levels with none of these goal flags
        // set. A penguin level with a timer shows both widgets; a penguin level without one shows
        // only the penguin widget.
        scoreMission.gameObject.SetActive(level.isTimerGame || !(level.isClearShadedGame || level.isClearChocolateGame
            || level.isGetTypesGame || level.isTreasureGame || level.isSpecialJewelGame || level.isPenguinGame || level.isYetiGame));
        penguinMission.gameObject.SetActive(level.isPenguinGame);
    }

    public void OnLeaveScene()
    {
    }
}
