// Stand-in for TextMesh Pro: TMP_Text/TextMeshProUGUI (text, colour, font size) and TMP_InputField,
// whose host member Type(text) does what typing does.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public string text = "";

        /// <summary>Host: the player types text into the field. Returns false, doing nothing, when the
        /// field is not active and interactable.</summary>
        public bool Type(string text)
        {
            if (!Tappable) return false;
            this.text = text;
            return true;
        }
    }
}
