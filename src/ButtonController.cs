/*
 * Turns the mouse events that EventManager sends by SendMessage into a button: pressing swaps the
 * normal sprite for the pushed-state sprite, and releasing swaps them back. OnClick fires only
 * when the release hit is this object's own collider, and holdTimer then blocks further clicks for
 * about one second.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ButtonController : MonoBehaviour {
	
	public delegate void ClickAction(GameObject sender);
	public ClickAction OnClick;
	
	public GameObject pushedState;
	private SpriteRenderer spritePushed;
	private SpriteRenderer originalSprite;
	
	
	/// <summary>
	/// True between press and release, so moving back over the button while it is still held shows
	/// the pushed sprite again.
	/// </summary>
	bool pushPrefered = false;
	
	/// <summary>
	/// -1 means ready; a click sets it to 0, and Update counts it up until it passes 1 s and goes
	/// back to -1.
	/// </summary>
	float holdTimer = -1;
	void Awake()
	{	
		if(pushedState != null)
		{
			spritePushed = pushedState.GetComponent<SpriteRenderer>();
			spritePushed.enabled = false;
		}
		originalSprite = gameObject.GetComponent<SpriteRenderer>();
	}
	
	void Update()
	{
		if(holdTimer >= 0)
		{

			holdTimer += Time.deltaTime;
			if(holdTimer > 1f)
			{
				holdTimer = -1;
			}
		}
	}
	
	
	void OnMouseEnter()
	{
		if(pushPrefered && spritePushed != null)
		{
			spritePushed.enabled = true;
			originalSprite.enabled = !spritePushed.enabled;
			
		}
	}
	void OnMouseExit()
	{
		
		if(spritePushed != null)
		{
			spritePushed.enabled = false;
			originalSprite.enabled = !spritePushed.enabled;
		}
	}
	void OnMouseDownEvent(RaycastHit2D hit)
	{
		pushPrefered = true;
		if(spritePushed != null)
		{
			
			spritePushed.enabled = true;
			originalSprite.enabled = !spritePushed.enabled;
		}
	}
	
	void OnMouseUpEvent(RaycastHit2D hit)
	{
		pushPrefered = false;
		
		if(spritePushed != null)
		{
			
			spritePushed.enabled = false;
			originalSprite.enabled = !spritePushed.enabled;	
		}
		
		
		// EventManager sends the release to the pressed object with the hit under the pointer, so
		// a release over another collider swaps the sprites back without clicking.
		if(holdTimer < 0 && OnClick != null && hit.collider == gameObject.GetComponent<BoxCollider2D>())
		{
			holdTimer = 0;	
			OnClick(transform.gameObject);
		}
	}

}
