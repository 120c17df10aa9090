// Stand-in for Google VR's GvrCardboardHelpers: Recenter turns the head (main camera) back to yaw 0 inside its container.
using UnityEngine;

public static class GvrCardboardHelpers
{
    public static void Recenter()
    {
        Transform head = Camera.main.transform;
        head.localEulerAngles = new Vector3(head.localEulerAngles.x, 0f, head.localEulerAngles.z);
    }
}
