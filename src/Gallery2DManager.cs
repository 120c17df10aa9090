using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the 2D gallery of the project in PlayerPrefs "IdProject". Each item is a clone of the
/// inactive template under container, with a "Caption" Text and a "Thumb" Image.
/// </summary>
public class Gallery2DManager : MonoBehaviour
{
    public ToastManager toastManager;
    public ApiConnection apiConnection;
    public HelperManager helperManager;

    public Transform container;
    public GameObject template;

    /// <summary>
    /// The Image inside helperManager.popUpImage2D that shows the full picture.
    /// </summary>
    public Image popUpImage;

    // Full-size image_url per listed item, looked up by ShowImage.
    private Dictionary<GameObject, string> listItem = new Dictionary<GameObject, string>();

    public void Get2DGallery()
    {
        // The earlier list goes when a new one is asked for, so a failed request leaves none.
        ClearGallery();
        apiConnection.Get2DGallery(this, PlayerPrefs.GetString("IdProject"));
    }

    /// <summary>
    /// Also receives project_gallery_not_found, whose status is not SUCCESS and whose data may be
    /// null.
    /// </summary>
    public void CallGet2DGallery(ResListGallery2D resListGallery2D)
    {
        if (resListGallery2D.status == "SUCCESS")
        {
            foreach (Gallery2D gallery in resListGallery2D.data)
            {
                GameObject item = Instantiate(template, container);
                item.name = "ObjectGallery~" + gallery.id;
                item.transform.Find("Caption").GetComponent<Text>().text = gallery.caption;
                item.SetActive(true);
                listItem.Add(item, gallery.image_url);

                StartCoroutine(ImageLoader.SetImage(item.transform.Find("Thumb").GetComponent<Image>(), gallery.thumbnail_url));
            }
        }
        else
        {
            toastManager.ShowToast("error", "No gallery for this project");
        }

        apiConnection.HideLoadingPanel();
    }

    /// <summary>
    /// Button handler on the item: its OnClick passes the item itself (the template's own
    /// GameObject, remapped to the clone on Instantiate).
    /// </summary>
    public void ShowImage(GameObject item)
    {
        helperManager.ShowPopUpImage();
        StartCoroutine(ImageLoader.SetImage(popUpImage, listItem[item]));
    }

    private void ClearGallery()
    {
        foreach (GameObject item in listItem.Keys)
        {
            Destroy(item);
        }
        listItem.Clear();
        Resources.UnloadUnusedAssets();
    }
}
