// Stand-in for TextMesh Pro (TMPro): TextMeshProUGUI, the TextMesh Pro text of a UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
