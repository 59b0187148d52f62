// Stand-in for Zenject's DictionaryPool: shared reusable dictionaries, emptied when despawned.
using System.Collections.Generic;

namespace Zenject
{
    public class DictionaryPool<TKey, TValue> : StaticMemoryPool<Dictionary<TKey, TValue>>
    {
        public static readonly DictionaryPool<TKey, TValue> Instance = new DictionaryPool<TKey, TValue>();

        protected override Dictionary<TKey, TValue> Create()
        {
            return new Dictionary<TKey, TValue>();
        }

        protected override void OnDespawned(Dictionary<TKey, TValue> item)
        {
            item.Clear();
        }
    }
}
