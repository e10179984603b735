// Stand-in for the Unity engine (UnityEngine): objects, components, hierarchy, lifecycle, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static int lastId;
    int id = ++lastId;
    string objName = "";
    internal bool destroyed;

    public virtual string name { get => objName; set => objName = value; }
    public int GetInstanceID() => id;

    public static bool operator ==(Object a, Object b)
    {
        bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

    public static Object Instantiate(Object original)
    {
        var map = new Dictionary<Object, Object>();
        Clone(original as GameObject ?? ((Component)original).gameObject, map);
        return map[original];
    }

    static void Clone(GameObject src, Dictionary<Object, Object> map)
    {
        GameObject root = Copy(src, map);
        root.transform.localPosition = src.transform.position;
        foreach (var (c, d) in map)
        {
            if (d is GameObject go) EngineLoop.scene.Add(go);
            else if (!(c is Transform))
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Declared))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            f.SetValue(d, Remap(f.GetValue(c), map));
        }
        root.Refresh();
    }

    static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
    {
        // The copy keeps the source's name, whereas Unity's Instantiate gives the clone a
        // "(Clone)" suffix.
        var d = new GameObject(s.name, false) { activeSelf = s.activeSelf };
        Transform st = s.transform, dt = d.transform;
        (map[s], map[st]) = (d, dt);
        (dt.localPosition, dt.localScale, dt.eulerAngles) = (st.localPosition, st.localScale, st.eulerAngles);
        foreach (Component c in s.components)
        {
            if (c is Transform) continue;
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.gameObject = d;
            d.components.Add(n);
            map[c] = n;
        }
        foreach (Transform child in st.children)
        {
            Transform ct = Copy(child.gameObject, map).transform;
            ct.parentT = dt;
            dt.children.Add(ct);
        }
        return d;
    }

    static object Remap(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
        if (v is Array a)
        {
            Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
            return n;
        }
        // Lists and other references that are neither Objects nor arrays go to the clone as the
        // very instance the source holds. Unity gives a clone its own copies of serialized lists
        // and serializable class fields.
        return v;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool asset; // root of a hierarchy supplied to Resources: never active
    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy =>
        !destroyed && activeSelf && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name = "GameObject") : this(name, true) { }

    internal GameObject(string name, bool inScene)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        if (inScene) EngineLoop.scene.Add(this);
    }

    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        activeSelf = value;
        Refresh();
    }

    // Brings Awake/OnEnable/OnDisable and coroutines of the sub-hierarchy in line with activity.
    internal void Refresh()
    {
        foreach (Component c in components.ToArray()) c.Sync();
        foreach (Transform t in transform.children.ToArray()) t.gameObject.Refresh();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T();
        c.gameObject = this;
        components.Add(c);
        c.Sync();
        return c;
    }

    public T GetComponent<T>() where T : class
    {
        foreach (Component c in components)
            if (c is T t) return t;
        return null;
    }

    public void SendMessage(string method, object value = null)
    {
        bool found = false;
        foreach (Component c in components.ToArray())
        {
            MethodInfo m = null;
            for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(Declared))
                    if (mi.Name == method && mi.GetParameters() is var ps
                        && (ps.Length == 0 && m == null || ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))))
                        m = mi;
            if (m == null) continue;
            found = true;
            MonoBehaviour.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
        }
        if (!found) Debug.LogError("SendMessage " + method + " has no receiver! (" + name + ")");
    }

    public static GameObject Find(string name)
    {
        foreach (GameObject go in EngineLoop.scene)
            if (!go.destroyed && go.name == name) return go;
        return null;
    }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject { get => go; internal set => go = value; }
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() where T : class => go.GetComponent<T>();
    internal virtual void Sync() { }
}

public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Vector3 eulerAngles;

    public Vector3 position
    {
        // Only the parent's position is added; Unity also applies the parent's rotation and scale
        // to the local position.
        get => parentT == null ? localPosition : parentT.position + localPosition;
        set => localPosition = parentT == null ? value : value - parentT.position;
    }

    public Transform parent { get => parentT; set => SetParent(value, true); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// This only adds to the Euler angles. Unity composes the rotation, by default about the
    /// object's local axes, so results differ once more than one axis turns.
    /// </summary>
    public void Rotate(Vector3 euler) => eulerAngles += euler;
    public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 world = position;
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
        if (worldPositionStays) position = world;
        gameObject.Refresh();
    }
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;
    public bool enabled { get => m_Enabled; set { if (m_Enabled != value) { m_Enabled = value; Sync(); } } }
}

public class MonoBehaviour : Behaviour
{
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    internal readonly List<Coroutine> routines = new();
    internal bool awoken, live;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started: '" + name + "' is inactive"); return null; }
        var c = new Coroutine(this, routine);
        routines.Add(c);
        EngineLoop.coroutines.Add(c);
        c.Step();
        return c;
    }

    internal override void Sync()
    {
        if (destroyed) return;
        bool on = gameObject.activeInHierarchy;
        if (on && !awoken) { awoken = true; Message("Awake"); on = gameObject.activeInHierarchy; }
        bool want = on && awoken && enabled;
        if (want != live) { live = want; Message(want ? "OnEnable" : "OnDisable"); }
        if (!gameObject.activeInHierarchy) StopRoutines();
    }

    internal void StopRoutines()
    {
        foreach (Coroutine c in routines) c.done = true;
        routines.Clear();
    }

    // Calls a lifecycle message (no parameters, any visibility, most-derived declaration).
    internal void Message(string method)
    {
        Type type = GetType();
        if (!messages.TryGetValue((type, method), out MethodInfo m))
        {
            for (Type t = type; t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(method, Declared, null, Type.EmptyTypes, null);
            messages[(type, method)] = m;
        }
        if (m != null) Invoke(this, m, null);
    }

    // Like the engine: an exception in a script is logged and the caller goes on.
    internal static void Invoke(object target, MethodInfo m, object[] args)
    {
        try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
        catch (Exception e) { Debug.Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
    }
}
