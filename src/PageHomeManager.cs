using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Home page slider of the latest projects. Each slide is a clone of the inactive template under
/// container, with a "Name" Text and a "Cover" Image; one slide is shown at a time.
/// </summary>
public class PageHomeManager : MonoBehaviour
{
    public ApiConnection apiConnection;

    public Transform container;
    public GameObject template;

    public float slideDuration = 3f;

    public List<GameObject> listSlider = new List<GameObject>();

    // Only the slide show is stopped on restart; cover loads keep running.
    private Coroutine slideShow;

    private void Start()
    {
        apiConnection.GetDataListSlider(this);
    }

    /// <summary>
    /// The slider request runs without the loading panel, so this callback leaves the panel alone
    /// (hiding it could close the panel of another request in progress).
    /// </summary>
    public void CallbackShowListSlider(ResListProjectJson resListProjectJson)
    {
        foreach (Project project in resListProjectJson.data)
        {
            GameObject slide = Instantiate(template, container);
            slide.name = "ObjectSlider~" + project.id;
            slide.transform.Find("Name").GetComponent<Text>().text = project.name;
            listSlider.Add(slide);

            StartCoroutine(ImageLoader.SetImage(slide.transform.Find("Cover").GetComponent<Image>(), project.image_url));
        }

        CallSlider();
    }

    /// <summary>
    /// Restarts the slide show at the first slide.
    /// </summary>
    public void CallSlider()
    {
        if (slideShow != null)
        {
            StopCoroutine(slideShow);
            slideShow = null;
        }

        if (listSlider.Count > 0)
        {
            slideShow = StartCoroutine(IEnumeratorSlideShow());
        }
    }

    private IEnumerator IEnumeratorSlideShow()
    {
        int index = 0;
        while (true)
        {
            for (int i = 0; i < listSlider.Count; i++)
            {
                listSlider[i].SetActive(i == index);
            }

            yield return new WaitForSeconds(slideDuration);
            index = (index + 1) % listSlider.Count;
        }
    }
}
