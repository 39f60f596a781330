/*
 * A collectable pearl that, once taken into a HUD slot, records the pickup in Persistent and sets
 * the flag on the character object directly.
 */
using UnityEngine;

public class Pearl15 : CollectedItemWithPivot 
{
	public GameObject chel12;
	
	protected override void Start()
    {
        base.Start();
    }
	
	protected override bool OnMouseUpEvent(RaycastHit2D hit)
    {
		interfaceItem = hud.InterfaceItemByType (interfaceItemType);
		
        // No matching HUD slot means the click is not handled and nothing is recorded.
        if (interfaceItem == null)
		{
            return false;
		}
        
        base.OnMouseUpEvent(hit);
        Debug.Log ("sdsdsd");
        Persistent.Set ("pearlCollected", "YES");
        chel12.GetComponent <Chel12> ().pearlCollected = true;
        return true;
    }
}
