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
        textName.text = project.name;
        textClient.text = project.client_name;
        textDate.text = project.project_date_string;
        textDescription.text = project.description.Replace("*br*", "\n");
        StartCoroutine(ImageLoader.SetImage(imageCover, "file://" + project.image_url));
    }
}
