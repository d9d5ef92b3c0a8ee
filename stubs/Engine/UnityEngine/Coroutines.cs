// Stand-in for Unity's coroutine scheduler: Coroutine, YieldInstruction and the yield values the game uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Yielding this only waits for the next frame here, as SetWait shows; Unity resumes after the
    /// next physics step instead.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // what the coroutine waits for
        internal int resumeFrame;
        internal double resumeTime = double.NegativeInfinity;
        internal bool endOfFrame;
        internal Func<bool> until;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static bool inEndPhase;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine until its next wait; a yielded IEnumerator runs at once as a sub-coroutine.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Player.Report(e); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { c.stack.Push(nested); continue; }
                SetWait(c, y);
                return;
            }
        }

        static int NextFrame { get { return Player.inFrame ? Time.frameCount + 1 : Time.frameCount; } }

        static void SetWait(Coroutine c, object y)
        {
            c.resumeFrame = NextFrame;
            c.resumeTime = double.NegativeInfinity;
            c.endOfFrame = false;
            c.until = null;
            if (y is WaitForSeconds) c.resumeTime = Time.waitStart + ((WaitForSeconds)y).m_Seconds;
            else if (y is WaitForEndOfFrame)
            {
                c.endOfFrame = true;
                c.resumeFrame = Player.inFrame && !inEndPhase ? Time.frameCount : NextFrame;
            }
            else if (y is Coroutine) { Coroutine other = (Coroutine)y; c.until = () => other.done; }
            else if (y is AsyncOperation) { AsyncOperation op = (AsyncOperation)y; c.until = () => op.isDone; }
            else if (y is WWW) { WWW w = (WWW)y; c.until = () => w.isDone; }
            // null, numbers, WaitForFixedUpdate and anything else: the next frame
        }

        internal static void Resume(bool endPhase)
        {
            inEndPhase = endPhase;
            try
            {
                foreach (Coroutine c in running.ToArray())
                {
                    if (c.done) continue;
                    if (c.owner.destroyed) { Finish(c); continue; }
                    if (c.endOfFrame != endPhase || c.resumeFrame > Time.frameCount) continue;
                    if (Time.timeD < c.resumeTime - 1e-5) continue;
                    if (c.until != null && !c.until()) continue;
                    Step(c);
                }
            }
            finally { inEndPhase = false; }
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in running.ToArray())
                if ((object)c.owner == owner && which(c)) Finish(c);
        }

        static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

        internal static void Clear() { foreach (Coroutine c in running) c.done = true; running.Clear(); }
    }
}
