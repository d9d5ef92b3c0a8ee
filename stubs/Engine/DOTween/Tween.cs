// Stand-in for DOTween (DG.Tweening): tweens and sequences, ticked on the engine's frame loop (Player.tweenUpdate).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InOutSine, OutQuad }

    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>A tween or sequence. Times are simulated seconds; position is the time into the current loop.</summary>
    public abstract class Tween
    {
        internal float delay;
        internal double delayLeft;
        internal int loops = 1;
        internal int loopsDone;
        internal bool unscaled;
        internal bool playing = true;
        internal bool killed;
        internal bool nested;
        internal double position;
        internal TweenCallback onComplete;

        internal abstract float Duration { get; }
        /// <summary>Puts the tween at time t (0..Duration) of its timeline.</summary>
        internal abstract void Goto(double t);
        /// <summary>Back to the start of a loop.</summary>
        internal abstract void Rewind();
        internal virtual bool TargetGone { get { return false; } }

        /// <summary>One frame of a tween that is not inside a sequence.</summary>
        internal void Tick(double dt)
        {
            if (killed || !playing) return;
            if (TargetGone) { killed = true; return; }
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return;
                dt = -delayLeft;
                delayLeft = 0;
            }
            position += dt;
            while (!killed)
            {
                double d = Duration;
                // A millionth of a second of slack, so frame times summed in floats end a tween on the expected frame.
                if (position < d - 1e-6) { Goto(position); return; }
                Goto(d);
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    killed = true;
                    Call(onComplete);
                    return;
                }
                position -= d;
                Rewind();
                if (d <= 0) return;
            }
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Player.Report(e); }
        }
    }

    /// <summary>A tween of one value of one target.</summary>
    public abstract class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal bool captured;

        internal override float Duration { get { return duration; } }
        internal override bool TargetGone { get { return target == null; } }

        internal abstract void Capture();
        internal abstract void Apply(float k);
        internal abstract void MakeFrom();

        internal override void Goto(double t)
        {
            if (TargetGone) return;
            if (!captured) { captured = true; Capture(); }
            float k = duration > 0 ? (float)Math.Min(1.0, Math.Max(0.0, t / duration)) : 1f;
            Apply(Eased(k));
        }

        internal override void Rewind()
        {
            if (captured && !TargetGone) Apply(Eased(0f));
        }

        float Eased(float k)
        {
            switch (ease)
            {
                case Ease.Linear: return k;
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * k) - 1) / 2);
                default: return k * (2f - k);
            }
        }
    }

    /// <summary>A Tweener of a value of type T read and written through the target's property.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        T from, to;

        internal TweenerCore(UnityEngine.Object target, Func<T> get, Action<T> set, T to, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.to = to;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Capture() { from = get(); }
        internal override void Apply(float k) { set(k >= 1f ? to : lerp(from, to, k)); }
        internal override void MakeFrom()
        {
            if (TargetGone) return;
            T current = get();
            from = to;
            to = current;
            captured = true;
            set(from);
        }
    }

    /// <summary>A timeline of tweens and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public double at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float duration;
        double last = -1;

        internal override float Duration { get { return duration; } }

        internal void Add(double at, Tween tween, TweenCallback callback)
        {
            var item = new Item { at = at, tween = tween, callback = callback };
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, item);
            double end = at + (tween != null ? tween.delay + tween.Duration : 0);
            if (end > duration) duration = (float)end;
            if (tween != null)
            {
                tween.nested = true;
                TweenManager.Remove(tween);
            }
        }

        internal void AddInterval(float interval) { duration += interval; }

        internal override void Goto(double t)
        {
            foreach (Item item in items.ToArray())
            {
                if (item.callback != null)
                {
                    if (item.at > last && item.at <= t) Call(item.callback);
                    continue;
                }
                double start = item.at + item.tween.delay;
                double end = start + item.tween.Duration;
                // Float sums of the durations may leave t a hair short of a tween's end at the sequence's end.
                if (t >= start && last < end)
                    item.tween.Goto(t >= end - 1e-5 ? item.tween.Duration : t - start);
            }
            last = t;
        }

        internal override void Rewind()
        {
            last = -1;
            for (int i = items.Count - 1; i >= 0; i--)
                if (items[i].tween != null) items[i].tween.Rewind();
        }
    }

    /// <summary>Keeps the tweens that are not inside a sequence and ticks them each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        // Player.Reset (a fresh start, e.g. between tests) drops every running tween.
        static TweenManager() { Player.onReset += () => KillAll(); }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            // Subscribing again after removing keeps exactly one subscription, even if the frame loop was reset.
            Player.tweenUpdate -= Update;
            Player.tweenUpdate += Update;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
                if (!t.nested) t.Tick(t.unscaled ? unscaledDeltaTime : deltaTime);
            tweens.RemoveAll(t => t.killed || t.nested);
        }

        internal static void KillAll()
        {
            foreach (Tween t in tweens) t.killed = true;
            tweens.Clear();
        }

        internal static T Register<T>(T t) where T : Tween
        {
            Add(t);
            return t;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return TweenManager.Register(new Sequence()); }
    }
}
