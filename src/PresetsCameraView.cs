/*
 * Mirrors a camera view's follow mode on its RemoteControl handle. The first editor frame reads
 * viewType from the linked ControllerCameraView, and every later frame writes it back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsCameraView : MonoBehaviour
{
    ControllerCameraView controller;
    public CameraHorizontalFollowMode viewType;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        if (controller == null)
        {
            // The controller is found once, through the handle's controller reference, and its
            // viewType seeds this field.
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerCameraView>();
            viewType = controller.viewType;
        }
        SetValues();
    }

    public void SetValues()
    {
        if (controller != null)
        {
            controller.viewType = viewType;
        }
    }
}
