/*
 * Deactivates its GameObject in Awake, so it is visible only while editing.
 */
using UnityEngine;

public class HideInGame : MonoBehaviour
{
	void Awake ()
	{
		gameObject.SetActive (false);		
	}
}
