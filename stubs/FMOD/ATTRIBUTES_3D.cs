// Stand-in for FMOD's ATTRIBUTES_3D: where a 3D sound plays from.
namespace FMOD
{
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR forward;
        public VECTOR up;
    }
}
