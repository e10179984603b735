using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

// Free copies of the Resources prefabs, kept per prefab name under a hidden holder.
public static class BMPool
{
	static GameObject									holder;
	static readonly Dictionary<string, List<GameObject>>	free = new Dictionary<string, List<GameObject>>();

	static GameObject			Holder()
	{
		// The holder and the copies under it are gone when the game restarts.
		if(holder == null)
		{
			free.Clear();
			holder = new GameObject("BMPool");
		}
		return holder;
	}

	public static T				GetItem<T>(string name, Transform parent) where T : Component
	{
		GameObject go = GetItem(name, parent);
		return go == null ? null : go.GetComponent<T>();
	}

	public static GameObject	GetItem(string name, Transform parent)
	{
		Holder();
		GameObject go = null;
		List<GameObject> list;
		if(free.TryGetValue(name, out list) && list.Count > 0)
		{
			// Oldest first: a theme rebuilt right after abandoning its items gets them back in order.
			go = list[0];
			list.RemoveAt(0);
		}
		else
		{
			GameObject prefab = Resources.Load<GameObject>(name);
			if(prefab == null)
			{
				Debugger.LogError("BMPool.GetItem : no prefab " + name);
				return null;
			}
			go = Object.Instantiate(prefab);
			go.name = name;
		}

		go.transform.SetParent(parent, false);
		go.SetActive(true);
		BMRecycler recycler = go.GetComponent<BMRecycler>();
		if(recycler != null)
			recycler.Reset();
		return go;
	}

	public static void			Abandon(GameObject go)
	{
		Transform pool = Holder().transform;
		List<GameObject> list;
		if(!free.TryGetValue(go.name, out list))
			free[go.name] = list = new List<GameObject>();
		if(list.Contains(go))
			return;

		go.SetActive(false);
		go.transform.SetParent(pool, false);
		list.Add(go);
	}
}
