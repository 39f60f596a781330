using UnityEngine;

/// <summary>
/// EventManager sends OnMouseUpEvent here; a release on this object's own collider is a click at
/// the hit point.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class ClickController : MonoBehaviour
{
	public delegate void ClickAction(GameObject sender, Vector2 point);
	public ClickAction OnClick;

	void OnMouseUpEvent(RaycastHit2D hit)
	{
		if (OnClick != null && hit.collider == GetComponent<BoxCollider2D>())
		{
			OnClick(gameObject, hit.point);
		}
	}
}
