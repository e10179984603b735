using UnityEngine;

public enum JPM_BLOCK_STATE { DROPPING, STABLE }

public static class JPMCFG
{
    public static float Gravity = 9.8f;
}

// A cell of a column; blocks fall from cell to cell.
public class JPMCell : MonoBehaviour
{
    public JPMCell next;   // the cell below, null at the bottom
    public JPMBlock block;

    public bool CanDrop()
    {
        return next != null && next.block == null;
    }

    public void Drop()
    {
        JPMBlock b = block;
        block = null;
        next.block = b;
        b.Cell = next;
        b.transform.SetParent(next.transform, true);
    }
}
