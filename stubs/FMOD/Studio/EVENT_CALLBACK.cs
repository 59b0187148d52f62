// Stand-in for FMOD Studio's EVENT_CALLBACK and EVENT_CALLBACK_TYPE: a function an event calls at points of its life.
using System;

namespace FMOD.Studio
{
    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr _event, IntPtr parameters);

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        CREATED = 0x00000001,
        DESTROYED = 0x00000002,
        STARTING = 0x00000004,
        STARTED = 0x00000008,
        STOPPED = 0x00000020,
        CREATE_PROGRAMMER_SOUND = 0x00000080,
        DESTROY_PROGRAMMER_SOUND = 0x00000100,
        ALL = 0xFFFFFFFF
    }
}
