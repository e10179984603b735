// Stand-in for HOTween (Holoville.HOTween): tweens and sequences advanced in game time by EngineLoop.Tick.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInOutQuad }
    public enum LoopType { Restart, Yoyo }

    public static class HOTween
    {
        internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

        static HOTween()
        {
            // Tweens move only when the host runs EngineLoop frames, whereas HOTween itself is
            // driven by Unity's update loop.
            EngineLoop.Tick += dt =>
            {
                // A snapshot: callbacks may start or kill tweens.
                foreach (ABSTweenComponent t in running.ToArray())
                {
                    if (t.killed || !running.Contains(t)) continue;
                    t.elapsed += dt;
                    t.Goto(t.elapsed);
                    if (t.completed) running.Remove(t);
                }
            };
            EngineLoop.Resetting += running.Clear;
        }

        internal static void Play(ABSTweenComponent t) { if (!running.Contains(t)) running.Add(t); }

        public static Tweener To(object target, float duration, TweenParms p)
        {
            Tweener t = new Tweener(target, duration, p);
            Play(t);
            return t;
        }

        public static Tweener To(object target, float duration, string prop, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(prop, endValue));
        }

        // Jumps every running tween with that id to its end, calling its OnComplete.
        public static void Complete(int intId)
        {
            foreach (ABSTweenComponent t in running.ToArray())
            {
                if (t is Tweener w && w.intId == intId && w.loops >= 0 && !w.completed)
                {
                    w.Goto(float.MaxValue);
                    running.Remove(w);
                }
            }
        }
    }

    public abstract class ABSTweenComponent
    {
        internal float elapsed, delay, offset; // offset: start time inside a sequence
        internal int loops = 1;
        internal Action onStart, onComplete;
        internal bool started, completed, killed;

        internal abstract float Once { get; } // length of one loop
        internal float Length { get { return loops < 0 ? float.PositiveInfinity : delay + Once * loops; } }

        internal abstract void Begin();
        internal abstract void Apply(int loop, float f);

        // Puts the tween at its own time t (delay included).
        internal void Goto(float t)
        {
            if (t < delay) return;
            if (!started) { started = true; Begin(); onStart?.Invoke(); }
            float local = t - delay, once = Once;
            bool end = loops >= 0 && local >= once * loops - 1e-4f;
            if (end) Apply(loops - 1, 1f);
            else if (once <= 0f) Apply(0, 1f);
            else { int loop = (int)(local / once); Apply(loop, Mathf.Clamp01(local / once - loop)); }
            if (end && !completed) { completed = true; onComplete?.Invoke(); }
        }
    }

    public class Tweener : ABSTweenComponent
    {
        readonly object target;
        readonly float duration;
        readonly EaseType ease;
        readonly LoopType loopType;
        internal readonly int intId;
        readonly List<MemberInfo> members = new List<MemberInfo>();
        readonly List<object> from = new List<object>(), to = new List<object>();

        internal Tweener(object target, float duration, TweenParms p)
        {
            this.target = target;
            this.duration = duration;
            ease = p.ease; loopType = p.loopType; intId = p.intId;
            loops = p.loops; delay = p.delay; onComplete = p.onComplete;
            foreach (KeyValuePair<string, object> kv in p.props)
            {
                Type type = target.GetType();
                MemberInfo m = (MemberInfo)type.GetProperty(kv.Key) ?? type.GetField(kv.Key);
                if (m == null) { Debug.LogError("HOTween: no property " + kv.Key + " on " + type.Name); continue; }
                members.Add(m);
                to.Add(kv.Value);
            }
        }

        internal override float Once { get { return duration; } }

        // Start values are taken when the tween first starts.
        internal override void Begin()
        {
            from.Clear();
            for (int i = 0; i < members.Count; i++)
            {
                from.Add(members[i] is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)members[i]).GetValue(target));
            }
        }

        internal override void Apply(int loop, float f)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            switch (ease)
            {
                case EaseType.EaseInQuad: f = f * f; break;
                case EaseType.EaseOutQuad: f = f * (2f - f); break;
                case EaseType.EaseInOutQuad: f = f < 0.5f ? 2f * f * f : 1f - 2f * (1f - f) * (1f - f); break;
            }
            for (int i = 0; i < members.Count; i++)
            {
                object a = from[i], b = to[i], v;
                // Only Vector3 and Color values are blended here. A start value of any other type
                // goes through the Color cast and throws, whereas HOTween also tweens floats,
                // integers, Vector2, Quaternion and other types.
                if (a is Vector3 va) v = Vector3.Lerp(va, (Vector3)b, f);
                else v = Color.Lerp((Color)a, (Color)b, f);
                if (members[i] is PropertyInfo p) p.SetValue(target, v); else ((FieldInfo)members[i]).SetValue(target, v);
            }
        }
    }

    public class Sequence : ABSTweenComponent
    {
        readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>(); // by start time
        float duration;
        int loop; // the loop being played

        public Sequence(SequenceParms p)
        {
            loops = p.loops; onStart = p.onStart; onComplete = p.onComplete;
        }

        internal override float Once { get { return duration; } }

        public void Append(ABSTweenComponent t) { Insert(duration, t); }

        // The tween is run by this sequence only, from time 'at'.
        public void Insert(float at, ABSTweenComponent t)
        {
            HOTween.running.Remove(t);
            t.offset = at;
            items.Insert(items.FindLastIndex(x => x.offset <= at) + 1, t);
            duration = Math.Max(duration, at + t.Length);
        }

        public void AppendCallback(Action callback) { Append(new Callback { onComplete = callback }); }

        public void AppendInterval(float seconds) { duration += seconds; }

        public void Play() { HOTween.Play(this); }

        public void Kill() { killed = true; HOTween.running.Remove(this); }

        internal override void Begin() { }

        internal override void Apply(int loop, float f)
        {
            for (; this.loop < loop; this.loop++)
            {
                Run(duration); // finish the loop, then restart it
                foreach (ABSTweenComponent c in items) c.completed = false;
            }
            Run(f * duration);
        }

        void Run(float t)
        {
            foreach (ABSTweenComponent c in items)
            {
                if (killed) return;
                if (!c.completed && t >= c.offset) c.Goto(t - c.offset);
            }
        }

        sealed class Callback : ABSTweenComponent
        {
            internal override float Once { get { return 0f; } }
            internal override void Begin() { }
            internal override void Apply(int loop, float f) { }
        }
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        internal EaseType ease = EaseType.EaseOutQuad; // HOTween's default ease
        internal int loops = 1, intId = -1;
        internal LoopType loopType;
        internal float delay;
        internal Action onComplete;

        public TweenParms Prop(string name, object endValue) { props.Add(new KeyValuePair<string, object>(name, endValue)); return this; }
        public TweenParms Ease(EaseType e) { ease = e; return this; }
        public TweenParms Loops(int n, LoopType type = LoopType.Restart) { loops = n; loopType = type; return this; }
        public TweenParms Delay(float seconds) { delay = seconds; return this; }
        public TweenParms OnComplete(Action f) { onComplete = f; return this; }
        public TweenParms IntId(int id) { intId = id; return this; }
    }

    public class SequenceParms
    {
        internal int loops = 1;
        internal Action onStart, onComplete;

        public SequenceParms Loops(int n) { loops = n; return this; }
        public SequenceParms OnStart(Action f) { onStart = f; return this; }
        public SequenceParms OnComplete(Action f) { onComplete = f; return this; }
    }
}
