// Stand-in for the Unity engine (UnityEngine): frame loop driven by the host, time, input, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

// Not Unity API: the host drives frames with it.
public static class EngineLoop
{
    internal static readonly List<GameObject> scene = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static double time;

    public static event Action<float> Tick;
    public static event Action Resetting;

    public static void Advance(float seconds, float frame = 1f / 30f)
    {
        double left = seconds;
        while (left > frame * 1e-3)
        {
            float dt = (float)Math.Min(frame, left);
            Frame(dt);
            left -= dt;
        }
    }

    public static void Frame(float dt)
    {
        time += dt;
        Time.deltaTime = dt;
        Time.frameCount++;
        Input.BeginFrame();
        foreach (GameObject go in scene.ToArray())
        {
            if (!go.activeInHierarchy) continue;
            // Update is the only per-frame message sent here. Unity also calls Start once before a
            // script's first Update, and calls LateUpdate and FixedUpdate, none of which run here.
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.live && !mb.destroyed) mb.Message("Update");
        }
        foreach (Coroutine c in coroutines.ToArray())
            if (!c.done) c.Step();
        coroutines.RemoveAll(c => c.done);
        Tick?.Invoke(dt);
        Input.EndFrame();
    }

    // The game process restarts.
    public static void Reset()
    {
        foreach (GameObject go in scene.ToArray())
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour { live: true } mb) { mb.live = false; mb.Message("OnDisable"); }
        foreach (GameObject go in scene)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }
        scene.Clear();
        foreach (Coroutine c in coroutines) c.done = true;
        coroutines.Clear();
        (time, Time.deltaTime, Time.frameCount) = (0, 0f, 0);
        Resources.supplied.Clear();
        Input.BeginFrame();
        Input.EndFrame();
        Resetting?.Invoke();
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time => (float)EngineLoop.time;
    public static int frameCount { get; internal set; }
}

public enum KeyCode { Escape }

public static class Input
{
    static HashSet<KeyCode> pressed = new(), down = new();
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    // Not Unity API: the key reads as down during the next Frame only.
    public static void PressKey(KeyCode key) => pressed.Add(key);
    internal static void BeginFrame() { down = pressed; pressed = new(); }
    internal static void EndFrame() => down.Clear();
}

public class YieldInstruction { }

public sealed class WaitForSeconds(float seconds) : YieldInstruction
{
    internal readonly float seconds = seconds;
}

public sealed class Coroutine : YieldInstruction
{
    readonly MonoBehaviour owner;
    readonly Stack<IEnumerator> stack = new();
    Coroutine waitFor;
    int readyFrame;
    double resumeAt;
    internal bool done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

    // Runs until the next yield that waits; nested IEnumerators run on the same stack.
    internal void Step()
    {
        if (Time.frameCount < readyFrame || EngineLoop.time + 1e-5 < resumeAt) return;
        while (!done && (waitFor == null || waitFor.done))
        {
            waitFor = null;
            IEnumerator top = stack.Peek();
            bool more = false;
            try { more = top.MoveNext(); }
            catch (Exception e)
            {
                Debug.Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
                while (stack.Count > 1) stack.Pop(); // the whole coroutine ends
            }
            if (done) return;
            if (!more)
            {
                stack.Pop();
                if (stack.Count == 0) Finish();
            }
            else if (top.Current is IEnumerator nested) stack.Push(nested);
            else if (top.Current is Coroutine c) waitFor = c;
            else
            {
                readyFrame = Time.frameCount + 1;
                resumeAt = top.Current is WaitForSeconds w ? EngineLoop.time + w.seconds : 0;
                return;
            }
        }
    }

    // Coroutines waiting for this one go on in the same frame.
    void Finish()
    {
        done = true;
        owner.routines.Remove(this);
        foreach (Coroutine c in EngineLoop.coroutines.ToArray())
            if (c.waitFor == this) c.Step();
    }
}
