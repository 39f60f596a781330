/*
 * While hints are on, fills the blue sprite over time through the material's "_Percent" value. At
 * 25 s it sets the value to 100, shows the hint button and disables its own object. Enabling the
 * object again hides the button and empties the fill.
 */
using UnityEngine;

public class HintButtonManager : MonoBehaviour 
{
/* İpucu butonu: Bu buton hud üzerinde bulunur.
 * Bu script ipucu butonunun ani belirmesini 
 * engelleyerek dolan belirme animasyonunu çalıştırır.
 */

	public GameObject blueSprite;
	public GameObject graySprite;
	public GameObject hintButton;

	private float timer = 0.0f;


	private SpriteRenderer blueSpriteRenderer;
	// Use this for initialization
	void Start () 
	{	
		hintButton.SetActive(false);
		blueSpriteRenderer = blueSprite.GetComponent<SpriteRenderer> ();

		float textureHeight = blueSpriteRenderer.sprite.texture.height;

		blueSpriteRenderer.material.SetFloat ("_Percent", 0);
		// Passes the sprite's vertical span within its atlas texture as fractions of the texture
		// height. For example, rows 256–512 of a 1024-high texture give 0.25 and 0.5.
		blueSpriteRenderer.material.SetFloat ("_Min", (blueSpriteRenderer.sprite.textureRect.yMin / textureHeight));
		blueSpriteRenderer.material.SetFloat ("_Max", (blueSpriteRenderer.sprite.textureRect.yMax/textureHeight));


	}

	// Update is called once per frame
	void Update () 
	{
		if(Singleton<SceneManager>.Instance.GetUseHints ())
		{
			timer += Time.deltaTime;
			
			if(timer > 25)
			{
				timer = 0;
				blueSpriteRenderer.material.SetFloat ("_Percent", 100);
				hintButton.SetActive(true);
				gameObject.SetActive(false);
			}
			else
			{
				// The fill is based on 30 s, but the switch happens at 25 s, so it reaches about
				// 83% (25/30) before jumping to 100.
				float percent = timer / 30f * 100f;
				percent = Mathf.Min (percent, 100);
				blueSpriteRenderer.material.SetFloat ("_Percent", percent);
			}
		}
		else
		{
			// With hints off the fill shows empty, but the timer keeps its value.
			blueSpriteRenderer.material.SetFloat ("_Percent", 0);
		}
		
	}


	void OnEnable()
	{
		// OnEnable also runs before Start on the first enable, before the renderer has been
		// fetched.
		if(blueSpriteRenderer != null)
		{
			hintButton.SetActive(false);
			blueSpriteRenderer.material.SetFloat ("_Percent", 0);
		}
	}

}
