using System.Globalization;

/// <summary>
/// How numbers are written in the interface. The class is global because its callers import no
/// namespace.
/// </summary>
public static class FloatExtensions
{
	/// <summary>
	/// A 0..1 fraction as a percentage with at most one decimal: 0.75f gives "75%", 1.205f gives
	/// "120.5%".
	/// </summary>
	public static string ToDisplayPercentage(this float value)
	{
		return (value * 100f).ToString("0.#", CultureInfo.InvariantCulture) + "%";
	}

	/// <summary>
	/// The number with at most two decimals and no trailing zeros: 2f gives "2", 2.5f gives "2.5".
	/// </summary>
	public static string ToDisplayFloatingPoint(this float value)
	{
		return value.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
