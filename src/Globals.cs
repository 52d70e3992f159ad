/*
 * Shared static settings and game state that any script can read without an instance: frame
 * timing, level and arena counts, progress markers, audio factors and a highlight colour.
 */
using UnityEngine;


public class Globals : MonoBehaviour {

	public static int targetFramerate = 60;

	public static int livesSpentPerCheckpoint;

	public static bool appInit = true;

	public static AppState appState = AppState.unknown;

	public static float fixedFrameTime = 0.02f;

	public static string currentLoadedScene = "";

	public static int lastFinishedLevel = 0;

	public static int highestFinishedLevel = 0;

	public static float soundFactorRollBallFloor = 1;

	public static float soundFactorRollBallPipe = 0.5f;

	public static int levelsCount = 54;

	public static int arenaCount = 9;

	public static bool initialResourceLoading = true;

	public static string applicationVersion = "0.0.1";

	public static AppBackgroundReason appBackgroundReason = AppBackgroundReason.Unknown;

	/// <summary>
	/// Each channel is divided by 255 to turn a 0–255 value into Unity's 0–1 range, and alpha stays
	/// at 1.
	/// </summary>
	public static Color colorWildcard = new Color(131f/255f, 220f/255f, 162f/255f); 

}
