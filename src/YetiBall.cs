/*
 * Counts active YetiBall blocks in a shared static total: enabling adds one and disabling
 * subtracts one.
 */
using UnityEngine;

public class YetiBall : Block
{
    public static int TotalCount
    {
        get;
        private set;
    }

    private void OnEnable()
    {
        TotalCount++;
    }

    private void OnDisable()
    {
        TotalCount--;
    }
}
