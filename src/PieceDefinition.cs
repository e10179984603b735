/*
 * Defines how one kind of piece behaves: scores, effects, powers, matching and spawning, as
 * virtual members that do nothing or return neutral values by default. Board calls the public
 * PieceCreated and PieceDestroyed wrappers, which forward to the protected hooks, so subclasses
 * override those hooks. The frog helpers find a Frog component on a piece's object, steer a new
 * piece away from frogs, and tween run pieces toward a frog with HOTween. GM reads JMFUtils.GM, so
 * it is whichever manager last started a game.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class PieceDefinition : MonoBehaviour
{
    /// <summary>
    /// The length of the tween in FeedToFrog, in seconds.
    /// </summary>
    public const float MERGE_SEC = 0.3f;

    // Optional look of the piece; without it a piece is a bare GameObject.
    public GameObject prefab;
    /// <summary>
    /// Returned by the default destroy hook. Board.CoHit adds it to the manager's score.
    /// </summary>
    public int destroyScore = 20;
    public int createScore = 0;
    public float effectTime = 0.2f;

    protected GameManager GM
    {
        get { return JMFUtils.GM; }
    }

    // Called by Board for the protected hooks.
    public void PieceCreated(GamePiece gp)
    {
        OnPieceCreate(gp);
    }

    public int PieceDestroyed(GamePiece gp, bool isByMatch)
    {
        return OnPieceDestroy(gp, isByMatch);
    }

    public virtual int GetColorIndex()
    {
        // The integer Range excludes 6, so this returns 0 to 5.
        return Random.Range(0, 6);
    }

    protected virtual void OnPieceCreate(GamePiece gp)
    {
    }

    protected virtual int OnPieceDestroy(GamePiece gp, bool isByMatch)
    {
        return destroyScore;
    }

    // Runs of three or more are removed.
    public virtual List<Board> GetMatchedBoards(List<Board> linkX, List<Board> linkY)
    {
        List<Board> boards = new List<Board>();
        if (linkX.Count >= 3)
            boards.AddRange(linkX);
        if (linkY.Count >= 3)
        {
            foreach (Board bd in linkY)
            {
                if (!boards.Contains(bd))
                    boards.Add(bd);
            }
        }
        return boards;
    }

    public virtual bool Match(ref Board bd, List<Board> linkX, List<Board> linkY, out int score)
    {
        score = 0;
        // By default a piece never matches and scores 0.
        return false;
    }

    public virtual float ShowDestroyEffect(GamePiece gp)
    {
        return 0f;
    }

    public virtual void PerformPower(GamePiece gp)
    {
    }

    public virtual bool IsCombinable(GamePiece gp, GamePiece other)
    {
        return false;
    }

    public virtual float PerformCombinationPower(Board from, Board to, GamePiece gp, GamePiece other)
    {
        return 0f;
    }

    public virtual PieceDefinition GetSpawnableDefinition(Point pt)
    {
        return null;
    }

    public virtual bool IsChanceOfSpawn()
    {
        return false;
    }

    static bool IsFrog(Board bd)
    {
        // Each link is checked, so an empty board or a piece with no object counts as no frog.
        return bd != null && bd.Piece != null && bd.Piece.GO != null && bd.Piece.GO.GetComponent<Frog>() != null;
    }

    // A frog can't become the new piece: the new piece goes to another board of the runs.
    protected void SwapFrogPiece(ref Board bd, List<Board> linkX, List<Board> linkY)
    {
        if (!IsFrog(bd))
            return;

        foreach (Board other in linkX)
        {
            if (other != bd && other.Piece != null && !IsFrog(other)) { bd = other; return; }
        }
        foreach (Board other in linkY)
        {
            if (other != bd && other.Piece != null && !IsFrog(other)) { bd = other; return; }
        }
    }

    /// <summary>
    /// The order is bd first, then linkX, then linkY; the result is null when no frog is found.
    /// </summary>
    protected Board FindFrogBoard(Board bd, List<Board> linkX, List<Board> linkY)
    {
        if (IsFrog(bd))
            return bd;
        foreach (Board other in linkX)
        {
            if (IsFrog(other)) return other;
        }
        foreach (Board other in linkY)
        {
            if (IsFrog(other)) return other;
        }
        return null;
    }

    // The other pieces of the run fly into the frog.
    protected void FeedToFrog(Board frogBoard, Board bd, List<Board> link)
    {
        Vector3 target = frogBoard.Piece.GO.transform.position;
        foreach (Board other in link)
        {
            if (other == frogBoard || other == bd || other.Piece == null)
                continue;

            HOTween.To(other.Piece.GO.transform, MERGE_SEC, new TweenParms()
                .Prop("position", target)
                .Ease(EaseType.EaseInQuad));
        }
    }

    // True for a board whose piece takes no trace effect (empty or a frog).
    protected bool IsMergeEffect(Board bd)
    {
        return bd.Piece == null || IsFrog(bd);
    }
}

/// <summary>
/// It overrides nothing, so it behaves exactly like the base definition.
/// </summary>
public class HorizontalPiece : PieceDefinition
{
}

public class Frog : MonoBehaviour
{
    public int EatingCount;
}
