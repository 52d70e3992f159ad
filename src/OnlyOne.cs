/*
 * On Awake, destroys this object if another object with the same name already exists.
 */
using UnityEngine;

public class OnlyOne : MonoBehaviour {

	void Awake() {
		string theName = this.name;
		// The temporary name keeps Find from returning this object itself.
		this.name = "tmp";
		if (GameObject.Find(theName) != null) {
			Destroy(this.gameObject);
		} else {
			this.name = theName;
		}
	}

}
