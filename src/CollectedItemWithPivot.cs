using UnityEngine;

/// <summary>
/// A scene item to collect into the HUD counter of its type. A click takes it only while the HUD
/// shows that item; the last one of the state moves the game on.
/// </summary>
public class CollectedItemWithPivot : MonoBehaviour
{
	public HUD hud;
	public GameObject interfaceItem;
	public HUD.InterfaceItems interfaceItemType;

	protected virtual void Start()
	{
		hud = Singleton<HUD>.Instance;
	}

	/// <summary>
	/// True when the item is taken, false when the HUD shows no item of its type.
	/// </summary>
	protected virtual bool OnMouseUpEvent(RaycastHit2D hit)
	{
		interfaceItem = hud.InterfaceItemByType(interfaceItemType);
		if (interfaceItem == null)
		{
			return false;
		}

		Destroy(gameObject);
		hud.HideHint();

		InterfaceItemController controller = interfaceItem.GetComponent<InterfaceItemController>();
		controller.Counter--;
		if (controller.Counter == 0 && hud.IsStateComplete(interfaceItemType))
		{
			Singleton<GameStatesManager>.Instance.GoToNextGameState();
		}
		return true;
	}
}
