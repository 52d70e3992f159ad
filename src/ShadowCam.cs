/*
 * Renders a disabled orthographic camera into a 2048-square render texture with a replacement
 * shader, and shows the result as shadowPlane's main texture. The plane stays hidden until the
 * first render. LateUpdate schedules a render for the end of every frame and resets the static
 * update flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowCam : MonoBehaviour {
	public GameObject shadowPlane;
	public Shader shadowShader;
	
	private int captureWidth = 2048;
	private int captureHeight = 2048;

	public static bool update = false;

	private Camera camera;
	private RenderTexture rt;

	void Start() {
		camera = this.GetComponent<Camera>();
		// orthographicSize is half the view height, so the view height equals the plane's x scale.
		camera.orthographicSize = shadowPlane.transform.localScale.x / 2F;
		camera.enabled = false;
		
		rt = new RenderTexture(captureWidth, captureHeight, 24, RenderTextureFormat.ARGB32);
		rt.useMipMap = true;
        rt.antiAliasing = 1;
		rt.filterMode = FilterMode.Bilinear;
		rt.anisoLevel = 1;
		camera.targetTexture = rt;
		RenderTexture.active = rt;
		shadowPlane.GetComponent<Renderer>().material.mainTexture = rt;
		shadowPlane.SetActive(false);
	}
	
	void LateUpdate() {
		StartCoroutine(UpdateShadowsAtEndOfFrame());
		update = false;
	}

	private IEnumerator UpdateShadowsAtEndOfFrame() {
		yield return new WaitForEndOfFrame();

		UpdateShadows();
	}
	
	public void UpdateShadows() {
		// Only objects whose shaders carry a ColorCoding tag are drawn, each with the subshader of
		// shadowShader that has the matching tag value.
		camera.RenderWithShader(shadowShader, "ColorCoding");
		
		shadowPlane.SetActive(true);
	}
}
