using UnityEngine;
using Holoville.HOTween;

[RequireComponent(typeof(BoxCollider2D))]
public class DraggingController : MonoBehaviour 
{	


	public delegate void DragAction( GameObject sender , Vector2 point );
	public DragAction OnDragStarted;
	public DragAction OnDragging;

	public delegate void DragActionFinished( GameObject sender , Vector2 point,Vector2 pointWithDelta );
	public DragActionFinished OnDragFinished;

	bool isDragging = false;

	public bool useDelta = false;

/* Mobil cihazlarda sürüklenen nokta basıldıktan
 * sonra zamanla biraz yukarı kaydırılır. */

	private Vector2 delta;


	private bool isMobile;
	private Vector2 deltaOnMobile;


	
	
	void Start()
	{
		delta = Vector2.zero;

		isMobile = Singleton<SceneManager>.Instance.IsMobile();
		
		
	}

	
	void Update()
	{	
		// Grows about 0.83 units/s and stops at 0.35, which takes about 0.42 s after each press.
		if(isMobile && deltaOnMobile.y < 0.35f){deltaOnMobile.y += Time.deltaTime * 0.25f/0.3f;}
		
		if(isDragging && OnDragging != null)
		{
			Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

			// Uses the live pointer position every frame, not the hit point.
			OnDragging(transform.gameObject, new Vector2(mp.x,mp.y) + (useDelta?delta + deltaOnMobile:Vector2.zero));
		}
		
	}


	void OnMouseDownEvent(RaycastHit2D hit)
	{
		isDragging = true;
		
		// Offset from the touch point to the pivot. With useDelta the object keeps where it was
		// grabbed instead of snapping its pivot under the finger.
		delta.x = transform.position.x - hit.point.x;
		delta.y = transform.position.y - hit.point.y;
		deltaOnMobile = Vector2.zero;
		
		if(OnDragStarted != null)
		{
			OnDragStarted(transform.gameObject, hit.point  + (useDelta?delta:Vector2.zero));
		}
	}
	
	void OnMouseUpEvent(RaycastHit2D hit)
	{
		if(isDragging)
		{
			isDragging = false;
			
			
			if(OnDragFinished != null)
			{
				// Gives both the raw release point and the same point with the drag offsets added.
				// The pointer gives the point, since a release over no collider has an empty hit.
				Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				OnDragFinished(transform.gameObject, new Vector2(mp.x,mp.y), new Vector2(mp.x,mp.y)+ (useDelta?delta + deltaOnMobile:Vector2.zero));
			}
			
		}
	}


}
