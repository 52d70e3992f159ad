using UnityEngine;

// Inspector preset on a rolling ball spawner's handle: reads the timing from the controller once,
// then pushes edits back every editor frame.
[ExecuteInEditMode]
public class PresetsRollingBallSpawner : MonoBehaviour
{
    public float delay;
    public float interval = 1.0f;
    public float intervalVariation;

    ControllerRollingBallSpawner controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerRollingBallSpawner>();
            delay = controller.delay;
            interval = controller.interval;
            intervalVariation = controller.intervalVariation;
        }

        controller.delay = delay;
        controller.interval = interval;
        controller.intervalVariation = intervalVariation;
    }
}
