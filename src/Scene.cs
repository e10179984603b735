using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using PriveLio.Diagnostics;

/// <summary>
/// Screen flow: scenes, popups and overlays are scene objects named after them. Popups stack; the
/// back key goes to the top popup, else to the current scene.
/// </summary>
public static class Scene
{
	class Popup
	{
		public GameObject		go;
		public Action<object>	onClose;
	}

	// Lives on a hidden object; when that object is gone (the game restarted) the state goes too.
	class BackKey : MonoBehaviour
	{
		void Update()
		{
			if(!Input.GetKeyDown(KeyCode.Escape))
				return;

			GameObject target = popups.Count > 0 ? popups[popups.Count-1].go : current;
			if(target != null && target.activeInHierarchy && HasEscape(target))
				target.SendMessage("OnEscape");
		}
	}

	static readonly List<Popup>	popups = new List<Popup>();
	static GameObject			current;
	static BackKey				backKey;
	static bool					locked;
	static int					openingFrame = -1;

	public static bool			IsLocked		{ get { Check(); return locked; } }
	// A popup is still opening: true from ShowPopup until the next frame.
	public static bool			IsPopupShowing	{ get { Check(); return popups.Count > 0 && openingFrame == Time.frameCount; } }

	static void					Check()
	{
		if(backKey == null)
		{
			popups.Clear();
			current = null;
			locked = false;
			openingFrame = -1;
			backKey = new GameObject("Scene.BackKey").AddComponent<BackKey>();
		}
		popups.RemoveAll(p => p.go == null);
	}

	static bool					HasEscape(GameObject go)
	{
		IHandlerBase handler = go.GetComponent<IHandlerBase>();
		return handler != null && handler.GetType().GetMethod("OnEscape", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null;
	}

	static GameObject			Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if(go == null)
			Debugger.LogError("Scene : " + name + " is not found.");
		return go;
	}

	// Finds the object, switches it on and lets its handler read its data.
	static GameObject			Show(string name)
	{
		GameObject go = Find(name);
		if(go == null)
			return null;

		go.SetActive(true);
		IHandlerBase handler = go.GetComponent<IHandlerBase>();
		if(handler != null)
			handler.DoDataExchange();
		return go;
	}

	public static void			ShowPopup(string name, object param = null, Action<object> onClose = null)
	{
		Check();
		GameObject go = Show(name);
		if(go == null)
			return;

		popups.Add(new Popup { go = go, onClose = onClose });
		openingFrame = Time.frameCount;

		IPopupWnd wnd = go.GetComponent<IPopupWnd>();
		if(wnd != null)
			wnd.OnEnterPopup(param);
	}

	public static void			ClosePopup(string name, object result = null)
	{
		Check();
		Popup popup = popups.FindLast(p => p.go.name == name);
		if(popup == null)
		{
			Debugger.LogError("Scene.ClosePopup : " + name + " is not showing.");
			return;
		}

		IPopupWnd wnd = popup.go.GetComponent<IPopupWnd>();
		if(wnd != null)
			wnd.OnLeavePopup();
		popup.go.SetActive(false);
		popups.Remove(popup);

		if(popup.onClose != null)
			popup.onClose(result);
	}

	public static void			ShowOverlay(string name)
	{
		GameObject go = Find(name);
		if(go != null)
			go.SetActive(true);
	}

	public static void			CloseOverlay(string name)
	{
		GameObject go = Find(name);
		if(go != null)
			go.SetActive(false);
	}

	public static void			Lock(string text = null)
	{
		Check();
		locked = true;
	}

	public static void			Unlock()
	{
		Check();
		locked = false;
	}

	public static void			ChangeTo(string name, object param = null)
	{
		Check();
		if(current != null)
		{
			IGameScene leaving = current.GetComponent<IGameScene>();
			if(leaving != null)
				leaving.OnLeaveScene();
			current.SetActive(false);
		}

		current = Show(name);
		if(current == null)
			return;

		IGameScene scene = current.GetComponent<IGameScene>();
		if(scene != null)
			scene.OnEnterScene(param);
	}
}
