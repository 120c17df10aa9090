using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the news. Each entry is a clone of the inactive template under container, with "Title",
/// "Date" and "Article" Texts and a "Picture" Image.
/// </summary>
public class PageNewsManager : MonoBehaviour
{
    public ApiConnection apiConnection;

    public Transform container;
    public GameObject template;

    private List<GameObject> listNews = new List<GameObject>();

    public void GetNews()
    {
        apiConnection.GetNews(this);
    }

    public void CallbackGetNews(ResNews resNews)
    {
        foreach (GameObject go in listNews)
        {
            Destroy(go);
        }
        listNews.Clear();
        Resources.UnloadUnusedAssets();

        foreach (News news in resNews.data)
        {
            GameObject item = Instantiate(template, container);
            item.name = "ObjectNews~" + news.id;
            item.transform.Find("Title").GetComponent<Text>().text = news.title;
            item.transform.Find("Date").GetComponent<Text>().text = news.date_post_string;
            item.transform.Find("Article").GetComponent<Text>().text = news.article;
            item.SetActive(true);
            listNews.Add(item);

            StartCoroutine(ImageLoader.SetImage(item.transform.Find("Picture").GetComponent<Image>(), news.image_url));
        }

        apiConnection.HideLoadingPanel();
    }
}
