using UnityEngine;

// Inspector preset on a temporary platform's handle: reads the fade time from the controller once,
// then pushes edits back every editor frame.
[ExecuteInEditMode]
public class PresetsPlatformTemporary : MonoBehaviour
{
    public float fadeTime;

    ControllerPlatformTemporary controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerPlatformTemporary>();
            fadeTime = controller.fadeTime;
        }

        controller.fadeTime = fadeTime;
    }
}
