/*
 * Keeps a conveyor's speed and end-bump flag on its RemoteControl handle. In the editor, Init
 * copies them from the linked ControllerConveyor once, and each LateUpdate clamps speed and writes
 * both values back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsConveyor : MonoBehaviour
{
    public float speed;
    public bool haveEndBump;

    ControllerConveyor controller;

    /// <summary>
    /// The controller is looked up once. Later calls leave the fields as they are, so edits made
    /// here are not overwritten.
    /// </summary>
    public void Init()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerConveyor>();
            speed = controller.speed;
            haveEndBump = controller.haveEndBump;
        }
    }

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        Init();

        // Speed is kept within ±25, so entering 40 becomes 25.
        speed = Mathf.Clamp(speed, -25.0f, 25.0f);

        if (controller != null)
        {
            controller.speed = speed;
            controller.haveEndBump = haveEndBump;
        }
    }
}
