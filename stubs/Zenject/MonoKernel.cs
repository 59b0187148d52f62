// Stand-in for Zenject's MonoKernel: calls a context's IInitializable once, ITickable every frame and IDisposable when destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public class MonoKernel : MonoBehaviour
    {
        [NonSerialized]
        private List<ITickable> _tickables = new List<ITickable>();
        [NonSerialized]
        private List<IDisposable> _disposables = new List<IDisposable>();
        private bool _disposed;

        internal void Initialize(DiContainer container)
        {
            var initializables = container.ResolveAll(typeof(IInitializable), null, true).Cast<IInitializable>().ToList();
            _tickables = container.ResolveAll(typeof(ITickable), null, true).Cast<ITickable>().Distinct().ToList();
            _disposables = container.ResolveAll(typeof(IDisposable), null, true).Cast<IDisposable>().Distinct().ToList();
            foreach (var initializable in initializables.Distinct())
            {
                initializable.Initialize();
            }
        }

        /// <summary>
        /// Ticks run only in resolve order here; Zenject's kernel also sorts by bound execution
        /// priority and runs LateTick and FixedTick.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < _tickables.Count; i++)
            {
                _tickables[i].Tick();
            }
        }

        private void OnDestroy()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            for (int i = _disposables.Count - 1; i >= 0; i--)
            {
                _disposables[i].Dispose();
            }
        }
    }
}
