// Stand-in for FMOD for Unity's EventReference: a serialized reference to an event by id and path.
using System;
using FMOD;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public GUID Guid;
        public string Path;

        public bool IsNull => Guid.IsNull;

        public override string ToString()
        {
            return Path;
        }
    }
}
