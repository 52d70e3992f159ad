/*
 * Keeps one lazily found or created SpawnPoint object in the scene, which other code reads and
 * moves through static accessors that each call Init first. In the editor, or when
 * Economy.hasInstance is false, Init places it at a "DEBUG Spawn" object or above a level start
 * marker. TouchDetails is a plain holder for a touch's current and starting point and time plus
 * its phase.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
	private static SpawnPoint instance;
	private static GameObject parentObject;

	public static bool isLevelStart = false;

	private static void Init() {
		// Unity's object check also treats a destroyed instance as missing, so after it is gone
		// the search runs again.
		if (!instance) {
			parentObject = GameObject.Find("SpawnPoint");

			if (parentObject != null) {
				instance = parentObject.GetComponent<SpawnPoint>();
			} else {
				parentObject = new GameObject("SpawnPoint");
				instance = parentObject.AddComponent<SpawnPoint>();
			}

			if (Application.isEditor || !Economy.hasInstance) {
				GameObject debugSpawn = GameObject.Find("DEBUG Spawn");
				if (debugSpawn != null) {
					parentObject.transform.position = debugSpawn.transform.position;
					parentObject.transform.rotation = debugSpawn.transform.rotation;
				} else {
					GameObject levelStart = GameObject.Find("Level Start");
					if (levelStart == null) {
						levelStart = GameObject.Find("Level Start Old");
					}
					if (levelStart != null) {
						Debug.Log("init spawn point to Level Start");
						isLevelStart = true;
						// The offset is along the marker's local up, in its own space; the old
						// marker replaces it with 0.75.
						parentObject.transform.position = levelStart.transform.TransformPoint(Vector3.up * 0.5415F);
						if (levelStart.name == "Level Start Old") {
							parentObject.transform.position = levelStart.transform.TransformPoint(Vector3.up * 0.75F);
						}
						parentObject.transform.rotation = levelStart.transform.rotation;
					}
				}
			}
		}
	}

	public static SpawnPoint GetInstance() {
		Init();

		return instance;
	}

	public static GameObject GetGameObject() {
		Init();

		return parentObject;
	}

	public static void SetPosition(Vector3 pos, bool isAtLevelStart = false) {
		Init();

		parentObject.transform.position = pos;
		// Clears isLevelStart unless the caller says the new position is the level start.
		isLevelStart = isAtLevelStart;
	}

	public static void SetRotation(Quaternion rot) {
		Init();

		parentObject.transform.rotation = rot;
	}
}

public class TouchDetails {
	public Vector2 point;
	public float time;
	public Vector2 startPoint;
	public float startTime;
	public Teltavex.Utils.TouchState phase;

	/// <summary>
	/// The phase defaults to unknown when not given.
	/// </summary>
	public TouchDetails(Vector2 point_, float time_, Vector2 startPoint_, float startTime_, Teltavex.Utils.TouchState phase_ = Teltavex.Utils.TouchState.unknown) {
		point = point_;
		time = time_;
		startPoint = startPoint_;
		startTime = startTime_;
		phase = phase_;
	}
}
