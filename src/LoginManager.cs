/*
 * Logs a user in through ApiConnection, which calls CallbackLogin on this object with the parsed
 * response. On success it clears the form, deletes each stored project's folder along with the
 * project and user rows, stores the new user with its token, makes that user current and opens the
 * home page. Escape opens the quit warning unless the loading panel is visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginManager : MonoBehaviour
{
    public ToastManager toastManager;
    public ApiConnection apiConnection;
    public HelperManager helperManager;
    public DatabaseSqlLiteManager dbManager;

    public InputField inputUsername;
    public InputField inputPassword;
    public TouchScreenKeyboard touchScreenKeyboard;

    public GameObject pageWarningQuit;

    public void Start()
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

    public void Login(){
        apiConnection.PostDataLogin(inputUsername.text, inputPassword.text, this);
    }

    public void CallbackLogin(ResLoginJson resLoginJson)
    {
        if (resLoginJson.status == "SUCCESS")
        {
            inputUsername.text = string.Empty;
            inputPassword.text = string.Empty;

            // Folder paths come from each stored project's is_free and name, so this loop must run
            // before DeleteProject removes those rows; for example, is_free 1 and name "A" give
            // persistentDataPath + "/1~project~A".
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
            dbManager.CreateUser(resLoginJson.user, resLoginJson.name, resLoginJson.token);
            dbManager.SetCurrentUser();
            toastManager.ShowToast("succes", "login success");
            helperManager.ChangeMenu("PageHome");
        } else {
            // Only these two error codes show a toast; any other failure code is ignored silently.
            switch (resLoginJson.error_code)
            {
                case "login_error":
                    toastManager.ShowToast("error", "Wrong password");
                    break;
                case "user_not_found":
                    toastManager.ShowToast("error", "User not found");
                    break;
            }
        }
    }

    /// <summary>
    /// A null currentUser is the guest state, in which ChangeMenu refuses the settings page.
    /// </summary>
    public void SetUserNull(){
        dbManager.currentUser = null;
    }
}
