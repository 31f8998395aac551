/*
 * While the left mouse button is held, shows a UI rect pinned to the pointer and hides it
 * otherwise.
 */
using UnityEngine;

public class DebugFingerTracking : MonoBehaviour {

    [SerializeField]
    private RectTransform rect;

    private void Start() {
    }

    private void Update() {
        if (Input.GetMouseButton(0)) {
            rect.gameObject.SetActive(true);
            // Dividing by screen size gives a 0..1 anchor, so a pointer at x=540 on a 1080-wide
            // screen gives anchor x 0.5.
            var x = Input.mousePosition.x / Screen.width;
            var y = Input.mousePosition.y / Screen.height;

            rect.anchorMin = new Vector2(x, y);
            rect.anchorMax = rect.anchorMin;
        } else {
            rect.gameObject.SetActive(false);
        }
    }
}
