/*
 * Holds a reference to a menu object in MenuCG; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadCanvasFloatingUi : MonoBehaviour
{
    public GameObject MenuCG;

    void Start()
    {

    }

    void Update()
    {

    }
}
