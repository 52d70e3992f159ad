/*
 * In the editor outside play mode, it follows its remote control, pins that control's scale to one
 * and reapplies parenting. During play, once OnLevelReady is given this object's root, FixedUpdate
 * waits delay seconds and then fires bullet balls every interval plus a random offset. Each shot
 * instantiates bulletBall as a child and sends it forward over bulletRange, with an optional start
 * clip plane. CopyFromRemoteControl pulls speed and timing from the control's controller into this
 * spawner and into the control's presets.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class ControllerBulletBallSpawner : ControllerGeneric
{  
	private Vector3 fixedScale = new Vector3(1.0f, 1.0f, 1.0f);
	public GameObject bulletBall;

	public float bulletSpeed = 1.0f;

	public float bulletRange = 200;

	public float delay;

	public float interval = 1.0f;

	public float intervalVariation;

    public GameObject startClipPlane;
    public GameObject endClipPlane;

    /// <summary>
    /// Set only when OnLevelReady is given this object's root; until then FixedUpdate returns at
    /// once.
    /// </summary>
    private bool isActive;

	private float startTime;
	private bool running;
    private float lastIntervalTime;

    private float nextDuration;

    public override void OnLevelReady(Transform levelTransform)
    {
        base.OnLevelReady(levelTransform);

        if(levelTransform == transform.root)
        {
            isActive = true;
        }
    }
    /// <summary>
    /// Cleared on the first active FixedUpdate, which stamps startTime so the delay counts from
    /// that fixed step.
    /// </summary>
    private bool init = true;

    void Update()
	{
		if (!Application.isEditor || Application.isPlaying)
		{
			return;
		}
		SetupRemoteControl();
		if (IsRemoteControlActive())
		{
			transform.position = remoteControl.transform.position;
			transform.rotation = remoteControl.transform.rotation;
		}

        if (remoteControl != null)
        {
            remoteControl.transform.localScale = fixedScale;
            remoteControl.scale = fixedScale;
        }

        Setup();
    }

    void FixedUpdate()
    {
        if(!isActive)
        {
            return;
        }

        if(init)
        {
            startTime = Time.time;
            init = false;
        }

        // The half-step tolerance fires at the nearest fixed step: with fixedDeltaTime 0.02 and
        // delay 1, an elapsed 0.99 gives -0.01, which passes.
        if (!running && (Time.time - startTime) - delay >=  -Time.fixedDeltaTime / 2.0f)
        {
            running = true;
            lastIntervalTime = Time.time;
            // The offset is uniform in [-intervalVariation, intervalVariation], so interval 1 with
            // variation 0.2 gives 0.8 to 1.2 seconds.
            nextDuration = interval + (intervalVariation > 0 ? Random.Range(0.0f, intervalVariation * 2.0f) - intervalVariation : 0);
        }
        if (running && (Time.time - lastIntervalTime) - nextDuration >= -Time.fixedDeltaTime / 2.0f)
        {
            Shot();
            // Advancing by interval rather than to Time.time keeps shots on a fixed grid, each
            // jittered by its own offset, so shots fall near 1, 2, 3 seconds after running starts.
            lastIntervalTime += interval;
            nextDuration = interval + (intervalVariation > 0 ? Random.Range(0.0f, intervalVariation * 2.0f) - intervalVariation : 0);
        }
    }


    private void Shot()
    {
        Vector3 startPosition = transform.position;
        Vector3 endPosition = transform.position + transform.forward * bulletRange;

        GameObject go = Object.Instantiate(bulletBall);
        go.transform.parent = this.transform;
        BulletBall script = go.GetComponent<BulletBall>();
        if(startClipPlane != null)
        {
            float a = startClipPlane.transform.up.x;
            float b = startClipPlane.transform.up.y;
            float c = startClipPlane.transform.up.z;
            // d makes a·x+b·y+c·z+d zero on the plane: up (0,1,0) at position (0,5,0) gives
            // (0,1,0,-5).
            float d = -Vector3.Dot(startClipPlane.transform.up, startClipPlane.transform.position);


            script.startClip = true;
            script.startClipPlaneCoef = new Vector4(a, b, c, d);

        }
        script.Shot(startPosition, endPosition, bulletSpeed, true);
    }

    private void Setup()
    {
		AssureParenting();
    }

    public void SetupRemoteControl()
    {
        if (remoteControl == null)
        {
            InitRemoteControl();
            remoteControl.gameObject.name += this.name;
            remoteControl.gameObject.transform.position = transform.position;
            remoteControl.gameObject.transform.rotation = transform.rotation;
            remoteControl.gameObject.transform.localScale = fixedScale;
            remoteControl.gameObject.AddComponent<PresetsBulletBallSpawner>();
        }
    }

    public override void CopyFromRemoteControl(RemoteControl rc)
    {
        base.CopyFromRemoteControl(rc);
        CopyParentingFromRemoteControl(rc);

        ControllerBulletBallSpawner controller = rc.controller.GetComponent<ControllerBulletBallSpawner>();
        bulletSpeed = controller.bulletSpeed;
        delay = controller.delay;
        interval = controller.interval;
        intervalVariation = controller.intervalVariation;

        // Relies on SetupRemoteControl having added this component to the control.
        PresetsBulletBallSpawner presets = remoteControl.gameObject.GetComponent<PresetsBulletBallSpawner>();
        presets.bulletSpeed = controller.bulletSpeed;
        presets.delay = controller.delay;
        presets.interval = controller.interval;
        presets.intervalVariation = controller.intervalVariation;
    }
}
