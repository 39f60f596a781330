using UnityEngine;

/// <summary>
/// The touch area of a mini-game, in world units.
/// </summary>
public class RectFeature : MonoBehaviour
{
	public Rect rect;
}
