/*
 * GetContactUs hands this manager to ApiConnection; CallbackGetContactUs writes the returned
 * config values into textContactUs and hides the loading panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the contact entries from the server, one config_value per line.
/// </summary>
public class PageContactUsManager : MonoBehaviour
{
    public ApiConnection apiConnection;
    public Text textContactUs;

    public void GetContactUs()
    {
        apiConnection.GetContactUs(this);
    }

    public void CallbackGetContactUs(ResConfig resConfig)
    {
        string text = string.Empty;
        if (resConfig.data != null)
        {
            foreach (Config config in resConfig.data)
            {
                text += config.config_value + "\n";
            }
        }
        // Two values a and b give "a\nb"; null data leaves the text empty, and the loading panel
        // is hidden either way.
        textContactUs.text = text.TrimEnd('\n');
        apiConnection.HideLoadingPanel();
    }
}
