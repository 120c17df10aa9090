/*
 * Loads a scene asynchronously behind a loading panel, either at start when sceneName is set in
 * the inspector or on request. It also offers a synchronous load that first records in PlayerPrefs
 * that it came from the 360 scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Behaviors;

public class LoadSceneManager : MonoBehaviour {

    public string sceneName;

    public GameObject loadingPanel;
	
	/// <summary>
	/// Any non-empty sceneName triggers a load of that scene.
	/// </summary>
	void Start () {
        if (!string.IsNullOrEmpty(sceneName))
        {
            LoadScene(sceneName);    
        }
	}

    public void LoadScene(string sceneName)
    {
        // If no loading panel is assigned, nothing is loaded at all.
        if(loadingPanel != null)
        {
            loadingPanel.SetActive(true);
            StartCoroutine(StartLoadVR(sceneName));
        }
    }

    IEnumerator StartLoadVR(string sceneName)
    {
        AsyncOperation async = Application.LoadLevelAsync(sceneName);
        yield return async;
        Debug.Log("Loading complete");
    }

    public void LoadSceneFrom360(string sceneName)
    {
        PlayerPrefs.SetString("FromScene360", "yes");
        Application.LoadLevel(sceneName);
    }
}
