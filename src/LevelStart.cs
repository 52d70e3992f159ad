/*
 * Only holds a particles reference for a level start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelStart : MonoBehaviour {

	public GameObject particles;

}
