/*
 * Casts a ray forward from this object each frame while floatingMenuManager.canPlay is set, and
 * drives the floating menu's hover state from what it hits. Hitting a menu-like object selects it
 * and grows the cursor circle. Hitting an object named SphereBates shrinks the circle, restores
 * the look of the last selection and clears isHover.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastManager : MonoBehaviour
{
    public GameObject pinPoin;
    public FloatingMenuManager floatingMenuManager;
    public VRToggle vrToggle;

    /// <summary>
    /// Maximum ray distance in world units; objects farther away are not hit.
    /// </summary>
    public float range = 10;
    
    void Start()
    {

    }

    void Update()
    {
        if(floatingMenuManager.canPlay)
        {
            Vector3 fwd = transform.TransformDirection(Vector3.forward);
            // Draws a debug line of length 1, seen only in the Scene view; it plays no part in the
            // hit test.
            Debug.DrawRay(transform.position, fwd, Color.green);
            RaycastHit hit;

            if (Physics.Raycast(transform.position, fwd, out hit, range))
            {
                // New selections are taken only while isHover is false; once it is set, only a
                // SphereBates hit resets the state.
                if(!floatingMenuManager.isHover)
                {
                    // Names are matched by substring, so "PinPoin (3)" or "IconMenuHome" both
                    // count. goSelected is stored before CircleToBig runs.
                    if (hit.transform.gameObject.name.Contains("PinPoin") || hit.transform.gameObject.name.Contains("IconMenu") || hit.transform.gameObject.name.Contains("MenuStyleRoom") || hit.transform.gameObject.name.Contains("PinLayout"))
                    {
                        floatingMenuManager.goSelected = hit.transform.gameObject;
                        floatingMenuManager.CircleToBig();
                        floatingMenuManager.selectedMenu = hit.transform.gameObject.name;
                    }

                    // A SphereBates hit ends any selection look and hover.
                    if (hit.transform.gameObject.name.Contains("SphereBates"))
                    {
                        floatingMenuManager.CircleToSmall();

                        if (floatingMenuManager.goSelected != null)
                        {
                            // An IconMenu selection gets its Image color back to idleColor, and a
                            // MenuStyleRoom selection hides its child named "Hover"; if that child
                            // is missing, Find returns null and this line throws.
                            if (floatingMenuManager.goSelected.name.Contains("IconMenu"))
                            {          
                                var image = floatingMenuManager.goSelected.GetComponent<Image>();
                                image.color = floatingMenuManager.idleColor;                      
                            }
                            else if (floatingMenuManager.goSelected.name.Contains("MenuStyleRoom"))
                            {
                                floatingMenuManager.goSelected.transform.Find("Hover").gameObject.SetActive(false);
                            }
                        }

                        floatingMenuManager.isHover = false;
                    }
                }
                else
                {
                    // Same reset as above, used while a hover is active. goSelected is not
                    // cleared, so the last selection stays referenced.
                    if (hit.transform.gameObject.name.Contains("SphereBates"))
                    {
                        floatingMenuManager.CircleToSmall();

                        if (floatingMenuManager.goSelected != null)
                        {
                            if (floatingMenuManager.goSelected.name.Contains("IconMenu"))
                            {
                                var image = floatingMenuManager.goSelected.GetComponent<Image>();
                                image.color = floatingMenuManager.idleColor;
                            }
                            else if (floatingMenuManager.goSelected.name.Contains("MenuStyleRoom")){
                                floatingMenuManager.goSelected.transform.Find("Hover").gameObject.SetActive(false);
                            }
                        }

                        floatingMenuManager.isHover = false;
                    }
                }

            }
        }
    }
}
