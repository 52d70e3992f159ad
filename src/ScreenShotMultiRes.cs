/*
 * Captures PNG screenshots of every listed camera at each configured resolution into the
 * persistent data path. A capture starts from the static ShotScreen event, the space key, or
 * ticking doCapture. StartCapturing can refresh the camera list, then CaptureAll waits for the end
 * of the frame and renders each resolution in turn. isCapturing blocks overlapping runs until one
 * frame after the last file is written. Start destroys this component's own GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ScreenShotMultiRes : MonoBehaviour {
	[Header("-Cameras-")]
	[Space(5)]
    public bool automaticCameraDetection = true;
    public List<Camera> cameras;

    [Header("-Settings-")]
	[Space(5)]
    public int antiAliasing = 4;
    public FilterMode filterMode = FilterMode.Trilinear;
    public int anisoLevel = 16;
    public float mipMapBias = -0.1f;

    [Header("-Output-")]
	[Space(5)]
    public Vector2[] resolutions;
	
	[Space(20)]
    public bool doCapture = false;
    private bool isCapturing = false;
	
	private string sessionID;
	private Camera captureCamera;
	
	private int captureCount;

    private static event System.Action ShotScreenEvent;

    /// <summary>
    /// Raises the event for every instance subscribed in OnEnable, and does nothing when none is
    /// subscribed.
    /// </summary>
    public static void ShotScreen() {
        if (ShotScreenEvent != null) {
            ShotScreenEvent();
        }
    }

    void Start() {
        Object.Destroy(gameObject);
    }

    void OnEnable() {
        ShotScreenEvent += OnShotScreenEvent;
    }

    void OnDisable() {
        ShotScreenEvent -= OnShotScreenEvent;
    }

    void OnShotScreenEvent() {
        StartCapturing();
    }

    void LateUpdate() {
        if (Input.GetKeyDown("space"))
            doCapture = true;

        if (doCapture) {
            doCapture = false;
            StartCapturing();
        }
    }

    void DetectCameras() {
        if (this.cameras == null) {
            this.cameras = new List<Camera>();
        }

        this.cameras.Clear();

        // FindObjectsOfTypeAll also returns hidden and inactive cameras, so the filter keeps only
        // unhidden cameras that are active in the hierarchy, and skips the capture camera.
        Camera[] tCameras = Resources.FindObjectsOfTypeAll<Camera>();
        for (int i = 0; i < tCameras.Length; i++) {
			if (tCameras[i] != captureCamera && tCameras[i].hideFlags == HideFlags.None && tCameras[i].gameObject.activeInHierarchy) {
                this.cameras.Add(tCameras[i]);
			}
        }

        // Sorted by ascending depth, so cameras are captured in the order they draw.
        this.cameras.Sort((camera1, camera2) => camera1.depth.CompareTo(camera2.depth));
    }
	
	private void InitCaptureCamera() {
        if (captureCamera == null) {
			// Created disabled so it never renders on its own.
			GameObject go = new GameObject("Capture Camera", typeof(Camera));
			captureCamera = go.GetComponent<Camera>();
			
			captureCamera.enabled = false;
		}
	}

    private void StartCapturing() {
        // An empty resolutions array makes any request a no-op.
        if (!isCapturing && resolutions.Length > 0) {
            Debug.Log(string.Format("[{0}] Starting Screen Capture ...", GetType()));
            isCapturing = true;

            if (automaticCameraDetection)
                DetectCameras();

            StartCoroutine(CaptureAll());
        }
    }

    private IEnumerator CaptureAll() {
        yield return new WaitForEndOfFrame();

        foreach (Vector2 resolution in resolutions) {
            ShotScreen(resolution);
        }

        // isCapturing is cleared one frame after the last write.
        yield return null;
        isCapturing = false;
    }

    private void ShotScreen(Vector2 resolution) {
		int width = (int)resolution.x;
		int height = (int)resolution.y;

		RenderTexture renderTexture;
		Texture2D screenShot;

		// Counted once per resolution, so all cameras captured at one resolution share a number in
		// their file names.
		captureCount++;

		foreach (Camera sourceCamera in cameras) {
            // A fresh render texture is made for each camera and destroyed at the end of that
            // iteration.
            renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
            renderTexture.antiAliasing = antiAliasing;
            renderTexture.filterMode = filterMode;
            renderTexture.anisoLevel = anisoLevel;
            renderTexture.mipMapBias = mipMapBias;
            renderTexture.useMipMap = false;

			// ReadPixels copies from the active render texture, so this camera's target must be
			// active before the read.
			RenderTexture.active = renderTexture;
			sourceCamera.targetTexture = renderTexture;
			sourceCamera.Render();

			screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
            screenShot.filterMode = filterMode;
            screenShot.anisoLevel = anisoLevel;
            screenShot.mipMapBias = mipMapBias;
			screenShot.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
			screenShot.Apply();

            // Resolution components are cast to int in the name, so 1920.7 becomes 1920.
            string filePath = string.Format("{0}/{1}.png", Application.persistentDataPath, GetFileName(captureCount, resolution, sourceCamera));

            File.WriteAllBytes(filePath, screenShot.EncodeToPNG());
			Debug.Log("Screenshot saved at: " + filePath);

			// A null target sends the camera back to drawing on screen.
			sourceCamera.targetTexture = null;
			RenderTexture.active = null;
			Object.DestroyImmediate(renderTexture);
			Object.DestroyImmediate(screenShot);
		}
	}

	private string GetFileName(int captureCount, Vector2 resolution, Camera sourceCamera) {
        return string.Format("{0}_{1} {2}x{3} {4}", sessionID, captureCount, (int)resolution.x, (int)resolution.y, sourceCamera.name);
    }
}
