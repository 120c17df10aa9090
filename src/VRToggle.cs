using UnityEngine;
using System.Collections;
using UnityEngine.XR;

/// <summary>
/// Untuk mengatur mode penampilan tampilan virtual reality ketika ada back main menu
/// </summary>
public class VRToggle : MonoBehaviour
{
    LoadSceneManager loadSceneManager;
    public bool isVr = false;
    
    /// <summary>
    /// Mengambil komponen LoadSceneManager
    /// </summary>
    private void Start()
    {
        loadSceneManager = gameObject.GetComponent<LoadSceneManager>();
    }

    /// <summary>
    /// Berubah ke mode standray ketika esc ditekan
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back acts only while XR is enabled; in normal view Escape is ignored.
            if (XRSettings.enabled == true)
            {
                StartCoroutine(LoadStandardDevice("None"));
   
                // The coroutine has run only up to its first yield when the scene load is
                // requested; XR is disabled a frame later.
                loadSceneManager.LoadScene("HelperScene");
            }
        }
    }

    /// <summary>
    /// Change Mode VR dan standray mode
    /// </summary>
    private void ToggleVR()
    {
        // The name is compared exactly with lowercase "cardboard"; any other loaded device,
        // including none, switches to cardboard.
        if (XRSettings.loadedDeviceName == "cardboard")
        {
            StartCoroutine(LoadStandardDevice("None"));
        }
        else
        {
            StartCoroutine(LoadDevice("cardboard"));
        }

    }

    /// <summary>
    /// Mengatur tampilan kamera dan harus berpindah scene agar mengubah tampilan kamera ke standray
    /// </summary>
    /// <param name="newDevice">Nama device</param>
    /// <returns></returns>
    IEnumerator LoadStandardDevice(string newDevice)
    {
        // isVr changes at once, a frame before XR actually switches.
        isVr = false;

        // The device is loaded at the end of the frame, so enabling or disabling XR waits one
        // frame.
        XRSettings.LoadDeviceByName(newDevice);

        // Memilih device
        yield return null;

        // Disable VR IF NONE
        XRSettings.enabled = false;

        // After leaving stereo, the aspect is reset to follow the screen again.
        Camera.main.ResetAspect();
    }

    /// <summary>
    /// Mengatur tampilan kamera dan harus berpindah scene agar mengubah tampilan kamera ke virtuale reaity
    /// </summary>
    /// <param name="newDevice">Nama Device</param>
    /// <returns></returns>
    IEnumerator LoadDevice(string newDevice)
    {
        isVr = true;
        XRSettings.LoadDeviceByName(newDevice);

        // Memilih device
        yield return null;

        // Enable VR
        XRSettings.enabled = true;

        // Changes extra settings ONLY IN CARDBOARD VR !IMPORTANT
        XRSettings.eyeTextureResolutionScale = 1.5f;
    }

    public void SetOffVrMode()
    {

        // Does nothing unless cardboard is the loaded device.
        if (XRSettings.loadedDeviceName == "cardboard")
        {
            StartCoroutine(LoadStandardDevice("None"));
        }
    }

    private void fixFieldOfView(float stereoMultiplier = 1.0f, float zoom = 0.0f, float fov = 0.0f)
    {
    }
}
