/*
 * Runs one board game. StartGame builds a 9 by 9 grid of Boards, fills each with a normal piece of
 * random colour, and announces readiness through JMFRelay. JMFUtils.GM points to the manager that
 * last started a game, and PieceDefinition reads it as its GM. JMFRelay is a set of static events
 * whose Fire methods invoke an event only when something is subscribed. Score, special jewel
 * counts and the yeti health restart with every StartGame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public enum JMF_GAMESTATE { READY, PLAY }

// Order of PlayReadyPopupHandler.GetSJName (index into Level.specialJewels).
public enum SJ_COMBINE_TYPE { L, LL, BL, RBL, B, BB, RBB, RB, RBRB }

public static class JMFUtils
{
    public static GameManager GM;
}

public static class JMFRelay
{
    /// <summary>
    /// These events are static, so subscribers stay attached across games until they unsubscribe.
    /// </summary>
    public static event Action OnGameReady;
    public static event Action OnPlayerMove;
    public static event Action OnBoardStable;
    public static event Action<int> OnChangeRemainPenguinForDisplay;
    public static event Action<int> OnChangeYetiHealthForDisplay;

    public static void FireOnGameReady() { if (OnGameReady != null) OnGameReady(); }
    public static void FireOnPlayerMove() { if (OnPlayerMove != null) OnPlayerMove(); }
    public static void FireOnBoardStable() { if (OnBoardStable != null) OnBoardStable(); }

    public static void FireOnChangeRemainPenguinForDisplay(int remain)
    {
        if (OnChangeRemainPenguinForDisplay != null) OnChangeRemainPenguinForDisplay(remain);
    }

    public static void FireOnChangeYetiHealthForDisplay(int health)
    {
        if (OnChangeYetiHealthForDisplay != null) OnChangeYetiHealthForDisplay(health);
    }
}

public class GameManager : MonoBehaviour
{
    public const int WIDTH = 9;
    public const int HEIGHT = 9;

    // Special pieces still playing their merge animation.
    public static List<PieceDefinition> makingSpecialPieces = new List<PieceDefinition>();

    // Boosters the next game starts with (liner, bomb, rainbow, fourth slot).
    public static bool[] EquippedItems { get; private set; } = new bool[4];

    public PieceDefinition normalPiece;
    public float Size = 1f;
    public int shadedScore = 50;

    /// <summary>
    /// Starts empty so the first StartGame has no old boards to remove.
    /// </summary>
    private Board[] boards = new Board[0];

    public JMF_GAMESTATE State { get; set; }
    public Data.Level CurrentLevel { get; private set; }
    public int Score { get; private set; }
    public int YetiHealth { get; set; }
    // Indexed by (int)SJ_COMBINE_TYPE.
    public int[] SpecialJewelCounts { get; private set; } = new int[9];

    /// <summary>
    /// The index is x + y * WIDTH, from 0 to 80, with none of the range check that GetBoard has.
    /// </summary>
    public Board this[int index]
    {
        get { return boards[index]; }
    }

    public static void EquipItems(bool liner, bool bomb, bool rainbow, bool extra)
    {
        EquippedItems = new bool[] { liner, bomb, rainbow, extra };
    }

    public void StartGame(Data.Level level)
    {
        Debugger.Assert(level != null, "GameManager.StartGame : Level is null.");
        Debugger.Assert(normalPiece != null, "GameManager.StartGame : normalPiece is null.");

        // The manager becomes JMFUtils.GM before any piece is created, so the create hooks that
        // read GM see this manager.
        JMFUtils.GM = this;
        State = JMF_GAMESTATE.READY;
        CurrentLevel = level;
        Score = 0;
        SpecialJewelCounts = new int[9];
        makingSpecialPieces.Clear();

        // Old pieces leave their boards at once, and their objects are hidden by coroutines a
        // moment later.
        foreach (Board old in boards)
            old.RemovePiece(0f);

        boards = new Board[WIDTH * HEIGHT];
        for (int y = 0; y < HEIGHT; y++)
        {
            for (int x = 0; x < WIDTH; x++)
            {
                // With Size 1, cell (2,3) sits at the manager's position plus (2,3,0).
                Board bd = new Board(this, new Point(x, y), transform.position + new Vector3(x * Size, y * Size, 0f));
                boards[x + y * WIDTH] = bd;
                // The integer Range excludes its upper bound, so colours run from 0 to 5.
                bd.ResetPiece(normalPiece, UnityEngine.Random.Range(0, 6));
            }
        }

        YetiHealth = level.yetiHealth;
        // PLAY is set before the ready event fires, so listeners already see the game in play.
        State = JMF_GAMESTATE.PLAY;
        Debugger.Log("GameManager.StartGame : " + WIDTH + "x" + HEIGHT + " board ready.");
        JMFRelay.FireOnGameReady();
    }

    public Board GetBoard(int x, int y)
    {
        // Returns null outside the grid, which ends the walk in GetBoardsInDirection.
        if (x < 0 || x >= WIDTH || y < 0 || y >= HEIGHT)
            return null;
        return boards[x + y * WIDTH];
    }

    public void IncreaseScore(int score, Point pt, int colorIndex)
    {
        // Only the amount counts; the cell and colour are not used here.
        Score += score;
    }

    public void CollectSpecialJewel(SJ_COMBINE_TYPE type)
    {
        SpecialJewelCounts[(int)type]++;
    }
}
