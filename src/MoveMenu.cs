using UnityEngine;

/// <summary>
/// Sits on the floating menu object. It turns with the viewer's yaw until cannotMove locks it in
/// place so it can be gazed at, and shows or hides menuFloating when FloatingMenuManager asks.
/// </summary>
public class MoveMenu : MonoBehaviour
{
    public bool cannotMove;
    public FloatingMenuManager floatingMenuManager;
    public Transform head;

    /// <summary>
    /// Must be a child of this object, not this object itself: a deactivated object stops its
    /// Update, and the show request would never be read.
    /// </summary>
    public GameObject menuFloating;

    private void Update()
    {
        if (!cannotMove)
        {
            transform.eulerAngles = new Vector3(0f, head.eulerAngles.y, 0f);
        }

        if (floatingMenuManager.isShowMenuFloating)
        {
            menuFloating.SetActive(true);
            floatingMenuManager.isShowMenuFloating = false;
        }

        if (floatingMenuManager.isCloseMenuFloating)
        {
            menuFloating.SetActive(false);
            floatingMenuManager.isCloseMenuFloating = false;
        }
    }
}
