using UnityEngine;

// Ball fired by a bullet spawner: it travels in a straight line from start to end at a constant
// speed. Positions are kept in its parent's space, so it moves with the spawner. With startClip it
// stays hidden until it crosses the start clip plane (a·x + b·y + c·z + d >= 0), as if it came out
// of a wall.
public class BulletBall : MonoBehaviour
{
	public bool startClip;
	public Vector4 startClipPlaneCoef;

	private Vector3 endLocal;
	private float speed;
	private bool destroyAtEnd;
	private bool isMoving;

	private MeshRenderer renderer;

	void Awake()
	{
		renderer = GetComponent<MeshRenderer>();
		EventManager.WorldResetEvent += OnWorldReset;
	}

	void OnDestroy()
	{
		EventManager.WorldResetEvent -= OnWorldReset;
	}

	private void OnWorldReset()
	{
		Destroy(gameObject);
	}

	public void Shot(Vector3 start, Vector3 end, float speed, bool destroyAtEnd)
	{
		Transform parent = transform.parent;
		transform.position = start;
		endLocal = parent != null ? parent.InverseTransformPoint(end) : end;
		this.speed = speed;
		this.destroyAtEnd = destroyAtEnd;
		isMoving = true;
		UpdateClip();
	}

	void FixedUpdate()
	{
		if (!isMoving)
			return;

		transform.localPosition = Vector3.MoveTowards(transform.localPosition, endLocal, speed * Time.fixedDeltaTime);
		UpdateClip();

		if (transform.localPosition == endLocal)
		{
			isMoving = false;
			if (destroyAtEnd)
				Destroy(gameObject);
		}
	}

	private void UpdateClip()
	{
		if (!startClip || renderer == null)
			return;

		Vector3 p = transform.position;
		renderer.enabled = startClipPlaneCoef.x * p.x + startClipPlaneCoef.y * p.y + startClipPlaneCoef.z * p.z + startClipPlaneCoef.w >= 0;
	}
}
