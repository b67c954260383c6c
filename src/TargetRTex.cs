/*
 * Renders this camera into the texture on the named object's material, if that object is found.
 */
using UnityEngine;

public class TargetRTex : MonoBehaviour {

	private void Start()
	{
		GameObject go = GameObject.Find(thingWithRTex);
		if (go != null && go.renderer != null)
		{
			camera.targetTexture = (RenderTexture)go.renderer.material.mainTexture;
		}
	}

	public string thingWithRTex;
}
