// Stand-in for the Unity engine (UnityEngine): Resources, assets, built-in components; no rendering, no sound.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Resources
{
    internal static readonly Dictionary<string, Object> supplied = new();

    // Not Unity API: the host supplies an asset (a GameObject becomes a prefab: out of the scene).
    public static void Supply(string path, Object asset)
    {
        supplied[path] = asset;
        if (asset is GameObject go)
        {
            go.asset = true;
            Leave(go);
            go.transform.SetParent(null);
        }
    }

    static void Leave(GameObject go)
    {
        EngineLoop.scene.Remove(go);
        foreach (Transform t in go.transform.children) Leave(t.gameObject);
    }

    public static T Load<T>(string path) where T : Object
    {
        if (supplied.TryGetValue(path, out Object o)) return o as T;
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
        // Only .json files are read, and only as text assets. Audio clips and sprites below always
        // come back non-null, unlike Unity's Resources.Load, which returns null when no asset
        // exists.
        if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
        // Missing art and sound: a blank placeholder.
        if (typeof(T) == typeof(AudioClip)) return new AudioClip { name = path } as T;
        if (typeof(T) == typeof(Sprite)) return new Sprite { name = path } as T;
        return null;
    }
}

public class TextAsset : Object
{
    public string text { get; internal set; }
}

public class Texture2D : Object
{
    public int width { get; }
    public int height { get; }
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public float pixelsPerUnit { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
        new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
}

public class AudioClip : Object { }

public class Camera : Behaviour
{
    public float orthographicSize = 5f;
    public float aspect = 0.5625f;

    public Vector3 ViewportToWorldPoint(Vector3 v) => transform.position +
        new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
}

public class Renderer : Component
{
    public Vector3 size; // Not Unity API: the extent the bounds report.
    public Bounds bounds => new Bounds(transform.position, size);
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
}

public class TextMesh : Component
{
    public string text;
}

public class BoxCollider : Component
{
    public bool enabled = true;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1f;
    public bool isPlaying { get; private set; }

    public void Play()
    {
        if (clip == null) return;
        Debug.Log("AudioSource.Play " + clip.name);
        // isPlaying stays true until Stop is called, even when loop is off; in Unity it turns
        // false when the clip ends.
        isPlaying = true;
    }

    public void Stop() => isPlaying = false;
}
