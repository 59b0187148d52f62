/*
 * Rents a list from Zenject's ListPool on creation and returns it when disposed.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace ZenjectExtension
{
    public class PooledList<T> : IDisposable
    {
        public readonly List<T> List = ListPool<T>.Instance.Spawn();

        public void Dispose() => ListPool<T>.Instance.Despawn(List);
    }
}
