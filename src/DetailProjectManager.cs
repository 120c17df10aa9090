using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the project detail page from the local database. The cover is read from the file saved
/// when the project list was downloaded.
/// </summary>
public class DetailProjectManager : MonoBehaviour
{
    public DatabaseSqlLiteManager dbManager;

    public Text textName;
    public Text textClient;
    public Text textDate;
    public Text textDescription;
    public Image imageCover;

    public void ShowDetailProject(string idProject)
    {
        ProjectDB project = dbManager.GetProjectWithSpesificId(idProject);
        // An unknown or empty id (e.g. a stale IdProject after sign-out) leaves the page as it is.
        if (project == null)
        {
            return;
        }

        textName.text = project.name;
        textClient.text = project.client_name;
        textDate.text = project.project_date_string;
        textDescription.text = project.description;
        StartCoroutine(IEnumeratorSetCoverImage(project));
    }

    private IEnumerator IEnumeratorSetCoverImage(ProjectDB project)
    {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Studio-Kunkun3D");
        string tempImageSource = "file://" + project.image_url;

        using (var www = new WWW(tempImageSource, null, headers))
        {
            yield return www;

            try
            {
                imageCover.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), Vector2.zero);
                Resources.UnloadUnusedAssets();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message + " - " + tempImageSource);
            }
        }
    }
}
