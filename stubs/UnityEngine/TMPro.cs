// Stand-in for TextMesh Pro (TMPro), not the package: the members that the scripts call.
namespace TMPro;

public class TextMeshProUGUI : UnityEngine.UI.Text
{
    public void SetText(string sourceText) => text = sourceText;
}

public class TMP_InputField : UnityEngine.UI.Text { }

public class TMP_Dropdown : UnityEngine.Component
{
    public int value;
}
