/*
 * Jumps the main texture's offset to a random spot every frame.
 */
using UnityEngine;

public class RandomUV : MonoBehaviour {

	void Update () {
		renderer.material.SetTextureOffset("_MainTex", new Vector3(Random.Range(0,1f), Random.Range(0,1f)));
	}
}
