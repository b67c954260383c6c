/*
 * Gives its material a point-filtered render texture at PixelTools' screen size; PixelTools must
 * wake first.
 */
using UnityEngine;

public class RTexer : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		RenderTexture tex = new RenderTexture(PixelTools.I.screenWidth, PixelTools.I.screenHeight, 24);
		tex.filterMode = FilterMode.Point;
		renderer.material.mainTexture = tex;
	}
	

}
