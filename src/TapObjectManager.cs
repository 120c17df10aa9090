using UnityEngine;

/// <summary>
/// Passes a touch on this object (it needs a Collider) to the floating menu as a button press.
/// </summary>
public class TapObjectManager : MonoBehaviour
{
    public string btnName;
    public FloatingMenuManager floatingMenuManager;

    private void OnMouseDown()
    {
        floatingMenuManager.ChangeMenu(btnName);
    }
}
