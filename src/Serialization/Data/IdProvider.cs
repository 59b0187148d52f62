/*
 * Generates string ids from a saved prefix and counter, and saves or restores that pair through
 * the shared save data. InitSerializedObjectInfo puts this instance into the save, and Load copies
 * the prefix and counter back from SaveHandler.SaveData.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;

namespace Serialization.Data
{
    [Serializable]
    public class IdProvider : SerializableType
    {
        [JsonProperty]
        private string _prefix;
        [JsonProperty]
        private uint _lastID;

        public string GetNextId()
        {
            _lastID++;
            // When the counter reaches uint.MaxValue, a random digit from 0 to 8 is appended to
            // the prefix and the counter wraps to 0. For example, with prefix "A" and a counter of
            // 4294967294, a draw of 7 returns "A70".
            if(_lastID % uint.MaxValue == 0)
            {
                _prefix = $"{_prefix}{UnityEngine.Random.Range(0,9)}";
            }

            _lastID %= uint.MaxValue;
            
            return $"{_prefix}{_lastID}";
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            saveSignal.SaveData.IdProvider = this;
        }

        public override void Load()
        {
            IdProvider loaded = SaveHandler.SaveData.IdProvider;
            this._prefix = loaded._prefix;
            this._lastID = loaded._lastID;
        }
    }
}
