// Stand-in for the Unity engine's UI: canvases, images and canvas groups keep their values;
// nothing is drawn.
namespace UnityEngine {
    public enum RenderMode {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class RectTransform {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }

    public class CanvasGroup : Component {
        private float groupAlpha = 1;

        /// Kept within [0, 1], as Unity does.
        public float alpha {
            get { return groupAlpha; }
            set { groupAlpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Color color = new Color(1, 1, 1, 1);
        public readonly RectTransform rectTransform = new RectTransform();
    }
}
