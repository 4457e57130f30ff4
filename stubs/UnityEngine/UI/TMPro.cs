// Stand-in for TextMesh Pro (TMPro), part of the engine's UI: texts, input fields and dropdowns as plain data.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text = "";
    }

    public class TMP_InputField : InputField
    {
    }

    public class TMP_Dropdown : Dropdown
    {
    }
}
