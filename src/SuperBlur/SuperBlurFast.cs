using UnityEngine;

namespace SuperBlur {
  /// <summary>
  /// Используя OnPreCull и OnPostRender убираем лишнее обращение к памяти GPU и RAM т.к. как
  /// за один кадр RHI не вернет данные RenderTexture а RHI далее рендерит список Drawable
  /// обыграв через OnPreCull,OnPostRender даст нам блюр этого же кадра в RenderTexture,
  /// а не через кадр как в случае OnRenderImage ввиду асинхронности выполнения функция в Unity.
  /// </summary>
  [RequireComponent(typeof(Camera))]
  [AddComponentMenu("Effects/Super Blur Fast", -1)]
  public class SuperBlurFast : SuperBlurBase {

    Camera m_Camera;
    RenderTexture rt;

    void OnEnable() {
      m_Camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Вызывается перед каждым рендерингом этого объекта 
    /// </summary>
    void OnPreCull() {
      if (blurMaterial == null || UIMaterial == null)
        return;

      var rtW = Screen.width >> downsample;
      var rtH = Screen.height >> downsample;
      // The camera is redirected into a downsampled temporary buffer with a 24-bit depth buffer,
      // so the scene is drawn at reduced size.
      rt = RenderTexture.GetTemporary(rtW, rtH, 24, RenderTextureFormat.Default);
      m_Camera.targetTexture = rt;
    }

    /// <summary>
    /// Вызывается после того, как камера закончила рендеринг. 
    /// Рисуем блюр из RenderTexture и освобождаем её.
    /// </summary>
    void OnPostRender() {
      if (blurMaterial == null || UIMaterial == null)
        return;

      // The target is cleared first so the camera stops drawing into rt before it is read and
      // blurred.
      m_Camera.targetTexture = null;

      // Блюрим согласно параметрам
      if (renderMode == RenderMode.Background) {
        // A null destination makes the blit write to the screen.
        Blur(rt, null);
      } else if (renderMode == RenderMode.UI) {
        // The sharp frame goes to the screen, then the blurred copy feeds the UI material.
        Graphics.Blit(rt, (RenderTexture)null);
        Blur(rt, rt);
        UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
      } else if (renderMode == RenderMode.OnlyUI) {
        Blur(rt, rt);
        UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
      }

      // rt is taken in OnPreCull and returned here within the same frame.
      RenderTexture.ReleaseTemporary(rt);
    }
  }
}
