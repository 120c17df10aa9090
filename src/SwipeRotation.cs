using UnityEngine;

/// <summary>
/// Turns this object (the camera container) by horizontal drags on the screen.
/// </summary>
public class SwipeRotation : MonoBehaviour
{
    /// <summary>
    /// Stepped 0..10 by FloatingMenuManager, which shows it ×10 as a percentage.
    /// </summary>
    public float turnSpeed = 5f;

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            transform.Rotate(0f, Input.GetAxis("Mouse X") * turnSpeed, 0f);
        }
    }
}
