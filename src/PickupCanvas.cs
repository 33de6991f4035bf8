/*
 * Shows an item's display name and description on a world-space label, skipping any unassigned
 * text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupCanvas : WorldSpaceUI 
{
	public Text title;
	public Text description;
	
	public void SetInfo(ItemInfo info)
	{
		if( title != null )
		{
			title.text = info.displayName;
		}
		
		if (description != null)
		{
			description.text = info.description;
		}
	}
}
