using UnityEngine;

/// <summary>
/// Alpha fades the object's sprite and its children's as one. Unless withoutHD is set, the sprite
/// of the same name in the stage's atlas replaces the object's own when it starts.
/// </summary>
public class SpriteController : MonoBehaviour
{
	public bool withoutHD;

	private float alpha = 1;

	public float Alpha
	{
		get
		{
			return alpha;
		}
		set
		{
			alpha = value;
			foreach (SpriteRenderer spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>(true))
			{
				Color color = spriteRenderer.color;
				color.a = value;
				spriteRenderer.color = color;
			}
		}
	}

	// Alpha starts from the object's own sprite, which the scene may hold transparent.
	void Awake()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			alpha = spriteRenderer.color.a;
		}
	}

	void Start()
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (withoutHD || spriteRenderer == null)
		{
			return;
		}
		Sprite sprite = AssetManager.Instance.GetSprite(Singleton<SpritesManager>.Instance.stageName, gameObject.name);
		if (sprite != null)
		{
			spriteRenderer.sprite = sprite;
		}
	}
}
