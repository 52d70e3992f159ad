/*
 * Turns a static piece of level geometry into a swinging platform once its level is ready, by
 * adding a rigidbody and a hinge on the local x axis below its centre. A world reset removes both
 * components, puts the object back at the position and rotation recorded at setup, and builds them
 * again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlatformHinge : MonoBehaviour 
{
	public float width = 1f;
	public float height = 0.5f;
	public float platformLenght = 1f;
	
	private Vector3 initialPosition;
	private Quaternion initialRotation;
	
	void Awake()
	{
		LevelController.LevelReadyEvent += OnLevelReady;
		EventManager.WorldResetEvent += OnWorldReset;
	}

	void OnDestroy()
	{
		LevelController.LevelReadyEvent -= OnLevelReady;
		EventManager.WorldResetEvent -= OnWorldReset;
	}

	private void OnLevelReady(Transform levelTransform)
	{
		if (transform.root == levelTransform)
		{
			SetDynamics();
		}
	}

	private void OnWorldReset()
	{
		if (rigidbody_ != null)
		{
			DestroyImmediate(joint_);
			
			rigidbody_.velocity = Vector3.zero;
			rigidbody_.angularVelocity = Vector3.zero;
			rigidbody_.isKinematic = true;
			DestroyImmediate(rigidbody_);
			
			transform.position = initialPosition;
			transform.rotation = initialRotation;
			
			SetDynamics();
		}
	}
	
	Rigidbody rigidbody_;
	HingeJoint joint_;
	
	private void SetDynamics()
	{
		initialPosition = transform.position;
		initialRotation = transform.rotation;

		float spawnneredgeelevation = 0.5f;
		
		rigidbody_ = gameObject.AddComponent<Rigidbody>();
		// Mass is length times width, so a 2 by 1 platform weighs 2.
		rigidbody_.mass = platformLenght*width;
		// With length 1 the spin limit is 12.5 radians per second, and it halves when the length
		// doubles.
		rigidbody_.maxAngularVelocity = 25f*spawnneredgeelevation/platformLenght;
		rigidbody_.isKinematic = false;
		
		joint_ = gameObject.AddComponent<HingeJoint>();
		// The anchor sits 0.5 plus half the height, divided by length, below the local origin;
		// height 0.5 and length 1 put it at y = -0.75.
		joint_.anchor = new Vector3(0f, -0.5f - height*0.5f/platformLenght, 0f);
		joint_.axis = Vector3.right;
		joint_.enableCollision = true;
		
		
	}

}
