/*
 * Polls the left mouse button each frame and sends OnMouseDownEvent, OnMouseEvent or
 * OnMouseUpEvent, with the hit, to the frontmost 2D collider under the pointer. A release goes to
 * the object that got the press, even if the pointer has moved off it. The frontmost hit is chosen
 * first by the rank of its sorting layer in sortingLayersOrder, then by sorting order.
 */
using UnityEngine;
/* Kullanıcının ekrana tıklıyorken yaptığı 
 * hareketleri takip eden, gerekli mesajları 
 * başka nesnelere gönderen class. */

public class EventManager : Singleton<EventManager> {


	GameObject leftClickedObject;
	GameObject rightClickedObject;
	RaycastHit2D frontmostRaycastHit;

	SpriteRenderer spriteRenderer ;
	RaycastHit2D zeroRaycastHit2D;

	GameObject mouseDownObject;

	/// <summary>
	/// The position of a layer ID in this array is its rank, and a higher position is nearer the
	/// front.
	/// </summary>
	int[] sortingLayersOrder;


	void Awake()
	{
		zeroRaycastHit2D = new RaycastHit2D();
		sortingLayersOrder = new int[]{ 
				-1936564953,
				0,
				-918085417,
				-1488273151,
				-1818483705,
				-1719676881,
				-1818483705
		};
		
	}
	
	// Update is called once per frame
	void Update () {

		/* Mouse olaylarını bildirir. */
		if(Input.GetMouseButtonDown(0))
		{
			processMouseEvent("OnMouseDownEvent");
		}
		// GetMouseButton is also true in the press frame, so that frame sends both
		// OnMouseDownEvent and OnMouseEvent.
		if(Input.GetMouseButton(0))
		{
			processMouseEvent("OnMouseEvent");
		}
		if(Input.GetMouseButtonUp(0))
		{
			processMouseEvent("OnMouseUpEvent");
		}
	}

	void processMouseEvent(string eventName)
	{
		frontmostRaycastHit = GetFrontmostRaycastHit();
		// The default hit stands for nothing under the pointer, so no target is taken from it.
		if(frontmostRaycastHit != zeroRaycastHit2D)
		{
			leftClickedObject = frontmostRaycastHit.collider.gameObject;
			
			if(eventName == "OnMouseDownEvent")
			{
				mouseDownObject = leftClickedObject;
			}
		}

		// On release the pressed object takes over, and the press is then forgotten. After a press
		// on nothing, the release goes to whatever is under the pointer.
		if(eventName == "OnMouseUpEvent")
		{
			if(mouseDownObject != null)
			{
				leftClickedObject = mouseDownObject;
			}
			mouseDownObject = null;
		}

		
		
		if(leftClickedObject != null)
		{
			leftClickedObject.SendMessage(eventName,frontmostRaycastHit,SendMessageOptions.DontRequireReceiver );
			// Cleared so that the next event does not reuse this target.
			leftClickedObject = null;
		}
	}
	
	RaycastHit2D GetFrontmostRaycastHit()
	{
		Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// A linecast from the point to itself returns every collider that overlaps the pointer.
		RaycastHit2D[] hits  = Physics2D.LinecastAll(mp,mp);
		
		if(hits.Length > 0)
		{
			int frontmostSortingLayerOrder = 0;
			
			
			int[] sortingLayersIDs = new int[hits.Length];
			int[] sortingOrders = new int[hits.Length];
			
			int mostFrontmostSortingOrder = int.MinValue;
			int mostFrontmostHitIndex = 0;
			
			
			for(int i = 0 ; i < hits.Length ; i++)
			{
				spriteRenderer = hits[i].collider.gameObject.GetComponent<SpriteRenderer>();
				
				if(spriteRenderer != null)
				{
					sortingLayersIDs[i] = spriteRenderer.sortingLayerID;
					sortingOrders[i] = spriteRenderer.sortingOrder;
					// Hits without a renderer, or with a fully transparent one, get layer ID -1.
					// That ID has rank -1 and can never match the chosen rank, which is at least
					// 0.
					if(spriteRenderer.color.a == 0)
					{
						sortingLayersIDs[i] = -1;
						sortingOrders[i] = -1;
					}
				}
				else
				{
					sortingLayersIDs[i] = -1;
					sortingOrders[i] = -1;
				}
				
			}
			
			// Finds the highest layer rank among the hits; ranks below 0 never win.
			for(int i = 0 ; i < sortingLayersIDs.Length ; i++)
			{
				if(System.Array.IndexOf(sortingLayersOrder, sortingLayersIDs[i]) >= frontmostSortingLayerOrder)
					frontmostSortingLayerOrder = System.Array.IndexOf(sortingLayersOrder, sortingLayersIDs[i]);
			}
			
			// On that rank, the highest sorting order wins, and >= lets a later hit win a tie. For
			// example, with A (rank 2, order 5), B (rank 2, order 7) and C (rank 3, order 1), C is
			// returned.
			for(int i = 0 ; i < sortingOrders.Length ; i++)
			{
				if(sortingOrders[i] >= mostFrontmostSortingOrder && System.Array.IndexOf(sortingLayersOrder, sortingLayersIDs[i]) == frontmostSortingLayerOrder)
				{
					mostFrontmostSortingOrder = sortingOrders[i];
					mostFrontmostHitIndex = i;
				}
			}
			// No hit on that layer means no usable hit, so callers get the empty default hit.
			if(mostFrontmostSortingOrder == int.MinValue) return zeroRaycastHit2D;
			return hits[mostFrontmostHitIndex];
		}
		else
		{
			return zeroRaycastHit2D;
		}
	}
}
