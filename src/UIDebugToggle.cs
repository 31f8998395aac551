/*
 * The button that opens the debug panel. While forceUnlockHideToggle is set, the button's own image
 * is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDebugToggle : MonoBehaviour
{
    public bool forceUnlockHideToggle;

    void Update()
    {
        GetComponent<Image>().enabled = !forceUnlockHideToggle;
    }
}
