// Stand-in for FMOD's GUID: the id of an event in the sound banks.
namespace FMOD
{
    public struct GUID
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;
    }
}
