// Stand-in for the engine's UI parts (UnityEngine.UI): texts, images, buttons and the input field
// keep their state; nothing is drawn. The host prints the texts that change.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;

        public void SetNativeSize()
        {
            Sprite s = overrideSprite ?? sprite;
            if (s != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(s.texture.width, s.texture.height);
        }
    }

    public class Button : Behaviour { }

    /// <summary>Shows its text on textComponent; the host's "type" command fills the focused one.</summary>
    public class InputField : Behaviour
    {
        public static InputField focused;
        public Text textComponent;

        public string text
        {
            get { return textComponent.text; }
            set { textComponent.text = value; }
        }

        public void ActivateInputField() { focused = this; }
    }
}
