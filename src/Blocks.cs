using UnityEngine;

public class Block : MonoBehaviour
{
}

public class SpiralSnow : Block
{
    // Number of enabled snowballs (pooled, deactivated ones stop counting).
    public static int TotalCount { get; private set; }

    private void OnEnable()
    {
        TotalCount++;
    }

    private void OnDisable()
    {
        TotalCount--;
    }
}

public class Yeti : BMRecycler
{
    // The enabled yeti, null when none.
    public static Yeti Current { get; private set; }

    private void OnEnable()
    {
        Current = this;
    }

    private void OnDisable()
    {
        if (Current == this)
            Current = null;
    }
}
