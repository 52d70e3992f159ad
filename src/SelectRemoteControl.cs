/*
 * Removes this component once play starts, so it remains only while editing.
 */
using UnityEngine;
using Teltavex;

public class SelectRemoteControl : MonoBehaviour
{
	void Start ()
	{
		if (Application.isPlaying)
		{
			Destroy(this);
		}
	}
}
