/*
 * Keeps the orthographic camera's size in step with screen height, recomputing it on wake and
 * whenever the dimensions change.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraScaler : MonoBehaviour
{
    public float referenceHeight = 1080f;
    public float referenceOrthoSize = 5f;

    void Awake() => Apply();

    void OnRectTransformDimensionsChange() => Apply();

    void Apply()
    {
        // Size scales inversely with height: with the defaults, a 540-pixel-tall screen gives 5 ×
        // (1080 / 540) = 10.
        GetComponent<Camera>().orthographicSize = referenceOrthoSize * (referenceHeight / Screen.height);
    }
}
