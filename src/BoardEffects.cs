using UnityEngine;
using System.Collections;

// Pooled trace that runs from a matched piece to the new special piece.
public class BlockTraceEffect : BMRecycler
{
    public float lifeTime = 0.3f;

    public void PlayWithStartPosition(Vector3 pos)
    {
        transform.position = pos;
        StartCoroutine(CoRecycle());
    }

    IEnumerator CoRecycle()
    {
        yield return new WaitForSeconds(lifeTime);
        Recycle();
    }
}

// Pooled line burst of a line jewel.
public class SpecialEffectJewel : BMRecycler
{
    public float lifeTime = 0.5f;

    public void ShowEffectVertical(Vector3 pos, int colorIndex)
    {
        Show(pos, colorIndex, 0f);
    }

    public void ShowEffectHorizontal(Vector3 pos, int colorIndex)
    {
        Show(pos, colorIndex, 90f);
    }

    void Show(Vector3 pos, int colorIndex, float angle)
    {
        transform.position = pos;
        transform.eulerAngles = new Vector3(0f, 0f, angle);
        StartCoroutine(CoRecycle());
    }

    IEnumerator CoRecycle()
    {
        yield return new WaitForSeconds(lifeTime);
        Recycle();
    }
}
