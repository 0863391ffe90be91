/*
 * Holds a row and column position, with a full-width flag that defaults to true.
 */
namespace WelriVio.Framework.UI.Elements
{
	public class ArrangeLocation
	{
		public int Row { get; set; }

		public int Column { get; set; }

		public bool FullWidth { get; set; } = true;
	}
}
