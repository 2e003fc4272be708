// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke), yield instructions, message lookup by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (_go == null || !_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, null, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        /// <summary>
        /// A repeat rate of zero or less makes a single call here, because Invokes.Step only
        /// reschedules positive rates; Unity throws for a repeat rate that small.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal int _yieldFrame;
        internal double _resumeAt;
        internal bool _done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> _all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { _owner = owner, _root = routine };
            if (routine == null) { c._done = true; return c; }
            c._stack.Push(routine);
            _all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator e)
        {
            foreach (Coroutine c in _all.ToArray())
                if (c._owner == (object)owner && ((co != null && c == co) || (e != null && c._root == e))) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in _all.ToArray()) if ((object)c._owner == owner) Finish(c);
        }
        private static void Finish(Coroutine c) { c._done = true; _all.Remove(c); }
        /// <summary>A coroutine waiting for one that just ended goes on in the same frame.</summary>
        private static void ResumeWaiters(Coroutine ended)
        {
            foreach (Coroutine w in _all.ToArray())
                if (!w._done && w._wait == ended && !Object.IsNull(w._owner) && w._owner.gameObject.activeInHierarchy) Advance(w);
        }

        /// <summary>
        /// A coroutine waiting for a scene load goes on as soon as the scene is in, before its objects
        /// start (the level's end-of-level conversion listens to what the load-complete handlers build).
        /// </summary>
        internal static void ResumeLoadWaiters(AsyncOperation op)
        {
            foreach (Coroutine w in _all.ToArray())
                if (!w._done && w._wait == op && !Object.IsNull(w._owner) && w._owner.gameObject.activeInHierarchy) Advance(w);
        }

        /// <summary>Runs the coroutine until its next yield that has to wait.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (c._done) return;
                if (!moved)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0) { Finish(c); ResumeWaiters(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c._stack.Push((IEnumerator)y); continue; }
                if (y is Coroutine && ((Coroutine)y)._done) continue;
                c._wait = y;
                c._yieldFrame = EngineDriver.frame;
                if (y is WaitForSeconds) c._resumeAt = EngineDriver._time + ((WaitForSeconds)y)._seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c._wait;
            if (w is WaitForEndOfFrame) return endOfFrame && EngineDriver.frame >= c._yieldFrame;
            if (endOfFrame || EngineDriver.frame <= c._yieldFrame) return false;
            if (w is WaitForSeconds) return EngineDriver._time + 1e-6 >= c._resumeAt;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is Coroutine) return ((Coroutine)w)._done;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over (endOfFrame: those waiting for the end of the frame).</summary>
        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine c in _all.ToArray())
            {
                if (c._done) continue;
                if (Object.IsNull(c._owner) || !c._owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }
    }

    internal static class Invokes
    {
        private class Entry { public MonoBehaviour owner; public string method; public double due; public float rate; }
        private static readonly List<Entry> _all = new List<Entry>();

        internal static void Clear() { _all.Clear(); }
        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            _all.Add(new Entry { owner = owner, method = method, due = EngineDriver._time + time, rate = rate });
        }
        internal static void Cancel(MonoBehaviour owner, string method)
        {
            _all.RemoveAll(e => (object)e.owner == owner && (method == null || e.method == method));
        }
        /// <summary>Calls the invokes that are due (also on disabled scripts, as the engine does).</summary>
        internal static void Step()
        {
            foreach (Entry e in _all.ToArray())
            {
                if (!_all.Contains(e)) continue;
                if (Object.IsNull(e.owner)) { _all.Remove(e); continue; }
                if (EngineDriver._time + 1e-6 < e.due) continue;
                if (e.rate > 0) e.due += e.rate; else _all.Remove(e);
                MethodInfo m = Messages.Find(e.owner.GetType(), e.method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Messages.Invoke(e.owner, m, null);
            }
        }
    }

    /// <summary>Finds message methods (public or private, searched from the most derived class up) and calls them.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, Type), MethodInfo> _cache = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>With an argument: a one-parameter method taking it, else a parameterless one; without: parameterless first.</summary>
        internal static MethodInfo Find(Type type, string name, object arg)
        {
            var key = (type, name, arg == null ? null : arg.GetType());
            MethodInfo found;
            if (_cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) zero = m;
                    else if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
                }
                found = arg == null ? (zero ?? one) : (one ?? zero);
            }
            _cache[key] = found;
            return found;
        }

        /// <summary>Calls a message; an exception is logged and the frame goes on, as in the engine.</summary>
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        /// <summary>Sends a lifecycle message; a Start that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0) return;
            object r = Invoke(c, m, null);
            if (r is IEnumerator && c is MonoBehaviour && !c._destroyed) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
        }
        internal static bool Has(Type type, string name)
        {
            MethodInfo m = Find(type, name, null);
            return m != null && m.GetParameters().Length == 0;
        }
    }
}
