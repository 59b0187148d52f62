// Stand-in for TextMeshPro's TextMeshPro: a text component drawn in the world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
