// Stand-in for the Unity engine's UI module (UnityEngine.UI): texts, images and input fields, with nothing drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace without using any of its types.
    static class NamespaceMarker { }
}
