// Stand-in for the Unity engine: textures, sprites, materials, cameras, animators, audio and colliders.
// Nothing is drawn: textures keep their bytes and the name of what they came from.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>Stand-in only: the undecoded file bytes.</summary>
        public byte[] bytes { get; internal set; } = new byte[0];

        internal void Load(byte[] data, string source)
        {
            bytes = data;
            name = System.IO.Path.GetFileName(source);
        }

        /// <summary>
        /// Compress and Apply do nothing here; in Unity, Compress changes the texture's format and
        /// Apply uploads pixel changes to the GPU.
        /// </summary>
        public void Compress(bool highQuality) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped here, unlike Unity, where it sets the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, name = texture.name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture t) ? t : null;
    }

    public enum RenderTextureFormat { Default = 7 }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public RenderTextureFormat format { get; }
        /// <summary>
        /// Always a new texture here, and ReleaseTemporary frees nothing; Unity hands out released
        /// textures again.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing here, unlike Unity, which draws source into dest; the material overload
        /// also leaves dest unchanged.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }

        /// <summary>As in Unity, the source is bound to the material's main texture.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) => mat.mainTexture = source;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged "MainCamera", else the first active camera.</summary>
        public static Camera main
        {
            get
            {
                var cameras = EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Camera>().ToList();
                // Unity gives null when no camera is tagged MainCamera.
                return cameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? cameras.FirstOrDefault();
            }
        }

        public RenderTexture targetTexture { get; set; }
        public void ResetAspect() { }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// Controllers are scene assets, so the host gives each animator its start state and which
    /// state a trigger leads to.
    /// </summary>
    public class Animator : Behaviour
    {
        public string state = string.Empty;
        public Dictionary<string, string> transitions = new Dictionary<string, string>();

        public void SetTrigger(string name)
        {
            if (transitions.TryGetValue(name, out string next)) state = next;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public class AudioSource : Behaviour
    {
        float level = 1f;
        public float volume { get => level; set => level = Mathf.Clamp01(value); }
    }

    public class CanvasGroup : Component
    {
        float level = 1f;
        public float alpha { get => level; set => level = Mathf.Clamp01(value); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>Centred on its object's world position.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }
}
