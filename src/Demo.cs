using UnityEngine;
using UnityEngine.UI;
using Mopsicus.Plugins.MobileInput;

/// <summary>
/// Demo script
/// </summary>
public class Demo : MonoBehaviour {

    /// <summary>
    /// Demo input
    /// </summary>
    public InputField InputText;

    /// <summary>
    /// Return action
    /// </summary>
    public void OnReturn () {
        Debug.Log("OnReturn action");

    }

    /// <summary>
    /// Edit action
    /// </summary>
    /// <param name="text">Text in input</param>
    public void OnEdit (string text) {
        Debug.LogFormat("OnEdit action. Text: {0}", text);
    }
	
	/// <summary>
    /// End edit action
    /// </summary>
    /// <param name="text">Text in input</param>
	public void OnEndEdit (string text) {
        Debug.LogFormat("OnEdit action. Text: {0}", text);
    }
	
	/// <summary>
	/// Set text by script
	/// </summary>
	public void SetText () {
		// The text is set through the MobileInput component on the same object, so that component
		// must be present there.
		InputText.GetComponent<MobileInput>().Text = "Text by script";
	}

}
