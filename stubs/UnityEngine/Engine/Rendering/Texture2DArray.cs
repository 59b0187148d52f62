// Stand-in for Unity's Texture2DArray: holds its size and slice count.
namespace UnityEngine
{
    public sealed class Texture2DArray : Texture
    {
        public int depth { get; set; }
    }
}
