/*
 * Forces the attached camera to orthographic and sizes it so the view is 14.5 world units wide.
 * The size is set once in Awake, and again every LateUpdate when autoSetUniform is on; it also
 * runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
class Ortho2dCamera : MonoBehaviour
{
    [SerializeField]
    private bool uniform = true;
    [SerializeField]
    private bool autoSetUniform;

    private Camera camera;

    void Awake()
    {
        camera = GetComponent<Camera>();
        camera.orthographic = true;

        if (uniform)
            SetUniform();
    }

    void LateUpdate()
    {
        if (autoSetUniform && uniform)
            SetUniform();
    }

    private void SetUniform()
    {
        // Half height is width times the screen's height-to-width ratio, halved: at 1920x1080 this
        // is 14.5/1920*1080/2 ≈ 4.08.
        var targetSize = 14.5f / camera.pixelWidth * camera.pixelHeight / 2f;
        if (targetSize != camera.orthographicSize)
        {
            camera.orthographicSize = targetSize;
        }
    }
}
