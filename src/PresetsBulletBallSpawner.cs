/*
 * Holds the inspector-facing bullet spawner settings on a RemoteControl handle. On the first
 * editor frame, it finds the ControllerBulletBallSpawner through the handle's controller and
 * copies that controller's values. After that, each LateUpdate clamps the values and pushes them
 * back, so edits made here drive the controller.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsBulletBallSpawner : MonoBehaviour
{
    public float bulletSpeed = 1.0f;
    public float interval = 1.0f;
    public float delay;
    public float intervalVariation;

    ControllerBulletBallSpawner controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerBulletBallSpawner>();
            bulletSpeed = controller.bulletSpeed;
            delay = controller.delay;
            interval = controller.interval;
            intervalVariation = controller.intervalVariation;
        }

        SetValues();
    }

    /// <summary>
    /// interval is kept at 0.1 or more and bulletSpeed at 0.1 or more. intervalVariation is capped
    /// at 40% of interval, so an interval of 1 allows at most 0.4.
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
