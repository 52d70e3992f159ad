using UnityEngine;

// Inspector preset on a trampoline's handle: Init reads the force from the controller once, then
// edits are pushed back every editor frame.
[ExecuteInEditMode]
public class PresetsTrampoline : MonoBehaviour
{
    public float force;

    ControllerTrampoline controller;

    public void Init()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerTrampoline>();
            force = controller.force;
        }
    }

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        Init();
        controller.force = force;
    }
}
