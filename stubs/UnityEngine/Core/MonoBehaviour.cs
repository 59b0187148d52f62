// Stand-in for Unity's MonoBehaviour: runs the script messages through the frame loop, coroutines and invokes.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal LifecycleMethods Methods;
        internal bool Awoken;
        internal bool Started;
        internal bool EnableCalled;

        public MonoBehaviour()
        {
            Methods = LifecycleMethods.For(GetType());
        }

        public static void print(object message) => Debug.Log(message);

        internal override void OnHierarchyActivated()
        {
            if (!Awoken)
            {
                Awoken = true;
                PlayerLoopRunner.Register(this);
                LifecycleMethods.Call(Methods.Awake, this);
            }
            if (enabled && !IsDestroyed && Owner.activeInHierarchy)
            {
                SetEnableState(true);
            }
        }

        internal override void OnHierarchyDeactivated()
        {
            SetEnableState(false);
            PlayerLoopRunner.StopCoroutines(this, null);
        }

        internal override void OnEnabledChanged(bool value)
        {
            if (Awoken)
            {
                SetEnableState(value);
            }
        }

        internal override void OnComponentDestroyed()
        {
            SetEnableState(false);
            PlayerLoopRunner.StopCoroutines(this, null);
            PlayerLoopRunner.CancelInvokes(this, null);
            if (Awoken)
            {
                LifecycleMethods.Call(Methods.OnDestroy, this);
            }
        }

        private void SetEnableState(bool on)
        {
            if (on == EnableCalled)
            {
                return;
            }
            EnableCalled = on;
            LifecycleMethods.Call(on ? Methods.OnEnable : Methods.OnDisable, this);
        }

        internal void RunStart()
        {
            Started = true;
            object result = LifecycleMethods.Call(Methods.Start, this);
            if (result is IEnumerator routine)
            {
                StartCoroutine(routine);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (Owner == null || IsDestroyed || !Owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoopRunner.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                PlayerLoopRunner.StopCoroutine(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine) => PlayerLoopRunner.StopCoroutines(this, routine);

        public void StopAllCoroutines() => PlayerLoopRunner.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            MethodInfo method = FindMethod(methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            PlayerLoopRunner.AddInvoke(this, method, time, repeatRate);
        }

        /// <summary>
        /// Unity also has a parameterless CancelInvoke that cancels all of a behaviour's invokes;
        /// this stub offers only the named form.
        /// </summary>
        public void CancelInvoke(string methodName) => PlayerLoopRunner.CancelInvokes(this, methodName);

        private MethodInfo FindMethod(string methodName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1)
                    {
                        return m;
                    }
                }
            }
            return null;
        }
    }
}
