using UnityEngine;

public class CameraScale : MonoBehaviour 
{
	// Use this for initialization
	void Start() 
	{
		Camera camera = gameObject.GetComponent< Camera >();
		if (camera) {
			// orthographicSize is half the visible height: 250 always shows 500 units, and an 800
			// px screen gets 400.
			if (Screen.height < 500) {
				camera.orthographicSize = 250.0f;
			} else if (Screen.height < 1000) {
				camera.orthographicSize = Screen.height * 0.5f;
			} else {
				camera.orthographicSize = Screen.height * 0.25f;
			}
		}
	}

	// Update is called once per frame
	void Update() 
	{
	
	}
}
