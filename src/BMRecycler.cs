using UnityEngine;

// Base of pooled objects: Reset is called each time the pool hands the object out.
public class BMRecycler : MonoBehaviour
{
	public virtual void			Reset() {}

	public void					Recycle()
	{
		BMPool.Abandon(gameObject);
	}
}
