// The stand-in's own entry point (no Unity counterpart): the host calls RunFrame once a frame to drive time, script messages, coroutines, invokes and destroys.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoopRunner
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public MethodInfo Method;
            public float DueTime;
            public float RepeatRate;
            public bool Cancelled;
        }

        private sealed class DestroyEntry
        {
            public Object Target;
            public float DueTime;
        }

        private enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame,
        }

        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<DestroyEntry> _destroys = new List<DestroyEntry>();
        private static readonly MainThreadContext _context = new MainThreadContext();
        internal static MainThreadContext Context => _context;
        private const float MaximumCatchUp = 1f / 3f;

        private static int _phaseCounter;

        public static void RunFrame(float deltaTime)
        {
            RunInLoop(() => Frame(deltaTime));
        }

        /// <summary>Runs an action inside the frame loop's synchronization context, where the engine calls the game.</summary>
        public static void RunInLoop(System.Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static void Frame(float deltaTime)
        {
            ProcessDestroys();
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            float frameTime = Time.time;
            float frameDelta = Time.deltaTime;
            float step = Time.fixedDeltaTime;
            if (step > 0f && frameTime - Time.fixedTime > MaximumCatchUp)
            {
                Time.fixedTime += (float)System.Math.Floor((frameTime - MaximumCatchUp - Time.fixedTime) / step) * step;
            }
            while (step > 0f && Time.fixedTime + step <= frameTime)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll(m => m.FixedUpdate);
                TriggerMessages.Step();
                ResumeCoroutines(Phase.FixedUpdate);
            }
            Time.time = frameTime;
            Time.deltaTime = frameDelta;
            ProcessDestroys();

            RunStarts();
            CallAll(m => m.Update);
            RunInvokes();
            _context.Run();
            ProcessDestroys();
            ResumeCoroutines(Phase.Update);
            ProcessDestroys();
            CallAll(m => m.LateUpdate);
            ProcessDestroys();
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroys();
            _behaviours.RemoveAll(b => b.IsDestroyed);
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
            _pendingStart.Add(behaviour);
        }

        internal static void DestroySceneObjects()
        {
            foreach (Transform root in Transform.Roots.ToArray())
            {
                if (!root.IsDestroyed && !root.gameObject.DontDestroy)
                {
                    root.gameObject.DestroyNow();
                }
            }
        }

        /// <summary>The player's exit: every object left, those kept across scenes too, is destroyed.</summary>
        public static void DestroyAll()
        {
            foreach (Transform root in Transform.Roots.ToArray())
            {
                if (!root.IsDestroyed)
                {
                    root.gameObject.DestroyNow();
                }
            }
        }

        internal static void SendApplicationQuit()
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (!b.IsDestroyed)
                {
                    LifecycleMethods.Call(b.Methods.OnApplicationQuit, b);
                }
            }
        }

        private static void RunStarts()
        {
            _phaseCounter++;
            MonoBehaviour[] pending = _pendingStart.ToArray();
            _pendingStart.Clear();
            foreach (MonoBehaviour b in pending)
            {
                if (b.IsDestroyed || b.Started)
                {
                    continue;
                }
                if (b.EnableCalled && b.isActiveAndEnabled)
                {
                    b.RunStart();
                }
                else
                {
                    _pendingStart.Add(b);
                }
            }
        }

        private static void CallAll(System.Func<LifecycleMethods, MethodInfo> select)
        {
            _phaseCounter++;
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                MethodInfo method = select(b.Methods);
                if (method != null && b.Started && !b.IsDestroyed && b.isActiveAndEnabled)
                {
                    LifecycleMethods.Call(method, b);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            _destroys.Add(new DestroyEntry { Target = target, DueTime = Time.time + delay });
        }

        private static void ProcessDestroys()
        {
            if (_destroys.Count == 0)
            {
                return;
            }
            foreach (DestroyEntry e in _destroys.ToArray())
            {
                if (e.DueTime <= Time.time)
                {
                    _destroys.Remove(e);
                    if (!e.Target.IsDestroyed)
                    {
                        e.Target.DestroyNow();
                    }
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, MethodInfo method, float delay, float repeatRate)
        {
            _invokes.Add(new InvokeEntry { Target = target, Method = method, DueTime = Time.time + delay, RepeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour target, string methodName)
        {
            foreach (InvokeEntry e in _invokes)
            {
                if (e.Target == (object)target && (methodName == null || e.Method.Name == methodName))
                {
                    e.Cancelled = true;
                }
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.Cancelled || e.DueTime > Time.time)
                {
                    continue;
                }
                if (e.Target.IsDestroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.RepeatRate > 0f)
                {
                    e.DueTime += e.RepeatRate;
                }
                else
                {
                    e.Cancelled = true;
                }
                LifecycleMethods.Call(e.Method, e.Target);
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { Owner = owner, Routine = routine };
            c.Stack.Push(routine);
            _coroutines.Add(c);
            Step(c);
            // As in Unity, a routine that ends before its first yield gives no Coroutine.
            return c.Done ? null : c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            Finish(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, object key)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.Owner == (object)owner && !c.Done && (key == null || key == c.Routine))
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            if (c.Done)
            {
                return;
            }
            c.Done = true;
            c.Stack.Clear();
            _coroutines.Remove(c);
            foreach (Coroutine waiting in _coroutines.ToArray())
            {
                if (waiting.Waiting == c && !waiting.Done)
                {
                    Step(waiting);
                }
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Owner.IsDestroyed || !c.Owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                if (current is Coroutine inner && inner.Done)
                {
                    continue;
                }
                c.Waiting = current;
                c.YieldFrame = Time.frameCount;
                c.YieldPhase = _phaseCounter;
                if (current is WaitForSeconds wait)
                {
                    c.ResumeTime = Time.time + wait.Seconds;
                }
                return;
            }
        }

        private static void ResumeCoroutines(Phase phase)
        {
            _phaseCounter++;
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!c.Done && CanResume(c, phase))
                {
                    Step(c);
                }
            }
        }

        private static bool CanResume(Coroutine c, Phase phase)
        {
            object w = c.Waiting;
            if (w is WaitForFixedUpdate)
            {
                return phase == Phase.FixedUpdate && _phaseCounter > c.YieldPhase;
            }
            if (w is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame && _phaseCounter > c.YieldPhase;
            }
            if (phase != Phase.Update || Time.frameCount <= c.YieldFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= c.ResumeTime;
            }
            if (w is YieldInstruction instruction)
            {
                return !instruction.KeepWaiting;
            }
            return true;
        }
    }
}
