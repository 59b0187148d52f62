// Stand-in for FMOD's OPENSTATE: the loading state of a sound.
namespace FMOD
{
    public enum OPENSTATE
    {
        READY,
        LOADING,
        ERROR
    }
}
