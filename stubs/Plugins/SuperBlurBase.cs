// Stand-in for the SuperBlur asset's base class. The blur shader belongs to the renderer and is not
// rebuilt: Blur blits the source through blurMaterial into the destination.
using UnityEngine;

namespace SuperBlur
{
    public enum RenderMode { Background, UI, OnlyUI }

    public static class Uniforms
    {
        public const string _BackgroundTexture = "_BackgroundTexture";
    }

    public class SuperBlurBase : MonoBehaviour
    {
        public RenderMode renderMode = RenderMode.Background;
        public Material blurMaterial;
        public Material UIMaterial;
        public int downsample = 1;

        protected void Blur(RenderTexture source, RenderTexture destination) => Graphics.Blit(source, destination, blurMaterial);
    }
}
