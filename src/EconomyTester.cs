using UnityEngine;

/// <summary>
/// This test component only subscribes to Economy.LivesChangedEvent, until it is destroyed.
/// </summary>
public class EconomyTester : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		Economy.LivesChangedEvent += LivesChanged;

	}

	void OnDestroy ()
	{
		Economy.LivesChangedEvent -= LivesChanged;
	}

	private void LivesChanged(int deltaLives)
	{
	}
}
