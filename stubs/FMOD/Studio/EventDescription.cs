// Stand-in for FMOD Studio's EventDescription handle.
namespace FMOD.Studio
{
    public struct EventDescription
    {
    }
}
