/*
 * Edits a roller's settings from its handle: the controller is looked up through RemoteControl and
 * cached, and while the game is not playing LateUpdate copies every field onto it.
 */
using UnityEngine;

// Inspector preset on a roller's handle: Init reads the shape and motion from the controller once,
// then edits are pushed back every editor frame.
[ExecuteInEditMode]
public class PresetsRoller : MonoBehaviour
{
    public bool includeNuts;
    public bool isElliptical;
    public float maxAngle;
    public bool yoyoLoop;
    public float rotationSpeed;
    public float startDelay;

    ControllerRoller controller;

    public void Init()
    {
        // The controller is read only on the first call, so later edits on the handle are never
        // overwritten by the controller's values.
        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerRoller>();
            includeNuts = controller.includeNuts;
            isElliptical = controller.isElliptical;
            maxAngle = controller.maxAngle;
            yoyoLoop = controller.yoyoLoop;
            rotationSpeed = controller.rotationSpeed;
            startDelay = controller.startDelay;
        }
    }

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        // Init has to run before the copy, so the first frame loads the controller's settings
        // instead of pushing this handle's defaults onto it.
        Init();
        controller.includeNuts = includeNuts;
        controller.isElliptical = isElliptical;
        controller.maxAngle = maxAngle;
        controller.yoyoLoop = yoyoLoop;
        controller.rotationSpeed = rotationSpeed;
        controller.startDelay = startDelay;
    }
}
