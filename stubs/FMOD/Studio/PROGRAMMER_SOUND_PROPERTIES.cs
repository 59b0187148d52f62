// Stand-in for FMOD Studio's PROGRAMMER_SOUND_PROPERTIES: the sound a programmer-sound callback supplies.
using System;

namespace FMOD.Studio
{
    public struct PROGRAMMER_SOUND_PROPERTIES
    {
        public IntPtr sound;
        public int subsoundIndex;
    }
}
