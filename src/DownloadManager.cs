/*
 * Downloads one fixed 360 image over HTTP in a coroutine and saves it to the persistent data path,
 * with a loading panel and status text shown during the download. StartDownloadFileImage360 shows
 * the panel, sets the text and the url field, then starts the coroutine, which reads url from that
 * field. FinishDownload hides the panel on both success and failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownloadManager : MonoBehaviour
{
    public Text textInfo;
    public GameObject loadingPanel;
    private string url = string.Empty;
    private string imageName = string.Empty;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void StartDownloadFileImage360()
    {
        loadingPanel.SetActive(true);
        textInfo.text = "Download";
        url = "http://www.sandbox.example/Kunkun/Sample360Image/TheGreenGarden_LivingRoom.jpg";
        imageName = string.Empty;
        // The coroutine is started by its name as a string, so renaming DownloadFileImage360
        // breaks this call without a compile error.
        StartCoroutine("DownloadFileImage360");
    }

    IEnumerator DownloadFileImage360()
    {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Minedex-Kunkun3D");

        // The using block disposes the request once the coroutine leaves it, including after a
        // caught exception.
        using (WWW www = new WWW(url, null, headers))
        {
            yield return www;
            while (!www.isDone)
            {
                yield return null;
            }

            try
            {
                // Every download writes to this same file name, replacing the previous picture.
                string path = Application.persistentDataPath + "/picture.jpg";
                Debug.Log(path);
                // A failed request keeps the saved picture and goes to the error below.
                if (!string.IsNullOrEmpty(www.error)) throw new System.Exception(www.error);
                File.WriteAllBytes(path, www.bytes);
                // Appends to the "Download" text set at start, so the panel shows both lines.
                textInfo.text += "\n path : " + path;
                FinishDownload();
            }
            catch (System.Exception e)
            {
                // Replaces the whole status text, so only the error message remains.
                textInfo.text = "error : " + e.Message;
                FinishDownload();
            }
        }
    }

    void FinishDownload()
    {
        // ini isi yang di kasi tahu downloadnya udah kelar
        loadingPanel.SetActive(false);
    }
}
