// Stand-in for TextMeshPro's TextMeshProUGUI: a text component drawn on a canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
