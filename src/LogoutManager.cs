using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles sign-out. CleanDataForLogout is also called by ApiConnection whenever a request answers
/// not_authorized.
/// </summary>
public class LogoutManager : MonoBehaviour
{
    public ToastManager toastManager;
    public ApiConnection apiConnection;
    public HelperManager helperManager;
    public DatabaseSqlLiteManager dbManager;

    public void Logout()
    {
        apiConnection.PostDataLogout(this);
    }

    public void CallbackLogout(ResLogoutJson resLogoutJson)
    {
        if (resLogoutJson.status == "SUCCESS")
        {
            CleanDataForLogout();
            apiConnection.HideLoadingPanel();
            toastManager.ShowToast("succes", "logout success");
        }
    }

    /// <summary>
    /// Removes what sign-in stored, in the same order LoginManager.CallbackLogin clears it, then
    /// shows the sign-in page.
    /// </summary>
    public void CleanDataForLogout()
    {
        IEnumerable<ProjectDB> db = dbManager.GetProject();
        foreach (ProjectDB p in db)
        {
            var folder = Application.persistentDataPath + "/" + p.is_free + "~project~" + p.name;
            if (System.IO.Directory.Exists(folder))
            {
                System.IO.Directory.Delete(folder, true);
            }
        }
        dbManager.DeleteProject();
        dbManager.DeleteUser();
        dbManager.SetCurrentUser();
        helperManager.ChangeMenu("PageSignIn");
    }
}
