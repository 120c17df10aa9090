// Stand-in for Google VR's GvrCardboardHelpers: Recenter turns the head (main camera) back to yaw 0.
using UnityEngine;

public static class GvrCardboardHelpers
{
    public static void Recenter()
    {
        Transform head = Camera.main.transform;
        head.eulerAngles = new Vector3(head.eulerAngles.x, 0f, head.eulerAngles.z);
    }
}
