/*
 * Puts the sprite named spriteName from bundle bundleName into this object's UI Image on Awake and
 * logs whether it was found; without an Image, it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageController : MonoBehaviour 
{
	public string bundleName;
	public string spriteName;

	void Awake()
	{
		Image image = GetComponent<Image>();

		if (image != null)
		{
			Sprite sprite = AssetManager.Instance.GetSprite(bundleName, spriteName);
			if (sprite != null)
			{
				image.sprite = sprite;
				Debug.Log ("OK! спрайт в бандле, " + bundleName + ", " + spriteName + ", " + gameObject.name);
			}
			else
			{
				Debug.Log ("Не найден спрайт в бандле, " + bundleName + ", " + spriteName + ", " + gameObject.name);
			}
		}
	}
}
