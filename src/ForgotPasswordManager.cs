/*
 * Sends a password-reset request for the typed email through ApiConnection, which reports back by
 * calling CallbackForgotPassword on this object; the callback then shows a success or error toast.
 * While the loading panel is hidden, Escape opens the quit warning page.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgotPasswordManager : MonoBehaviour
{
    public ToastManager toastManager;
    public ApiConnection apiConnection;
    public HelperManager helperManager;

    public InputField inputEmail;

    public GameObject pageWarningQuit;

    void Start()
    {
        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (apiConnection.loadingPanel.active == false)
            {
                pageWarningQuit.SetActive(true);    
            }
        }
    }

    public void ForgotPassword(){
        apiConnection.PostDataForgotPassword(inputEmail.text, this);
    }

    public void CallbackForgotPassword(ResForgotPasswordJson resForgotPasswordJson)
    {
        // Only the exact status "SUCCESS" counts; any other status, including null, shows the
        // generic failure toast.
        if (resForgotPasswordJson.status == "SUCCESS")
        {
            toastManager.ShowToast("succes", "Success please check your email : " + resForgotPasswordJson.email);
        }
        else
        {
            toastManager.ShowToast("error", "Password reset failed");
        }
    }
}
