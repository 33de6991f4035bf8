namespace OsirisNewDawn.Core
{
	/// <summary>
	/// String helpers for the files that import the game's core namespace.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// The text followed by the value: "Avatar ".Concat(7) gives "Avatar 7". A null value adds
		/// nothing.
		/// </summary>
		public static string Concat(this string text, object value)
		{
			return OsirisNewDawnCore.Concat(text, value);
		}
	}
}
