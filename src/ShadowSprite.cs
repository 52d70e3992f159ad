/*
 * Turns on shadow casting for this object's renderer when it wakes.
 */
using UnityEngine;

public class ShadowSprite : MonoBehaviour {
	void Awake() {
		GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
	}
}
