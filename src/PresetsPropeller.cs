using UnityEngine;

// Inspector preset on a propeller's handle: Init reads the blades and motion from the controller
// once, then edits are pushed back every editor frame (the controller clamps them).
[ExecuteInEditMode]
public class PresetsPropeller : MonoBehaviour
{
    public int bladesCount;
    public float bladeWidth;
    public float hubSize;
    public float maxAngle;
    public bool yoyoLoop;
    public float rotationSpeed;
    public float startDelay;

    ControllerPropeller controller;

    public void Init()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerPropeller>();
            bladesCount = controller.bladesCount;
            bladeWidth = controller.bladeWidth;
            hubSize = controller.hubSize;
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

        Init();
        controller.bladesCount = bladesCount;
        controller.bladeWidth = bladeWidth;
        controller.hubSize = hubSize;
        controller.maxAngle = maxAngle;
        controller.yoyoLoop = yoyoLoop;
        controller.rotationSpeed = rotationSpeed;
        controller.startDelay = startDelay;
    }
}
