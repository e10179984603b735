/*
 * Each Board is one grid cell created by a GameManager and holds at most one GamePiece, whose
 * behaviour comes from its PieceDefinition. ResetPiece creates pieces, Hit destroys them with
 * hooks and score, and RemovePiece drops them silently. The delayed forms run as coroutines on the
 * GameManager, so they stop if that manager's object is disabled. GetBoardsInDirection walks cells
 * through GetBoard, which returns null past the edge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UP is +y and DOWN is -y on the grid, as GetBoardsInDirection maps them.
/// </summary>
public enum JMF_DIRECTION { UP, DOWN, LEFT, RIGHT }

public struct Point
{
    public int X;
    public int Y;

    public Point(int x, int y)
    {
        X = x;
        Y = y;
    }
}

public class GamePiece
{
    public Board Owner { get; private set; }
    public PieceDefinition PD { get; private set; }
    public GameObject GO { get; private set; }
    public int ColorIndex { get; private set; }

    /// <summary>
    /// This follows the piece's live transform, unlike Board.Position, which stays at the cell.
    /// </summary>
    public Vector3 Position
    {
        get { return GO.transform.position; }
    }

    public GamePiece(Board owner, PieceDefinition pd, int colorIndex, GameObject go)
    {
        Owner = owner;
        PD = pd;
        ColorIndex = colorIndex;
        GO = go;
    }
}

public class Board
{
    private readonly GameManager gm;

    public Point PT { get; private set; }
    /// <summary>
    /// Fixed at construction as the manager's position plus the cell offset.
    /// </summary>
    public Vector3 Position { get; private set; }
    public GamePiece Piece { get; private set; }
    // -1: no shade. Pieces destroyed under a shade lower it.
    public int ShadedDurability = -1;

    public PieceDefinition PD
    {
        get { return Piece != null ? Piece.PD : null; }
    }

    public int ColorIndex
    {
        // -1 means the board is empty.
        get { return Piece != null ? Piece.ColorIndex : -1; }
    }

    public Board(GameManager gm, Point pt, Vector3 position)
    {
        this.gm = gm;
        PT = pt;
        Position = position;
    }

    // Destroys the piece: destroy hook (score), destroy effect, power when asked.
    public int Hit(bool isByMatch, bool performPower)
    {
        GamePiece gp = Piece;
        if (gp == null)
            return 0;

        int score = gp.PD.PieceDestroyed(gp, isByMatch);
        gp.PD.ShowDestroyEffect(gp);
        if (performPower)
            gp.PD.PerformPower(gp);

        // The power may already have replaced or removed it.
        if (Piece == gp)
            ClearPiece();
        return score;
    }

    public void Hit(float delay)
    {
        gm.StartCoroutine(CoHit(delay));
    }

    IEnumerator CoHit(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The piece may have been removed or hit during the wait, and then nothing is scored.
        if (Piece == null)
            yield break;

        // The colour is read before Hit, because ColorIndex becomes -1 once the piece is cleared.
        int colorIndex = ColorIndex;
        int score = Hit(false, true);
        gm.IncreaseScore(score, PT, colorIndex);
    }

    /// <summary>
    /// Any current piece is hidden first. The new object is a prefab clone, or else a bare object
    /// named after the definition.
    /// </summary>
    public void ResetPiece(PieceDefinition pd, int colorIndex)
    {
        ClearPiece();

        GameObject go = pd.prefab != null ? Object.Instantiate(pd.prefab) : new GameObject(pd.name);
        // The object is activated explicitly, so even an inactive prefab gives a visible piece.
        go.SetActive(true);
        go.transform.SetParent(gm.transform);
        go.transform.position = Position;

        // Piece is assigned before the create hook, so the hook already finds the board holding
        // it.
        Piece = new GamePiece(this, pd, colorIndex, go);
        pd.PieceCreated(Piece);
    }

    // Removes the piece without score or hooks. It leaves the board at once, so a hit arriving
    // meanwhile finds nothing; its object goes after delay.
    public void RemovePiece(float delay)
    {
        GamePiece gp = Piece;
        Piece = null;
        if (gp != null && gp.GO != null)
            gm.StartCoroutine(CoHide(gp.GO, delay));
    }

    IEnumerator CoHide(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        go.SetActive(false);
    }

    /// <summary>
    /// The object is only deactivated, not destroyed.
    /// </summary>
    void ClearPiece()
    {
        if (Piece == null)
            return;

        if (Piece.GO != null)
            Piece.GO.SetActive(false);
        Piece = null;
    }

    // Boards from the neighbour out to the edge.
    public List<Board> GetBoardsInDirection(JMF_DIRECTION dir)
    {
        // For RIGHT, dx is 1 and dy 0. From cell (7,4) the result is [(8,4)], and from (8,4) it is
        // empty.
        int dx = dir == JMF_DIRECTION.LEFT ? -1 : (dir == JMF_DIRECTION.RIGHT ? 1 : 0);
        int dy = dir == JMF_DIRECTION.DOWN ? -1 : (dir == JMF_DIRECTION.UP ? 1 : 0);

        List<Board> result = new List<Board>();
        for (Board bd = gm.GetBoard(PT.X + dx, PT.Y + dy); bd != null; bd = gm.GetBoard(bd.PT.X + dx, bd.PT.Y + dy))
            result.Add(bd);
        return result;
    }
}
