using System.Text;

namespace OsirisNewDawn.Core
{
	/// <summary>
	/// The game's core helpers.
	/// </summary>
	public static class OsirisNewDawnCore
	{
		/// <summary>
		/// The parts written one after another; a null part adds nothing.
		/// </summary>
		public static string Concat(params object[] parts)
		{
			StringBuilder builder = new StringBuilder();
			if (parts != null)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					if (parts[i] != null)
					{
						builder.Append(parts[i]);
					}
				}
			}
			return builder.ToString();
		}
	}
}
