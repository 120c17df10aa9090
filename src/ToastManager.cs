using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Mengatur logika tampilan toast
/// </summary>
public class ToastManager : MonoBehaviour
{
    public GameObject goToast;
    public Transform originalPosition;
    public Transform destinationPosition;
    public Image bgToast;
    public Text textMsg;
    private bool isShowToast = false;


    /// <summary>
    /// Menampilkan toast
    /// </summary>
    /// <param name="toastType">Jenis toast seperti error atau success</param>
    /// <param name="msg">Message yang akan ditampilkan</param>
    public void ShowToast(string toastType, string msg)
    {
        // A call made while a toast is moving is dropped, not queued; the flag clears only in
        // ToastHide after the return tween.
        if (isShowToast == false)
        {
            Color color = new Color();
            // Any type other than exactly "error" gets the green color, so case matters.
            if (toastType == "error")
            {
                ColorUtility.TryParseHtmlString("#B70505FF", out color); // merah
            }
            else
            {
                ColorUtility.TryParseHtmlString("#05B79BFF", out color); // hijau
            }
            bgToast.color = color;
            textMsg.text = msg.ToUpper();
            isShowToast = true;

            // MoveBy is relative: it shifts by twice the destination's y, so a destination at y 3
            // moves the toast 6 units.
            iTween.MoveBy(goToast, iTween.Hash("y", destinationPosition.position.y * 2, "oncompletetarget", gameObject, "oncomplete", "GoBackToOriginal"));
        }
    }

    /// <summary>
    /// Menyembunyikan toast dengan menggerakan kelompok object ke posisi sebelumnya
    /// </summary>
    private void GoBackToOriginal()
    {
        // The return starts after a 0.5 second pause.
        iTween.MoveTo(goToast, iTween.Hash("y", originalPosition.position.y, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "ToastHide"));
    }

    /// <summary>
    /// Mengubah nilai variabel ketika toast di sembuyikan
    /// </summary>
    private void ToastHide()
    {
        isShowToast = false;
    }
}
