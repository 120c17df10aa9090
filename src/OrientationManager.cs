/*
 * Locks the screen to the orientation named in orientation: "potrait" gives portrait and
 * "landscape" gives left landscape, while any other value leaves the current one. All four
 * autorotate flags are turned off in every case.
 */
using UnityEngine;

using UnityEngine.UI;

public class OrientationManager : MonoBehaviour {

    public string orientation;
    public Text textInfo;

    void Start()
    {
        if(orientation == "potrait")
        {
            Screen.orientation = ScreenOrientation.Portrait;
        } else if (orientation == "landscape")
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }

        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }

    void Update()
    {

    }
}
