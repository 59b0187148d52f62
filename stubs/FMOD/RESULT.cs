// Stand-in for FMOD's RESULT: the outcome of an FMOD call.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_INVALID_HANDLE
    }
}
