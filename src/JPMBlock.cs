/*
 * Drops one block under gravity, one UpdateBlock call per frame. Speed is integrated from
 * JPMCFG.Gravity and the local y either stays above zero while dropping, is handed to the cell's
 * Drop when the cell allows, or is clamped to zero as stable.
 */
using UnityEngine;

public class JPMBlock : MonoBehaviour
{
    private JPMCell cell;
    private Transform tf;

    public float speed = 0f;

    public JPMCell Cell
    {
        get { return this.cell; }
        set { this.cell = value; }
    }

    public JPM_BLOCK_STATE State { get; private set; }

    void Awake()
    {
        tf = this.transform;
    }

    public void UpdateBlock()
    {
        speed += Time.deltaTime * (-JPMCFG.Gravity);

        Vector3 pos = tf.localPosition;
        pos.y += speed * Time.deltaTime;

        // Cell is read only once y reaches zero or below, so it must be assigned before that.
        if (pos.y > 0f)
        {
            tf.localPosition = pos;
            this.State = JPM_BLOCK_STATE.DROPPING;
        }
        else if (this.Cell.CanDrop() == true)
        {
            tf.localPosition = pos;
            this.Cell.Drop();
        }
        else
        {
            // Landing clears speed so the next fall starts from rest.
            speed = 0f;
            pos.y = 0f;
            tf.localPosition = pos;
            this.State = JPM_BLOCK_STATE.STABLE;
        }
    }
}
