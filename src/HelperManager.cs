/*
 * Switches between the app's pages by hiding every entry of listPage and showing the one whose
 * name matches, then asks that page's manager to load its content. On start it shows the sign-in
 * page and then loads the local database through dbManager. It also toggles the 2D image popup and
 * builds the table of request headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelperManager : MonoBehaviour
{
    public List<GameObject> listPage;
    public GameObject popUpImage2D;

    public DatabaseSqlLiteManager dbManager;

    public ListProjectManager lpManager;
	public DetailProjectManager dpManager;
    public Gallery2DManager glManager;
    public PageHomeManager pageHomeManager;
    public PageAboutUsManager pageAboutUsManager;
    public PageContactUsManager pageContactUsManager;
    public PageNewsManager pageNewsManager;
    public ToastManager toastManager;

    void Start()
    {
        Init();

        dbManager.LoadDB();
    }

    public void Init()
    {
        GameObject goSelected = null;

        // The match here is case-sensitive on "PageSignIn"; if no page has that name, goSelected
        // stays null and the SetActive call below throws a NullReferenceException.
        foreach (GameObject go in listPage)
        {
            go.SetActive(false);
            if (go.name == "PageSignIn")
            {
                goSelected = go;
            }
        }
        goSelected.SetActive(true);
        goSelected = null;
    }

    public void ChangeMenu(string pageName)
    {
        // Settings is refused while no user is logged in (currentUser is null, the guest state);
        // the return comes before any page is hidden, so the current page stays visible.
        if (pageName.ToLower() == "pagesettings" && dbManager.currentUser == null)
        {
            toastManager.ShowToast("error", "Not available in guest mode");
            return;
        }

        GameObject goSelected = null;

        // The page whose name equals pageName ignoring case is shown and its loader runs. If none
        // matches, every page ends up hidden, and if two pages share a name, both are shown.
        foreach (GameObject go in listPage)
        {
            go.SetActive(false);

            if (go.name.ToLower() == pageName.ToLower())
            {
                goSelected = go;
                goSelected.SetActive(true);

                if (go.name.ToLower() == "pagelistproyek")
                {
                    lpManager.ShowListProject();
                }

                if (go.name.ToLower() == "pagegallery2d")
                {
                    glManager.Get2DGallery();
                }

                // Home restarts its slider only when listSlider already has items; a count of 0
                // skips CallSlider.
                if (go.name.ToLower() == "pagehome" && pageHomeManager.listSlider.Count > 0)
                {
                    pageHomeManager.CallSlider();
                }

                if (go.name.ToLower() == "pageaboutus")
                {
                    pageAboutUsManager.GetAboutUs();
                }

                if (go.name.ToLower() == "pagecontactus")
                {
                    pageContactUsManager.GetContactUs();
                }

                if (go.name.ToLower() == "pagenews")
                {
                    pageNewsManager.GetNews();
                }
            }
        }

        goSelected = null;
    }

	/// <summary>
	/// Works like ChangeMenu for calls from code, with three differences: it skips the guest-mode
	/// check, it does not load the 2D gallery, and it adds the project detail page, which receives
	/// idProject (empty by default).
	/// </summary>
	public void ChangeMenuFromScript(string pageName, string idProject = "")
    {
        GameObject goSelected = null;

        foreach (GameObject go in listPage)
        {
            go.SetActive(false);

            if (go.name.ToLower() == pageName.ToLower())
            {
                goSelected = go;
                goSelected.SetActive(true);

                if (go.name.ToLower() == "pagelistproyek")
                {
                    lpManager.ShowListProject();
                }

				if (go.name.ToLower() == "pagedetailproyek")
				{
					dpManager.ShowDetailProject(idProject);
				}

                if (go.name.ToLower() == "pagehome" && pageHomeManager.listSlider.Count > 0)
                {
                    pageHomeManager.CallSlider();
                }

                if (go.name.ToLower() == "pageaboutus")
                {
                    pageAboutUsManager.GetAboutUs();
                }

                if (go.name.ToLower() == "pagecontactus")
                {
                    pageContactUsManager.GetContactUs();
                }

                if (go.name.ToLower() == "pagenews")
                {
                    pageNewsManager.GetNews();
                }
            }
        }

        goSelected = null;
    }

    public void ShowPopUpImage()
    {
        popUpImage2D.SetActive(true);
    }

    public void ClosePopUpImage()
    {
        popUpImage2D.SetActive(false);
    }

    /// <summary>
    /// Builds a new table on each call, holding only the User-Agent header.
    /// </summary>
    public Hashtable GetHeaders()
    {
        Hashtable headers = new Hashtable();

        headers.Add("User-Agent", "Plexus-Kunkun3D");

        return headers;
    }
}
