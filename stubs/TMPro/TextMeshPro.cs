// Stand-in for TextMesh Pro: the text components keep their text; nothing is drawn.
using UnityEngine;

namespace TMPro {
    public class TMP_Text : Behaviour {
        public string text = "";

        public void SetText(string sourceText) {
            text = sourceText;
        }
    }

    public class TextMeshPro : TMP_Text {
    }

    public class TextMeshProUGUI : TMP_Text {
    }
}
