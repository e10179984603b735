/*
 * Sets a cave panel's sprite from its info index. The panel with index 0 also replaces any current
 * Yeti with a new pooled one.
 */
using UnityEngine;
using jewelmatchking;

public class YetiCave : Panel {

	public Sprite[] sprites;
	private SpriteRenderer spriteRenderer;

	protected override void Init ()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public override void UpdatePanel(object _info)
	{
		if (_info == null)
			return;

		CavePanel.Info info = _info as CavePanel.Info;
		spriteRenderer.sprite = sprites[info.Index];

		if (info.Index == 0) 
		{
            if (Yeti.Current != null)
                Yeti.Current.Recycle();

            GameObject item = BMPool.GetItem("Yeti", JMFUtils.GM.transform);

            // The Yeti is placed half a cell right of and 0.2 cell below cell 0, and 10 units
            // lower on z.
            Vector3 caveCenterPos = JMFUtils.GM[0].Position;
            caveCenterPos.x += JMFUtils.GM.Size * 0.5f;
            caveCenterPos.y -= JMFUtils.GM.Size * 0.2f;
            caveCenterPos.z -= 10f;
            item.transform.position = caveCenterPos;

		}
	}
}
