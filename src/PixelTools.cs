/*
 * Exposes screen size and pixel density through a static instance set on wake; RoundToPixel snaps
 * x and y to a 1/pixelsPerUnit grid, so at 8 ppu 0.3 becomes 0.25.
 */
using UnityEngine;

public class PixelTools : MonoBehaviour {

    public static PixelTools I;

    public float pixelsPerUnit;

	public int screenWidth = 320;
	public int screenHeight = 240;


    public static Vector3 RoundToPixel(Vector3 v)
    {
        return new Vector3(
            Mathf.Round(v.x * I.pixelsPerUnit) / I.pixelsPerUnit,
			Mathf.Round(v.y * I.pixelsPerUnit) / I.pixelsPerUnit,
            v.z);
    }


    void Awake()
    {
        I = this;
    }
}
