using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The picture loading the page managers share: a coroutine that puts the picture at a URL (or a
/// "file://" path) into an Image, started by the manager that shows it.
/// </summary>
public static class ImageLoader
{
    public static IEnumerator SetImage(Image img, string url)
    {
        Hashtable headers = new Hashtable();
        headers.Add("User-Agent", "Studio-Kunkun3D");

        using (var www = new WWW(url, null, headers))
        {
            yield return www;

            try
            {
                img.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), Vector2.zero);
                Resources.UnloadUnusedAssets();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message + " - " + url);
            }
        }
    }
}
