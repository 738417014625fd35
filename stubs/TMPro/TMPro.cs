// Stand-in for TextMesh Pro: TMP_Text/TextMeshProUGUI (text, colour, font size) and TMP_InputField,
// whose host member Type(text) does what typing does.
using UnityEngine;
using UnityEngine.Events;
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
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public TMP_Text textComponent;
        string value = "";

        /// <summary>A change fires onValueChanged.</summary>
        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (v == this.value) return;
                this.value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Host: the player types text into the field and finishes editing (text set, firing
        /// onValueChanged if it changed, then onEndEdit). Returns false, doing nothing, when the field
        /// is not active and interactable.</summary>
        public bool Type(string text)
        {
            if (!Tappable) return false;
            this.text = text;
            onEndEdit.Invoke(this.text);
            return true;
        }
    }
}
