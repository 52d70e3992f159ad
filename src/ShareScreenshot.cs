using UnityEngine;
using UnityEngine.UI;
using System.IO;

// Takes the picture that the finish dialog shares: the game view with the level's result drawn
// over it, saved as a PNG under Application.persistentDataPath (on the "ScreenshotUI" prefab).
public class ShareScreenshot : MonoBehaviour
{
	private static ShareScreenshot instance = null;
	private static GameObject parentObject = null;

	public const string fileName = "screenshot.png";

	// Path of the last picture taken, empty until one is taken.
	public static string screenshotImagePath = "";

	public Camera overlayCamera;
	public GameObject overlay;
	public Text labelLevel;
	public Text labelTime;
	public GameObject newRecordMark;

	public static ShareScreenshot GetInstance()
	{
		if (!instance)
		{
			parentObject = GameObject.Find("ScreenshotUI");
			if (parentObject != null)
				instance = parentObject.GetComponent<ShareScreenshot>();
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
		if (overlay != null)
			overlay.SetActive(false);
	}

	public static void TakeScreenshotInstant(int level, float time, bool isNewFiveStarsRecord)
	{
		if (GetInstance() != null)
			instance.Take(level, time, isNewFiveStarsRecord);
	}

	// Renders the game camera, then the overlay camera, into one texture right away and writes it.
	private void Take(int level, float time, bool isNewFiveStarsRecord)
	{
		int minutes, seconds, hundreds;
		Teltavex.Utils.GetSplitedTime(time, out minutes, out seconds, out hundreds);
		if (labelLevel != null)
			labelLevel.text = level.ToString();
		if (labelTime != null)
			labelTime.text = minutes.ToString("00") + ":" + seconds.ToString("00") + "." + hundreds.ToString("00");
		if (newRecordMark != null)
			newRecordMark.SetActive(isNewFiveStarsRecord);
		if (overlay != null)
			overlay.SetActive(true);

		int width = Mathf.Max(1, Screen.width);
		int height = Mathf.Max(1, Screen.height);
		RenderTexture renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
		RenderTexture.active = renderTexture;
		OrbitCamera orbitCamera = OrbitCamera.GetInstance();
		RenderInto(orbitCamera != null ? orbitCamera.camera : null, renderTexture);
		RenderInto(overlayCamera, renderTexture);

		Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
		screenShot.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		screenShot.Apply();
		RenderTexture.active = null;
		if (overlay != null)
			overlay.SetActive(false);

		string path = Application.persistentDataPath + "/" + fileName;
		File.WriteAllBytes(path, screenShot.EncodeToPNG());
		screenshotImagePath = path;
		Object.DestroyImmediate(renderTexture);
		Object.DestroyImmediate(screenShot);
	}

	private static void RenderInto(Camera camera, RenderTexture renderTexture)
	{
		if (camera == null)
			return;
		camera.targetTexture = renderTexture;
		camera.Render();
		camera.targetTexture = null;
	}
}
