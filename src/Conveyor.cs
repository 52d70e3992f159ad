using UnityEngine;

// Belt baked from ControllerConveyor(Slope): every body lying on it is carried along the belt's
// forward axis at speed units per second (negative runs backwards). A paused game has a zero
// physics step, so nothing moves then.
public class Conveyor : MonoBehaviour
{
	public float speed = 1;

	void OnCollisionStay(Collision collision)
	{
		Carry(collision.gameObject.GetComponent<Rigidbody>());
	}

	void OnTriggerStay(Collider other)
	{
		Carry(other.GetComponent<Rigidbody>());
	}

	private void Carry(Rigidbody body)
	{
		if (body != null)
			body.MovePosition(body.transform.position + transform.forward * speed * Time.fixedDeltaTime);
	}
}
