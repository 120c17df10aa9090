using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings page: changes the signed-in user's password.
/// </summary>
public class PageSettingManager : MonoBehaviour
{
    public ToastManager toastManager;
    public ApiConnection apiConnection;

    public InputField inputOldPassword;
    public InputField inputNewPassword;

    public void UpdatePassword()
    {
        apiConnection.PostDataUPdatePassword(inputOldPassword.text, inputNewPassword.text, this);
    }

    /// <summary>
    /// ApiConnection calls this on SUCCESS only.
    /// </summary>
    public void CallbackUpdatePassword(ResUpdatePassword resUpdatePassword)
    {
        inputOldPassword.text = string.Empty;
        inputNewPassword.text = string.Empty;
        apiConnection.HideLoadingPanel();
        toastManager.ShowToast("succes", "Password updated");
    }
}
