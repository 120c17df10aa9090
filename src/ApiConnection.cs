using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wraps every call to the web service in a coroutine. Each public method shows the loading panel
/// and then starts the request. The matching coroutine hides the panel on most paths and hands a
/// parsed response to the calling manager. Each coroutine keeps its own request, so overlapping
/// requests each read their own response.
/// </summary>
public class ApiConnection : MonoBehaviour
{
    /// <summary>
    /// One panel is shared by every request in this class, so with overlapping requests the first
    /// coroutine that hides it hides it for all of them.
    /// </summary>
    public GameObject loadingPanel;
    /// <summary>
    /// Source of the session token. Each request except login and password reset reads
    /// dbManager.currentUser.token, and sends an empty token when there is no current user.
    /// </summary>
    public DatabaseSqlLiteManager dbManager;
    /// <summary>
    /// Set by the public methods that show the panel, to name the operation that is running.
    /// </summary>
    public Text textInfoLoading;
    /// <summary>
    /// Only cleared in HideLoadingPanel; paths that hide the panel directly with SetActive leave
    /// its text as it was.
    /// </summary>
    public Text textInfoPersentase;
    /// <summary>
    /// Clears local session data on not_authorized replies; logout also calls it when its request
    /// fails.
    /// </summary>
    public LogoutManager logoutManager;
    public ToastManager toastManager;

    /// <summary>
    /// Base address that every endpoint path below is appended to with string.Format.
    /// </summary>
    string urlApi = "https://app360.example";


    public void PostDataLogin(string username, string password, LoginManager lgM)
    {
        // The panel is shown before the coroutine starts, so it stays visible for the whole
        // request.
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Checking user data";
        // The result arrives later through lgM.CallbackLogin, not as a return value.
        StartCoroutine(InumPostDataLogin(username, password, lgM));
    }

    IEnumerator InumPostDataLogin(string username, string password, LoginManager lgM)
    {
        Hashtable headers = new Hashtable();
        // The token header is sent empty here rather than read from dbManager.
        headers.Add("token", "");
        headers.Add("User-Agent", "Studio-Viewer3D");

        // Login, logout, password reset and password update send form POSTs; the other requests in
        // this class are GETs with a null body.
        string url = string.Format("{0}/api/login", urlApi);

        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        // Because rawData is non-null, WWW sends a POST carrying the form-encoded username and
        // password.
        byte[] rawData = form.data;

        WWW www = new WWW(url, rawData, headers);

        // Suspends the coroutine until the request has finished or failed, so the isDone check
        // passes in both cases and the body is parsed either way.
        yield return www;

        if (www.isDone)
        {
            try
            {
                // Only raw line breaks are stripped; JSON escape sequences are left for the parser.
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                // An empty body deserializes to null and a non-JSON body throws. Both end in the
                // catch, because reading status on a null reply throws too.
                ResLoginJson resLogin = JsonConvert.DeserializeObject<ResLoginJson>(hasil);

                if (resLogin.status == "SUCCESS")
                {
                    // SUCCESS hands the reply to LoginManager; on this path the panel is hidden
                    // only by the SetActive(false) after the catch.
                    lgM.CallbackLogin(resLogin);
                }
                else
                {
                    // not_authorized clears local data instead of calling back. Any other failure
                    // still reaches CallbackLogin, so LoginManager receives both successful and
                    // failed replies.
                    if (resLogin.error_code == "not_authorized")
                    {
                        toastManager.ShowToast("error", "Account used on other devices");
                        logoutManager.CleanDataForLogout();
                    }
                    else
                    {
                        lgM.CallbackLogin(resLogin);
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                // The callbacks run inside the try, so an exception thrown by a callback is also
                // reported to the user as a network error.
                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }

            // Runs after the try and the catch alike, so the panel is hidden once the request
            // completes. On SUCCESS this is the only hide, and the percentage text is left
            // unchanged.
            loadingPanel.SetActive(false);
        }
    }

    public void PostDataLogout(LogoutManager lgM)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Logout";
        StartCoroutine(InumPostDataLogout(lgM));
    }

    IEnumerator InumPostDataLogout(LogoutManager lgM)
    {
        string token = string.Empty;

        // Logout can run with no current user; the token header is then sent empty.
        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/logout", urlApi);

        Debug.Log(url);

        WWWForm form = new WWWForm();
        // A single empty field keeps rawData non-null, so WWW sends a POST even though logout
        // carries no data of its own.
        form.AddField(string.Empty, string.Empty);
        byte[] rawData = form.data;
        WWW www = new WWW(url, rawData, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResLogoutJson resLogout = JsonConvert.DeserializeObject<ResLogoutJson>(hasil);

                // Only SUCCESS reaches CallbackLogout. An error code other than not_authorized
                // gets no callback and no toast, only a hidden panel.
                if (resLogout.status == "SUCCESS")
                {
                    lgM.CallbackLogout(resLogout);
                }
                else
                {
                    if (resLogout.error_code == "not_authorized")
                    {
                        // Both branches clear local data; the toast appears only when a user was
                        // still stored, so a logout with no saved session ends quietly.
                        if (dbManager.currentUser != null)
                        {
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                        }
                        else
                        {
                            logoutManager.CleanDataForLogout();
                        }

                    }
                }

                HideLoadingPanel();
            }
            catch (Exception)
            {
                // A failed or unreadable logout reply still clears local data, so the user is
                // logged out on this device even when the server was not reached.
                logoutManager.CleanDataForLogout();

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }

            loadingPanel.SetActive(false);
        }
    }

    public void PostDataForgotPassword(string email, ForgotPasswordManager fpM)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Reset password";
        StartCoroutine(InumPostDataForgotPassword(email, fpM));
    }

    IEnumerator InumPostDataForgotPassword(string email, ForgotPasswordManager fpM)
    {
        Hashtable headers = new Hashtable();
        headers.Add("token", "");
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/passwordReset", urlApi);

        WWWForm form = new WWWForm();

        form.AddField("email", email);
        byte[] rawData = form.data;

        WWW www = new WWW(url, rawData, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResForgotPasswordJson resForgotPassword = JsonConvert.DeserializeObject<ResForgotPasswordJson>(hasil);

                // Only SUCCESS calls back. An error code other than not_authorized produces no
                // callback and no toast, only a hidden panel.
                if (resForgotPassword.status == "SUCCESS")
                {
                    fpM.CallbackForgotPassword(resForgotPassword);
                }
                else if (resForgotPassword.error_code == "not_authorized")
                {
                    toastManager.ShowToast("error", "Account used on other devices");
                    logoutManager.CleanDataForLogout();
                }

                HideLoadingPanel();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }

            loadingPanel.SetActive(false);
        }
    }

    public void GetDataListProject(ListProjectManager lpM, int offset)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Downloading projects list";
        StartCoroutine(InumGetDataListProject(lpM, offset));
    }

    IEnumerator InumGetDataListProject(ListProjectManager lpM, int offset)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        // The page size is fixed at 100; with offset 200 this becomes
        // {urlApi}/api/project?offset=200&limit=100.
        string url = string.Format("{0}/api/project?offset={1}&limit=100", urlApi, offset);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResListProjectJson resListProject = JsonConvert.DeserializeObject<ResListProjectJson>(hasil);

                // This coroutine has no final hide, so on SUCCESS the panel is still visible when
                // the callback runs; only the error and exception paths hide it here.
                if (resListProject.status == "SUCCESS")
                {
                    lpM.CallbackShowListProject(resListProject);
                }
                else
                {
                    Debug.Log("code : " + resListProject.error_code);

                    switch (resListProject.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;

                        // project_not_found is accepted with no toast and no callback. The sync
                        // and load-more requests instead report it through
                        // CallBackLoadMoreProjectEmpty.
                        case "project_not_found":
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void GetDataListProjectSync(ListProjectManager lpM, int offset)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Sync project list";
        StartCoroutine(InumGetDataListProjectSync(lpM, offset));
    }

    IEnumerator InumGetDataListProjectSync(ListProjectManager lpM, int offset)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/project?offset={1}&limit=100", urlApi, offset);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResListProjectJson resListProject = JsonConvert.DeserializeObject<ResListProjectJson>(hasil);

                if (resListProject.status == "SUCCESS")
                {
                    // Sync results use their own callback rather than CallbackShowListProject.
                    lpM.CallBackGetDataListProjectSync(resListProject);
                }
                else
                {
                    switch (resListProject.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;

                        case "project_not_found":
                            // An empty page is reported through the same callback that load-more
                            // uses.
                            lpM.CallBackLoadMoreProjectEmpty();
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void GetDataLoadMore(ListProjectManager lpM, string listId)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Downloading projects list";
        StartCoroutine(InumGetDataLoadMore(lpM, listId));
    }

    IEnumerator InumGetDataLoadMore(ListProjectManager lpM, string listId)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        // With listId "p42" this requests {urlApi}/api/project?load_more=p42&limit=100.
        string url = string.Format("{0}/api/project?load_more={1}&limit=100", urlApi, listId);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResListProjectJson resListProject = JsonConvert.DeserializeObject<ResListProjectJson>(hasil);

                if (resListProject.status == "SUCCESS")
                {
                    // Load-more pages reuse CallbackShowListProject, the same callback as the
                    // first page.
                    lpM.CallbackShowListProject(resListProject);
                }
                else
                {
                    switch (resListProject.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;

                        case "project_not_found":
                            lpM.CallBackLoadMoreProjectEmpty();
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void GetDataListProjectDetail(ListProjectManager lpM, string idProject)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Downloading project data";
        StartCoroutine(InumGetDataListProjectDetail(lpM, idProject));
    }

    IEnumerator InumGetDataListProjectDetail(ListProjectManager lpM, string idProject)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        // The project id becomes the last path segment, so id 17 requests {urlApi}/api/project/17.
        string url = string.Format("{0}/api/project/{1}", urlApi, idProject);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);
                // Order matters here. Raw line breaks are removed first and each *br* marker then
                // becomes a line break, so only the breaks the server marked survive. A
                // description "a*br*b" reaches the parser as a, a line break, b.
                hasil = hasil.Replace("*br*","\n");

                ResProjectDetailJson resListProjectDetail = JsonConvert.DeserializeObject<ResProjectDetailJson>(hasil);

                if (resListProjectDetail.status == "SUCCESS")
                {
                    lpM.CallbackShowListProjectDetail(resListProjectDetail);
                }
                else
                {
                    // A reply matches at most one of these two checks, since error_code holds a
                    // single value. Any other code only hides the panel.
                    if (resListProjectDetail.error_code == "not_authorized")
                    {
                        toastManager.ShowToast("error", "Account used on other devices");
                        logoutManager.CleanDataForLogout();
                    }

                    if (resListProjectDetail.error_code == "project_not_found")
                    {
                        toastManager.ShowToast("error", "Project not found, Please reload list project");
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }


    public void GetDataUpdateProject(ListProjectManager lpM, string idProject, GameObject go)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Downloading project data";
        StartCoroutine(InumGetDataUpdateProject(lpM, idProject, go));
    }

    IEnumerator InumGetDataUpdateProject(ListProjectManager lpM, string idProject, GameObject go)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/project/{1}", urlApi, idProject);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                // Only raw line breaks are removed here, so any *br* markers are still in the text
                // that CallbackShowUpdateProject receives.
                hasil = hasil.Replace("\n", string.Empty);

                ResProjectDetailJson resListProjectDetail = JsonConvert.DeserializeObject<ResProjectDetailJson>(hasil);

                if (resListProjectDetail.status == "SUCCESS")
                {
                    lpM.CallbackShowUpdateProject(resListProjectDetail, go);
                }
                else
                {
                    if (resListProjectDetail.error_code == "not_authorized")
                    {
                        toastManager.ShowToast("error", "Account used on other devices");
                        logoutManager.CleanDataForLogout();
                    }

                    if (resListProjectDetail.error_code == "project_not_found")
                    {
                        toastManager.ShowToast("error", "Project not found, Please reload list project");
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void Get2DGallery(Gallery2DManager g2Dm, string id)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Load 2D gallery data from server";
        StartCoroutine(InumGet2DGallery(g2Dm, id));
    }

    IEnumerator InumGet2DGallery(Gallery2DManager g2Dm, string id)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        // The gallery id sits in the path, and the query asks for a limit of 15 entries.
        string url = string.Format("{0}/api/projectGallery/{1}?limit=15", urlApi, id);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResListGallery2D resListgallery2D = JsonConvert.DeserializeObject<ResListGallery2D>(hasil);

                if (resListgallery2D.status == "SUCCESS")
                {
                    g2Dm.CallGet2DGallery(resListgallery2D);
                }
                else
                {
                    Debug.Log(resListgallery2D.error_code);

                    switch (resListgallery2D.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;

                        // When the server reports no gallery, the failed reply is still passed to
                        // CallGet2DGallery, so the gallery manager is called both for results and
                        // for this case.
                        case "project_gallery_not_found":
                            g2Dm.CallGet2DGallery(resListgallery2D);
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void GetAboutUs(PageAboutUsManager paum)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Load data from server";
        StartCoroutine(InumGetAboutUs(paum));
    }

    IEnumerator InumGetAboutUs(PageAboutUsManager paum)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/config/about", urlApi);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResConfig resAbout = JsonConvert.DeserializeObject<ResConfig>(www.text);

                if (resAbout.status == "SUCCESS")
                {
                    paum.CallbackGetAboutUs(resAbout);
                }
                else
                {
                    switch (resAbout.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void GetContactUs(PageContactUsManager pcum)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Load data from server";
        StartCoroutine(InumGetContactUs(pcum));
    }

    IEnumerator InumGetContactUs(PageContactUsManager pcum)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/config/contact", urlApi);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResConfig resContactUs = JsonConvert.DeserializeObject<ResConfig>(hasil);

                if (resContactUs.status == "SUCCESS")
                {
                    pcum.CallbackGetContactUs(resContactUs);
                }
                else
                {
                    switch (resContactUs.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void GetNews(PageNewsManager pnm)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Load data from server";
        StartCoroutine(InumGetNews(pnm));
    }

    IEnumerator InumGetNews(PageNewsManager pnm)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/news?limit=100", urlApi);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                ResNews resNews = JsonConvert.DeserializeObject<ResNews>(www.text);

                if (resNews.status == "SUCCESS")
                {
                    pnm.CallbackGetNews(resNews);
                }
                else
                {
                    switch (resNews.error_code)
                    {
                        case "not_authorized":
                            toastManager.ShowToast("error", "Account used on other devices");
                            logoutManager.CleanDataForLogout();
                            break;

                        // An empty news list hides the panel and shows a toast; PageNewsManager
                        // gets no callback in that case.
                        case "news_not_found":
                            HideLoadingPanel();
                            toastManager.ShowToast("error", "News is empty");
                            break;
                    }

                    HideLoadingPanel();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }
        }
    }

    public void PostDataUPdatePassword(string oldPassword, string newPassword, PageSettingManager psM)
    {
        loadingPanel.SetActive(true);
        textInfoLoading.text = "Proses update password";
        StartCoroutine(InumPostDataUpdatePassword(oldPassword, newPassword, psM));
    }

    IEnumerator InumPostDataUpdatePassword(string oldPassword, string newPassword, PageSettingManager psM)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        string url = string.Format("{0}/api/passwordUpdate", urlApi);

        WWWForm form = new WWWForm();

        // The current password goes in password_old and the new one in password.
        form.AddField("password_old", oldPassword);
        form.AddField("password", newPassword);

        byte[] rawData = form.data;

        WWW www = new WWW(url, rawData, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                Debug.Log(hasil);

                ResUpdatePassword resUpPas = JsonConvert.DeserializeObject<ResUpdatePassword>(hasil);

                // Only SUCCESS reaches PageSettingManager. A wrong old password or another error
                // code shows the server's message.
                if (resUpPas.status == "SUCCESS")
                {
                    psM.CallbackUpdatePassword(resUpPas);
                }
                else if (resUpPas.error_code == "not_authorized")
                {
                    toastManager.ShowToast("error", "Account used on other devices");
                    logoutManager.CleanDataForLogout();
                }
                else
                {
                    toastManager.ShowToast("error", resUpPas.message);
                }

                HideLoadingPanel();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                HideLoadingPanel();
            }

            loadingPanel.SetActive(false);
        }
    }

    public void GetDataListSlider(PageHomeManager phm)
    {
        StartCoroutine(InumGetDataListSlider(phm));
    }

    IEnumerator InumGetDataListSlider(PageHomeManager phm)
    {
        string token = string.Empty;

        if (dbManager.currentUser != null)
        {
            token = dbManager.currentUser.token;
        }

        Hashtable headers = new Hashtable();
        headers.Add("token", token);
        headers.Add("User-Agent", "Studio-Viewer3D");

        // Asks for five projects with no offset.
        string url = string.Format("{0}/api/project?limit=5", urlApi);

        WWW www = new WWW(url, null, headers);

        yield return www;

        if (www.isDone)
        {
            try
            {
                string hasil = www.text;
                hasil = hasil.Replace("\n", string.Empty);

                Debug.Log(hasil);

                ResListProjectJson resListProject = JsonConvert.DeserializeObject<ResListProjectJson>(hasil);

                // Any non-SUCCESS reply is ignored silently, not_authorized included, so the
                // session is not cleared from here.
                if (resListProject.status == "SUCCESS")
                {
                    phm.CallbackShowListSlider(resListProject);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);

                toastManager.ShowToast("error", "Network connection error");

                // The panel is shared, so this hides it even when another request raised it; the
                // slider request itself never shows it.
                HideLoadingPanel();
            }
        }
    }

    /// <summary>
    /// Clears the percentage label and hides the shared panel; the coroutines call it on their
    /// error and exception paths.
    /// </summary>
    public void HideLoadingPanel()
    {
        textInfoPersentase.text = string.Empty;
        loadingPanel.SetActive(false);
    }
}
