/*
 * Decides when snow pieces may spawn, counting player moves through JMFRelay events. OnGameReady
 * and OnBoardStable refill a per-turn spawn budget and clear the shared destroyed flag.
 * IsChanceOfSpawn grants a spawn only when no snow was destroyed this turn, enough moves have
 * passed, and the total is below the maximum. It then grants one if the total is below the
 * minimum, or else while the budget lasts.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 눈덩이 피스질 = 배리어로 스폰된 눈덩이
/// </summary>
public class SpiralSnowPiece : PieceDefinition
{
    /// <summary>
    /// Static, so every instance shares it: any snow destruction blocks all snow spawns until the
    /// next game start or board-stable event.
    /// </summary>
    public static bool DestroyedThisTurn { get; private set; }

    // 이번 턴에 생성했는가
    private bool spawned = false;

    // 이 턴 이후의 이동횟수
    private int moveForSpiralSnow = 0;
    /// <summary>
    /// Per-turn spawn budget, refilled to spiralSnowSpawnCountPerMove but never below 1.
    /// </summary>
    private int spawnableCount = 0;

    public override int GetColorIndex()
    {
        return 0;
    }

    void OnEnable()
    {
        JMFRelay.OnGameReady += OnGameReady;
        JMFRelay.OnPlayerMove += OnPlayerMove;
        JMFRelay.OnBoardStable += OnBoardStable;
    }

    void OnDisable()
    {
        JMFRelay.OnGameReady -= OnGameReady;
        JMFRelay.OnPlayerMove -= OnPlayerMove;
        JMFRelay.OnBoardStable -= OnBoardStable;
    }

    void OnGameReady()
    {
        spawned = false;
        moveForSpiralSnow = 0;
        SpiralSnowPiece.DestroyedThisTurn = false;
        this.spawnableCount = Mathf.Max(1, GM.CurrentLevel.spiralSnowSpawnCountPerMove);
    }

    void OnPlayerMove()
    {
        // 이동횟수 증가
        if (SpiralSnow.TotalCount < JMFUtils.GM.CurrentLevel.maxSpiralSnowCount)
        {
            // Moves stop counting once the board already holds the maximum amount of snow.
            moveForSpiralSnow++;
        }
    }

    void OnBoardStable()
    {
        SpiralSnowPiece.DestroyedThisTurn = false;
        this.spawnableCount = Mathf.Max(1, GM.CurrentLevel.spiralSnowSpawnCountPerMove);

        // The move count restarts only after a turn that actually spawned snow; otherwise moves
        // keep accumulating toward movePerSpiralSnow.
        if (spawned)
        {
            moveForSpiralSnow = 0;
            spawned = false;
        }
    }

    protected override int OnPieceDestroy(GamePiece gp, bool isByMatch)
    {
        SpiralSnowPiece.DestroyedThisTurn = true;

        BMSoundHelper.Play("spiralsnow_destroy", false, 1f);

        return this.destroyScore;
    }

    // 조각을 변경하고자 할 때 : SpecialieChangingState 에서 사용됨
    public override PieceDefinition GetSpawnableDefinition(Point pt)
    {
        if (!JMFUtils.GM.CurrentLevel.enableSpiralSnow)
            return null;     // 해당 레벨에는 나타나지 않는다. 

        if (IsChanceOfSpawn() == true)
            return this;

        return null;
    }

    public override bool IsChanceOfSpawn()
    {
        // 이번 턴에 파괴되었으면 나오지 않음
        if (SpiralSnowPiece.DestroyedThisTurn == true)
        {
            return false;
        }

        // 이동횟수가 배리어 이동횟수 보다 낮으면 나오지 않음
        if (moveForSpiralSnow < JMFUtils.GM.CurrentLevel.movePerSpiralSnow)
        {
            return false;
        }

        // 최대 생성갯수
        if (SpiralSnow.TotalCount >= Mathf.Max(1, JMFUtils.GM.CurrentLevel.maxSpiralSnowCount))
        {
            return false;
        }

        // 최소 생성갯수
        if (SpiralSnow.TotalCount < Mathf.Max(1, JMFUtils.GM.CurrentLevel.minSpiralSnowCount))
        {
            // Below the minimum, the spawn is granted regardless of the remaining budget, so
            // spawnableCount can fall below zero here.
            spawnableCount--;
            spawned = true; 

            return true;
        }

        // With spiralSnowSpawnCountPerMove set to 2 and the total between minimum and maximum, the
        // first two calls in a turn return true and the third returns false.
        if(spawnableCount > 0)
        {
            spawnableCount--;
            spawned = true;

            return true;
        }

        return false;
    }

    public override float ShowDestroyEffect(GamePiece gp)
    {
        ParticlePlayer pp = BMPool.GetItem<ParticlePlayer>("SpiralCrash", null);

        pp.transform.position = gp.Position;
        pp.Play();

        return 0.2f;
    }
}
