/* CGameUI.cs */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace DalviLia.Framework.Runtime.UI {
    public class CGameUI : MonoBehaviour {
        /* Singleton */
        public static CGameUI Inst;

        /* Awake, singleton */
        private void Awake() {
            if (Inst == null) {
                Inst = this;
            } else if (Inst != this) {
                Destroy(gameObject);
            }
        }

        /* Components T of the objects with this name under the canvas */
        public List<T> FindInCanvas<T>(string name, bool includeInactive) where T : Component {
            return GetComponentsInChildren<T>(includeInactive).Where(component => component.name == name).ToList();
        }

        /* Set the text of the TextMesh Pro text with this name */
        public void SetTextMeshPro(string name, string text) {
            foreach (TMP_Text textMeshPro in FindInCanvas<TMP_Text>(name, true)) {
                textMeshPro.SetText(text);
            }
        }
    }
}
