using UnityEngine;

// Inspector preset on a ramp's handle: reads the ramp type from the controller once, then pushes
// edits back every editor frame.
[ExecuteInEditMode]
public class PresetsRamp : MonoBehaviour
{
    public JumpRampType rampType;

    ControllerRamp controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerRamp>();
            rampType = controller.rampType;
        }

        controller.rampType = rampType;
    }
}
