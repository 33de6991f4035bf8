/*
 * Swatch button that shows a faction color from AvatarColors. When a color is chosen, it sends
 * that color to the object being customized as a ColorPacket tagged with its ColorType and index.
 */
using UnityEngine;
using UnityEngine.UI;
using OsirisNewDawn.Core;

public class ColorPacket
{
	public ColorType colorType;
	public int id;
	public Color color;
	public ColorPacket(ColorType colorType, int id, Color color)
	{
		this.colorType = colorType;
		this.id = id;
		this.color = color;
	}
};

public class UIColorSwatchButton : MonoBehaviour
{
	public ICustomizable customizableObj;

	[Header("Type")]
	public bool useProceduralSwatch;

	[Header("Design")]
	public ColorType colorType;
	public AvatarFaction faction;

	[Header("Procedural")]
	public Color baseColor;

	public void Initialize(ICustomizable customizableObj, AvatarFaction faction, int id)
	{
		this.customizableObj = customizableObj;
		Initialize(faction, id);
	}

	public void Initialize(AvatarFaction faction, int id)
	{
		this.faction = faction;
		GetComponent<Image>().color = AvatarColors.Get(colorType, faction, id);
	}

	/// <summary>
	/// customizableObj is set only by the three-argument Initialize; the two-argument one leaves
	/// the earlier value in place.
	/// </summary>
	public void SetColor(int i, Color newColor)
	{
		GetComponent<Image>().color = newColor;
		customizableObj.SetColor(new ColorPacket(colorType, i, newColor));
	}
}
