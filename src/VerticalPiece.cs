/*
 * Defines the vertical special piece. Match turns the matched board into this piece when linkX
 * holds three or more boards, feeding any frog and sliding the sources into place. The piece stays
 * registered in GameManager.makingSpecialPieces until its scale tween ends. Its power hits every
 * board up and down the column in a staggered sequence. Combined with a horizontal or another
 * vertical piece, it also clears the row and awards both pieces' scores after startDelay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class VerticalPiece : PieceDefinition
{
    /// <summary>
    /// startDelay is when the first board is hit and what PerformCombinationPower returns;
    /// sequenceDelay is added per step outward.
    /// </summary>
    public float startDelay = 0.10f;
    public float sequenceDelay = 0.05f;

    protected override void OnPieceCreate(GamePiece gp)
    {
        if (JMFUtils.GM.State == JMF_GAMESTATE.PLAY)
        {
            BMSoundHelper.Play("4m", false, 1f);
        }
    }

    protected override int OnPieceDestroy(GamePiece gp, bool isByMatch)
    {
        int score = this.destroyScore;

        // v6.19 : 차광막 밑에서 터지면 내구도 --, 점수 ++
        if (gp.Owner.ShadedDurability >= 0)
        {
            gp.Owner.ShadedDurability--;
            score += GM.shadedScore;
        }

        return score;
    }

    public override List<Board> GetMatchedBoards(List<Board> linkX, List<Board> linkY)
    {
        List<Board> boardsRemove = new List<Board>();

        // Only linkX counts. The list itself is returned, not a copy, and fewer than three boards
        // yield an empty list.
        if (linkX.Count >= 3)
        {
            boardsRemove = linkX;
        }

        return boardsRemove;
    }

    public override bool Match(ref Board bd, List<Board> linkX, List<Board> linkY, out int score)
    {
        if (linkX.Count < 3)
        {
            score = 0;
            return false;
        }

        // The frog swap runs before the frog board is searched. The frog's eating count grows by
        // the lengths of both links.
        SwapFrogPiece(ref bd, linkX, linkY);

        Board boardFrog = FindFrogBoard(bd, linkX, linkY);

        if (boardFrog != null)
        {
            Frog froggy = boardFrog.Piece.GO.GetComponent<Frog>();
            froggy.EatingCount += linkX.Count;
            froggy.EatingCount += linkY.Count;

            FeedToFrog(boardFrog, bd, linkX);
            FeedToFrog(boardFrog, bd, linkY);
        }

        Board dest = bd;
        // The color is read before Hit, so the new special piece keeps the color the board had
        // when matched.
        int colorIndex = bd.ColorIndex;

        score = createScore;

        // 렌더링 버그 막기 위해서 
        GameManager.makingSpecialPieces.Add(this);

        ShowCreateEffect(dest, linkX);

        score += bd.Hit(true, true);

        dest.ResetPiece(this, colorIndex);

        AnimationNormalToSpecial(dest);

        return true;
    }


    void ShowCreateEffect(Board bd, List<Board> linkX)
    {
        foreach (Board source in linkX)
        {
            // Sources with a merge effect are skipped. Each other source gets a trail effect and
            // slides onto the destination over 0.175 seconds.
            if (IsMergeEffect(source) == true)
            {
                continue;
            }
            else
            {
                BlockTraceEffect ps = BMPool.GetItem<BlockTraceEffect>("BlockTraceEffect", null);
                ps.PlayWithStartPosition(source.Piece.GO.transform.position);

                HOTween.To(ps.transform, 0.175f, new TweenParms()
                    .Prop("position", bd.Piece.GO.transform.position)
                    .Ease(EaseType.Linear));

                HOTween.To(source.Piece.GO.transform, 0.175f, new TweenParms()
                    .Prop("localPosition", bd.Piece.GO.transform.localPosition)
                    .Ease(EaseType.Linear));
            }
        }
    }

    void AnimationNormalToSpecial(Board bd)
    {
        ParticlePlayer pp = BMPool.GetItem<ParticlePlayer>("ConvertToSpecial", bd.Piece.GO.transform);

        pp.transform.localPosition = Vector3.zero;
        pp.Play();

        Vector3 original = bd.Piece.GO.transform.localScale;
        // After 0.15 seconds, the piece scales to 1.3 times and back: two yoyo loops of MERGE_SEC
        // * 0.5 each. On completion it drops out of makingSpecialPieces.
        HOTween.To(bd.Piece.GO.transform, MERGE_SEC * 0.5f,
            new TweenParms().Prop("localScale", original * 1.3f)
                .Ease(EaseType.EaseOutQuad)
                .Loops(2, LoopType.Yoyo)
                .Delay(0.15f)
                .OnComplete(() =>
                {
                    GameManager.makingSpecialPieces.Remove(this);
                })
        );
    }

    public override float ShowDestroyEffect(GamePiece gp)
    {
        return effectTime;
    }

    public override void PerformPower(GamePiece gp)
    {
        PerformVerticalPower(gp.Owner);
        GM.CollectSpecialJewel(SJ_COMBINE_TYPE.L);
    }

    public override bool IsCombinable(GamePiece gp, GamePiece other)
    {
        // Only horizontal and vertical partners combine; any other definition returns false.
        if (other.PD is HorizontalPiece)
        {
            return true;
        }
        else if (other.PD is VerticalPiece)
        {
            // v6.20 : 세로 2개를 섞어도 효과가 나오도록 수정
            return true;
        }

        return false;
    }

    void PerformVerticalPower(Board bd)
    {
        // 세로 줄을 터뜨림
        SpecialEffectJewel effect = BMPool.GetItem<SpecialEffectJewel>("SpecialEffectJewel", null);
        effect.ShowEffectVertical(bd.Position, bd.ColorIndex);

        List<Board> boardsT = bd.GetBoardsInDirection(JMF_DIRECTION.UP);      // 상
        List<Board> boardsB = bd.GetBoardsInDirection(JMF_DIRECTION.DOWN);    // 하

        DestroyBySequencial(boardsT);
        DestroyBySequencial(boardsB);
        BMSoundHelper.Play("line", false, 1f);
    }

    public override float PerformCombinationPower(Board from, Board to,
        GamePiece gp, GamePiece other)
    {
        // The coroutine runs on its own; the caller gets startDelay back at once. L is collected
        // twice and LL once.
        this.StartCoroutine(CoPerformCombinationPower(from, to, gp, other));
        GM.CollectSpecialJewel(SJ_COMBINE_TYPE.L);
        GM.CollectSpecialJewel(SJ_COMBINE_TYPE.L);
        GM.CollectSpecialJewel(SJ_COMBINE_TYPE.LL);
        return startDelay;
    }

    IEnumerator CoPerformCombinationPower(Board from, Board to,
        GamePiece gp, GamePiece other)
    {
        // Both pieces' destroy scores are summed now but awarded only after the wait.
        int score = gp.PD.destroyScore + other.PD.destroyScore;

        PerformVerticalPower(to);

        SpecialEffectJewel effect = BMPool.GetItem<SpecialEffectJewel>("SpecialEffectJewel", null);
        effect.ShowEffectHorizontal(to.Position, other.ColorIndex);

        List<Board> boardsL = to.GetBoardsInDirection(JMF_DIRECTION.LEFT);   // 좌
        List<Board> boardsR = to.GetBoardsInDirection(JMF_DIRECTION.RIGHT);  // 우

        DestroyBySequencial(boardsL);
        DestroyBySequencial(boardsR);

        // Both pieces are removed at startDelay, the same time the nearest row and column boards
        // are hit.
        from.RemovePiece(startDelay);
        to.RemovePiece(startDelay);

        yield return new WaitForSeconds(startDelay);

        // v6.19 : 차광막 밑에서 터지면 내구도 --, 점수 ++
        if (to.ShadedDurability >= 0)
        {
            to.ShadedDurability--;
            score += GM.shadedScore;
        }

        GM.IncreaseScore(score, to.PT, other.ColorIndex);
    }

    void DestroyBySequencial(List<Board> boards)
    {
        for (int i = 0; i < boards.Count; i++)
        {
            // Snow is checked before Hit, and the sequence stops after hitting it. Hit times are
            // startDelay + sequenceDelay * i, so indexes 0, 1 and 2 are hit at 0.10, 0.15 and 0.20
            // seconds. If index 1 is snow, index 2 is never hit.
            bool stop = boards[i].PD is SpiralSnowPiece;
            boards[i].Hit(startDelay + sequenceDelay * i);
            if (stop) break;
        }
    }
}
