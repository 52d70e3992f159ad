/*
 * Does the same job as the first bullet spawner presets, but for ControllerBulletBallSpawner2. It
 * pulls the controller's values once through the RemoteControl handle in the editor, then clamps
 * them and pushes them back every LateUpdate.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsBulletBallSpawner2 : MonoBehaviour
{
    public float bulletSpeed = 1.0f;
    public float interval = 1.0f;
    public float delay;
    public float intervalVariation;

    ControllerBulletBallSpawner2 controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerBulletBallSpawner2>();
            bulletSpeed = controller.bulletSpeed;
            delay = controller.delay;
            interval = controller.interval;
            intervalVariation = controller.intervalVariation;
        }

        SetValues();
    }

    /// <summary>
    /// interval and bulletSpeed have a floor of 0.1, and intervalVariation is capped at 0.4 ×
    /// interval. With an interval of 0.5, for example, the variation can be at most 0.2.
    /// </summary>
    public void SetValues()
    {
        if (interval < 0.1f)
        {
            interval = 0.1f;
        }

        if (intervalVariation > interval * 0.4f)
        {
            intervalVariation = interval * 0.4f;
        }

        if (bulletSpeed < 0.1f)
        {
            bulletSpeed = 0.1f;
        }

        if (controller != null)
        {
            controller.bulletSpeed = bulletSpeed;
            controller.delay = delay;
            controller.interval = interval;
            controller.intervalVariation = intervalVariation;
        }
    }
}
