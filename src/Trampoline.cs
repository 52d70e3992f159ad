/*
 * A trigger volume that launches the ball. On entry it replaces the ball's velocity component
 * along the trampoline's up axis with a fixed push, plays a 3D sound and bounces a separate visual
 * object with a short DOTween sequence.
 */
using UnityEngine;
using DG.Tweening;

public class Trampoline : MonoBehaviour {
	public float force = 10f;
	public GameObject trampoline;
	
	private bool firstTime = true;
	private float trampolineInitialY;
	private Sequence animationSeq;
	
	void Start()
	{
		// The trigger's own mesh is removed, so only the separate trampoline object is visible.
		Destroy(gameObject.GetComponent<MeshFilter>());
		Destroy(gameObject.GetComponent<MeshRenderer>());
		
		trampolineInitialY = trampoline.transform.position.y;
	}
	
	public void SetForce(float newForce)
	{
		force = newForce;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == BallBehaviour.GetInstance().gameObject)
		{
			//reset y vel
			Rigidbody r = BallBehaviour.GetInstance().rigidbody;
			Vector3 bounceDir = Vector3.up;
			bounceDir = transform.TransformDirection(bounceDir).normalized;
			
			// The velocity is taken into local space so its y part is the component along the
			// trampoline's up. For example, on an unrotated trampoline, (3,-8,0) with force 10
			// becomes (3,10,0).
			Vector3 newVel = transform.InverseTransformDirection(r.velocity);
			newVel.y = 0;
			newVel = transform.TransformDirection(newVel);
			r.velocity = newVel + (bounceDir*force);

			PlaySound ();
			DoAnimation();
		}
	}
	
	private void DoAnimation()
	{
		if(firstTime)
		{	
			// The first bounce records the local rest height; later animations target this
			// absolute value.
			trampolineInitialY = trampoline.transform.localPosition.y;
			firstTime = false;
		}
		
		if(animationSeq != null)
		{
			// A running sequence is killed without completing. Because both tweens use absolute
			// targets, the object still settles at rest height.
			animationSeq.Kill(false);
			animationSeq = null;
		}
		
		animationSeq = DOTween.Sequence();
		animationSeq.SetAutoKill(true);
		animationSeq.Append(trampoline.transform.DOLocalMoveY(trampolineInitialY+0.4f, 0.08f).SetEase(Ease.Linear).SetRelative(false));
		animationSeq.Append(trampoline.transform.DOLocalMoveY(trampolineInitialY, 0.08f).SetEase(Ease.Linear).SetRelative(false));
		animationSeq.Play();
	}
	
	void PlaySound () {
		AudioSource ausource = GetComponent<AudioSource> ();
		// An existing AudioSource is reused; one is added only when missing.
		if (ausource == null) {ausource = gameObject.AddComponent<AudioSource>();}
		ausource.spatialBlend = 1f;
		ausource.spread = 360f;
		Audio.PlaySoundTrampoline (ausource);
	}
}
