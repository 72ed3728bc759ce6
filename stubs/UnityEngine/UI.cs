/*
 * Stand-in for Unity's UI (a plain stand-in, not the real engine): Canvas, CanvasGroup and the
 * UnityEngine.UI components hold their values; nothing is drawn and no layout is computed. (In Unity
 * they sit on RectTransform objects; the stand-in does not require it.)
 */
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private static Material _defaultMaterial;
        private Material _material;
        public Color color = Color.white;

        /// <summary>The material set, else the shared default UI material (as Unity's, never null).</summary>
        public Material material
        {
            get => _material != null ? _material : _defaultMaterial ??= new Material((Shader)null) { name = "Default UI Material" };
            set => _material = value;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        private float _value;
        public float minValue, maxValue = 1f;

        public float value { get => _value; set => _value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing;
        public void CalculateLayoutInputHorizontal() { }
        public void SetLayoutHorizontal() { }
    }
}
