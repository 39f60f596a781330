using UnityEngine;

/// <summary>
/// A HUD item: its type, and the count shown on its "counter" child.
/// </summary>
public class InterfaceItemController : MonoBehaviour
{
	public HUD.InterfaceItems interfaceItemType;
	public HUD.ItemAction OnChanged;

	private int counter;

	public int Counter
	{
		get
		{
			return counter;
		}
		set
		{
			counter = value;
			transform.ChildWithName("counter").GetComponent<TextMesh>().text = counter.ToString();
			if (OnChanged != null)
			{
				OnChanged(interfaceItemType, counter);
			}
		}
	}
}
