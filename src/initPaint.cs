/*
 * At start, creates a 128×128 texture, attaches it to a new GameObject's MeshRenderer material,
 * fills every pixel red, and calls Apply so the pixels reach the GPU.
 */
using UnityEngine;

public class initPaint : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Texture2D backgroundTexture = new Texture2D(128, 128);
		GameObject background = new GameObject();
		background.AddComponent<MeshRenderer>().material.mainTexture = backgroundTexture;
		for (int y = 0; y < backgroundTexture.height; ++y)
		{
			for (int x = 0; x < backgroundTexture.width; ++x)
			{
				Color color = Color.red;
				backgroundTexture.SetPixel(x, y, color);
			}
		}
		backgroundTexture.Apply();

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
