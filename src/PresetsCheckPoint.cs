/*
 * Links a checkpoint's handle to a spawn point. SetupControllerSpawn creates the spawn controller
 * from a prefab and points it back at this handle. Each editor frame, Refresh gives the
 * ControllerCheckPoint that spawn's GameObject if it has no spawn point yet.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsCheckPoint : MonoBehaviour
{
    [HideInInspector]
    public ControllerCheckPointSpawn controllerSpawn;

    ControllerCheckPoint controller;

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        Refresh();
    }

    void Refresh()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerCheckPoint>();
        }
        // This branch needs controllerSpawn to be set, which is normally done by
        // SetupControllerSpawn.
        if (controller.spawnPoint == null)
        {
            controller.spawnPoint = controllerSpawn.gameObject;
        }
    }

    public void SetupControllerSpawn(Object prefab)
    {
        // The prefab must carry a ControllerCheckPointSpawn. Its platformRC is set before
        // SetupRemoteControl runs.
        controllerSpawn = ((GameObject)Instantiate(prefab)).GetComponent<ControllerCheckPointSpawn>();
        controllerSpawn.platformRC = gameObject.GetComponent<RemoteControl>();
        controllerSpawn.SetupRemoteControl();
    }
}
