// Stand-in for FMOD's CREATESOUNDEXINFO: extra settings for creating a sound.
namespace FMOD
{
    public struct CREATESOUNDEXINFO
    {
    }
}
