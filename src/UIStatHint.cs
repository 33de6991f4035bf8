using UnityEngine;
using OsirisNewDawn.Core;

/// <summary>
/// The below is a special implementation for our stats display
/// </summary>
public class UIStatHint : UIHint
{
	public int percentageBoost = 5;

	public string bonusMessage
	{
		get
		{
			// D2 pads to two digits, so the default 5 shows as "+05%".
			return OsirisNewDawnCore.Concat("Next Upgrade: <color=lime>+", percentageBoost.ToString("D2"), "%</color> ", title);
		}
	}
}
