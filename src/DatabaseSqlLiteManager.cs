/*
 * Unity component that opens a DataService on one database file and forwards user and project
 * calls to it, returning its results unchanged. LoadDB opens the connection, loads the first
 * stored User into currentUser, then picks the menu to show from that user and two PlayerPrefs
 * keys; LoadDBAt360Scene only opens the connection. Every other method uses ds, so one of the two
 * loaders must run first or the call fails with a NullReferenceException.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DatabaseSqlLiteManager : MonoBehaviour
{
    [HideInInspector]
    public User currentUser;

    [HideInInspector]
    public DataService ds;

    public ToastManager toastManager;
    public HelperManager helperManager;

    public void LoadDB()
    {
        ds = new DataService("kunkun.db");
        // Must run before CheckCurrentUser, which decides the menu from currentUser alone.
        SetCurrentUser();
        CheckCurrentUser();
    }

    public void LoadDBAt360Scene()
    {
        ds = new DataService("kunkun.db");
    }

    public void DeleteUser()
    {
        ds.DeleteUser();
    }

    public void CreateUser(string user, string name, string token)
    {
        ds.CreateUser(user, name, token);
    }

    public void SetCurrentUser()
    {
        // An empty User table yields null here, which CheckCurrentUser treats as a user who has
        // not logged in yet.
        currentUser = ds.GetUser().FirstOrDefault();
    }

    public void CheckCurrentUser()
    {
        if(currentUser != null)
        {
            string idTmp = PlayerPrefs.GetString("IdProject");
            string fromScene360 = PlayerPrefs.GetString("FromScene360");

            // Only the exact value "yes" counts as coming back from the 360 scene; a missing key
            // reads as an empty string and falls through. Resetting the flag to "no" first means a
            // later check takes the normal path.
            if(fromScene360 == "yes")
            {
                PlayerPrefs.SetString("FromScene360", "no");
                helperManager.ChangeMenuFromScript("PageDetailProyek", idTmp);
            }

            else
            {
                toastManager.ShowToast("succes", "Login success");
                helperManager.ChangeMenu("PageHome");
            }
        }

        else // artinya user nunggu login
        {
            // With no user, only a return from the 360 scene changes the menu; otherwise the
            // current page stays.
            string idTmp = PlayerPrefs.GetString("IdProject");
            string fromScene360 = PlayerPrefs.GetString("FromScene360");

            if(fromScene360 == "yes")
            {
                PlayerPrefs.SetString("FromScene360", "no");
                helperManager.ChangeMenuFromScript("PageDetailProyek", idTmp);
            }
        }
    }

    public IEnumerable<ProjectDB> GetProject()
    {
        return ds.GetProject();
    }

    public IEnumerable<ProjectDB> GetProjectFreeOrNot(string isFree)
    {
        return ds.GetProjectFreeOrNot(isFree);
    }

    public void DeleteProjectCurrentLogin(IEnumerable<ProjectDB> IEnumProject)
    {
        ds.DeleteProjectCurrentLogin(IEnumProject);
    }

    public ProjectDB GetProjectWithSpesificId(string id)
    {
        return ds.GetProjectWithSpesificId(id);
    }

    public void EditProjectImageCover(ProjectDB project)
    {
        ds.EditProjectImageCover(project);
    }

    public void CreateProject(IEnumerable<ProjectDB> projectList)
    {
        ds.CreateProject(projectList);
    }

    public void DeleteProject()
    {
       ds.DeleteProject();
    }

    public void DeleteSpesificProject(ProjectDB projectDB)
    {
       ds.DeleteSpesificProject(projectDB);
    }
}
