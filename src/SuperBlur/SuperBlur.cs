using UnityEngine;

namespace SuperBlur {
  /// <summary>
  /// Рендерит блюр в RenderTexture с выбранными настройками,
  /// подготавливает данные для Uniforms.UI для реализации эффекта размытия и
  /// добавляет текстуру blur к UI благодаря настройкам материала сontent-SuperBlurUIMaterial.mat.
  /// В требуемом для блюра объекте использовать материал на объекте Quad с шейдером blur-SuperBlurUI.shader
  /// </summary>
  [RequireComponent(typeof(Camera))]
  [AddComponentMenu("Effects/Super Blur", -1)]
  public class SuperBlur : SuperBlurBase {

    /// <summary>
    /// Поступает все что рендрится камерой или после объекта AfterBlur
    /// </summary>
    /// <param name="source">Все что видит камера + объект AfterBlur</param>
    /// <param name="destination">GPU (RenderTexture)</param>
    void OnRenderImage(RenderTexture source, RenderTexture destination) {
      // Both materials are used by the branches below, so the pass is skipped when either is
      // unset.
      if (blurMaterial == null || UIMaterial == null)
        return;

      // Each downsample step halves both sides: a 1920x1080 frame with downsample 2 gives a
      // 480x270 buffer.
      var rtW = source.width >> downsample;
      var rtH = source.height >> downsample;

      // Даунсемплим с кадра камеры в RenderTexture
      var rt = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
      Graphics.Blit(source, rt);

      // Блюрим согласно параметрам
      if (renderMode == RenderMode.Background) {
        Blur(rt, destination);
      } else if (renderMode == RenderMode.UI) {
        // Блюрим и передаем в белый квадрат сontent-SuperBlurUIMaterial.mat
        Blur(rt, rt);
        UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
        // In UI mode the sharp frame still goes to the screen; only the blurred copy feeds the UI
        // material.
        Graphics.Blit(source, destination);
      } else if (renderMode == RenderMode.OnlyUI) {
        // Блюрим и передаем в белый квадрат сontent-SuperBlurUIMaterial.mat
        Blur(rt, rt);
        UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
      }

      // Every branch falls through here, so the temporary texture is returned once per frame.
      RenderTexture.ReleaseTemporary(rt);
    }
  }
}
