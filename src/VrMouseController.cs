using UnityEngine;

/// <summary>
/// Untuk logika pengunci panel control menu gerak ketika pandangan sudah berubah degreenya.
/// </summary>
public class VrMouseController : MonoBehaviour
{
    private Vector3 mouseOrigin;    // Position of cursor when mouse dragging starts
    private bool isRotating;        // Is the camera being rotated?
    public Transform sphereTransform; // Sphere transform (Rotating the sphere simulates camera movement surrounding inside the sphere)
    public float turnSpeed = 4f;    // Speed of camera turning when mouse moves in along an axis
    public bool isSimulationVr = false;

    public FloatingMenuManager floatingMenuManager;
    public GameObject menuGerak;

    private void Update()
    {
        // DeltaAngle gives the signed shortest difference, so 350 and 5 degrees count as 15 apart,
        // not 345.
        float beda = Mathf.DeltaAngle(menuGerak.transform.eulerAngles.y, transform.eulerAngles.y);

        if (Mathf.Abs(beda) < 15)
        {
            // While any of the four sub-menus is open, the lock is left untouched and keeps its
            // last value.
            if (floatingMenuManager.containerStyleMenu.active == false && floatingMenuManager.containerSettingsMenu.active == false && floatingMenuManager.containerLayoutMenu.active == false
                  && floatingMenuManager.containerQuitMenu.active == false)
            {
                // eulerAngles.x runs from 0 to 360 with positive values pitching down; the lock
                // holds only between 9 and 20 degrees of downward tilt.
                if (transform.eulerAngles.x >= 9 && transform.eulerAngles.x <= 20)
                {
                    floatingMenuManager.moveMenu.cannotMove = true;
                }
                else
                {
                    floatingMenuManager.moveMenu.cannotMove = false;
                }
            }
        }
        else
        {
            if (floatingMenuManager.containerStyleMenu.active == false && floatingMenuManager.containerSettingsMenu.active == false && floatingMenuManager.containerLayoutMenu.active == false
                  && floatingMenuManager.containerQuitMenu.active == false)
            {
                floatingMenuManager.moveMenu.cannotMove = false;
            }
        }

        if (isSimulationVr)
        {
            // Runs only in simulation mode, turning by the gyro rates (radians per second) over
            // this frame's time, with x and y negated.
            transform.Rotate(-Input.gyro.rotationRate.x * Mathf.Rad2Deg * Time.deltaTime, -Input.gyro.rotationRate.y * Mathf.Rad2Deg * Time.deltaTime, Input.gyro.rotationRate.z * Mathf.Rad2Deg * Time.deltaTime);
        }

    }
}
