using UnityEngine;

/// <summary>
/// Make an orthographic camera auto adapt its size so that its width is at least sizeMin and the height is dynamically adapted.
/// </summary>
[ExecuteInEditMode]
public class CameraSizeMin : MonoBehaviour
{

    /// <summary>
    /// The default size for orthographic camera on the width side.
    /// </summary>
    public Vector2 sizeMin;

    Resolution currentResolution;

    void Start()
    {
        Apply();
    }

    private void Apply()
    {
        var camera = GetComponent<Camera>();

        if (camera)
        {
            var ratio = (float)Screen.height / (float)Screen.width;

            var orthoSize = sizeMin.x * ratio;

            if (orthoSize < sizeMin.y)
            {
                orthoSize = sizeMin.y;
            }

            camera.orthographicSize = orthoSize;
        }
        currentResolution = Screen.currentResolution;
    }
}
