using UnityEngine;

public class AspectUtility : MonoBehaviour
{
	public float _wantedAspectRatio = 4/3f;
	
	private static Camera cam;
	private static Camera backgroundCam;
	
	
	int lastScreenHeight = 0;
	int lastScreenWidth = 0;

	bool lastfullscreen = false;
	
	void Awake() {
		cam = GetComponent<Camera>();
		
		if(!cam)
			cam = Camera.main;
		
		if(!cam) {
			Debug.LogError("No camera available");
			return;
		}
		
		SetCamera();
	}

	void Update()
	{
		//if screen height or width is changed than rearrange the camera aspect 
		if(Screen.height != lastScreenHeight || Screen.width != lastScreenWidth || Screen.fullScreen != lastfullscreen)
		{
			if(Screen.fullScreen)
			{
				Screen.SetResolution(Screen.width, Screen.height, true);
				Camera camera =GetComponent <Camera>();	

				Debug.Log("+++");
				Debug.Log (Screen.width);
				Debug.Log (camera.rect);
			}
			// The letterbox is worked out again for the new screen, fullscreen or not.
			SetCamera();
			cam.aspect = 4 / 3f;
			// ResetAspect makes the aspect follow the camera's screen rect again.
			cam.ResetAspect ();
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			lastfullscreen = Screen.fullScreen;
		}
	}
	
	void SetCamera() {
		float wantedAspect = 4 / 3f;
		
		// current viewport height should be scaled by this amount
		float currentAspect = (float) Screen.width / Screen.height;
		// For example, on 16:9, 1.778 / 1.333 = 1.33 gives width 0.75 at x 0.125. On 5:4, 0.9375
		// gives height 0.9375 at y 0.03.
		float scaleheight = currentAspect / wantedAspect;
		
		Camera mycam = GetComponent<Camera>();
		if(scaleheight < 1.0f) {
			Rect rect = mycam.rect;
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			rect.y = (1.0f - scaleheight) / 2.0f;
			
			mycam.rect = rect;
		}
		else { // add pillarbox
			float scalewidth = 1.0f / scaleheight;
			
			Rect rect = mycam.rect;
			
			rect.width = scalewidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0;
			
			mycam.rect = rect;
		}
		
	}
}
