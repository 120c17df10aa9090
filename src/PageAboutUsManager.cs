/*
 * Asks ApiConnection for the about entries; the callback joins every config_value into
 * textAboutUs, one per line, and hides the loading panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the about entries from the server, one config_value per line.
/// </summary>
public class PageAboutUsManager : MonoBehaviour
{
    public ApiConnection apiConnection;
    public Text textAboutUs;

    public void GetAboutUs()
    {
        apiConnection.GetAboutUs(this);
    }

    public void CallbackGetAboutUs(ResConfig resConfig)
    {
        string text = string.Empty;
        if (resConfig.data != null)
        {
            foreach (Config config in resConfig.data)
            {
                text += config.config_value + "\n";
            }
        }
        // TrimEnd drops the trailing newline, so entries "a" and "b" give "a\nb". Null data leaves
        // the text empty.
        textAboutUs.text = text.TrimEnd('\n');
        apiConnection.HideLoadingPanel();
    }
}
