/*
 * Applies the top and bottom offsets only on very tall screens, checked once at Start, in the
 * editor as well. A 1080 by 2400 screen has a height-to-width ratio of about 2.22, above
 * minWideRatio, so the offsets apply. A 1080 by 1920 screen has a ratio of 1.78 and gets zero
 * margins.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WideMargins : MonoBehaviour
{
    [SerializeField] float topOffset;
    [SerializeField] float bottomOffset;

    float lastWidth;
    float lastHeight;
    RectTransform rect;

    static readonly float minWideRatio = 2.1111112f;

    void Start()
    {
        lastHeight = Screen.height;
        lastWidth = Screen.width;
        rect = GetComponent<RectTransform>();

        UpdateTopMargins();
    }

    void Update()
    {
    }

    private bool IsWide()
    {
        float aspectRatio = (lastHeight / lastWidth);
        return aspectRatio >= minWideRatio;
    }

    private void UpdateTopMargins()
    {
        bool iswide = IsWide();

        rect.offsetMin = new Vector2(rect.offsetMin.x, iswide ? bottomOffset : 0.0f);
        rect.offsetMax = new Vector2(rect.offsetMax.x, iswide ? topOffset : 0.0f);
    }
}
