/*
 * Holds data for a pin: an id, an x, y, z position, and a room texture and description that are
 * empty by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class PinPoin : MonoBehaviour
{
    public int id;
    public float x;
    public float y;
    public float z;
    public string textureRoom = string.Empty;
    public string description = string.Empty;

    void Start()
    {

    }

    void Update()
    {
        
    }
}
