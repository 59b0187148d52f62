// Stand-in for FMOD Studio's EventDescription handle.
using System;

namespace FMOD.Studio
{
    public struct EventDescription
    {
        public IntPtr handle;
    }
}
