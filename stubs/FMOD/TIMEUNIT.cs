// Stand-in for FMOD's TIMEUNIT: the unit a sound length is given in.
namespace FMOD
{
    public enum TIMEUNIT : uint
    {
        MS = 0x00000001,
        PCM = 0x00000002,
        PCMBYTES = 0x00000004
    }
}
