using UnityEngine;

/// <summary>
/// Trigger volume baked by ControllerCameraView: the ball entering or leaving it switches the camera's
/// horizontal follow mode.
/// </summary>
public class CameraViewTrigger : MonoBehaviour
{
	public delegate void CameraViewTriggerEventHandler(CameraHorizontalFollowMode viewType, GameObject trigger);
	public static event CameraViewTriggerEventHandler CameraViewTriggerEnterEvent, CameraViewTriggerExitEvent;

	public CameraHorizontalFollowMode cameraViewType;

	static bool IsBall(Collider other)
	{
		BallBehaviour ball = BallBehaviour.GetInstance();
		return ball != null && other.gameObject == ball.gameObject;
	}

	void OnTriggerEnter(Collider other)
	{
		if (IsBall(other) && CameraViewTriggerEnterEvent != null)
			CameraViewTriggerEnterEvent(cameraViewType, gameObject);
	}

	void OnTriggerExit(Collider other)
	{
		if (IsBall(other) && CameraViewTriggerExitEvent != null)
			CameraViewTriggerExitEvent(cameraViewType, gameObject);
	}
}
