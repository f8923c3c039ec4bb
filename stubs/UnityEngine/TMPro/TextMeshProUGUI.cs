// Stand-in for TextMeshPro: the text graphic placed on a UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
