/// <summary>
/// Something whose colours the player can choose from the faction's palette (the customization
/// menu). The colours are palette indices.
/// </summary>
public interface ICustomizable
{
	int primaryColor { get; }

	int secondaryColor { get; }

	int detailColor { get; }

	/// <summary>
	/// Applies the chosen colour to the slot the packet names.
	/// </summary>
	void SetColor(ColorPacket colorPkt);
}
