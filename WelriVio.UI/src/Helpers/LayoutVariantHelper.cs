/*
 * Picks a layout variant name from screen orientation: landscape gives "Regular", any other
 * orientation gives "Compact".
 */
using WelriVio.Utility;

namespace WelriVio.UI.Helpers
{
	public class LayoutVariantHelper
	{
		public static string GetFormLayoutVariant(Orientation? desiredOrientation = null)
		{
			string layoutVariant = "Compact";

			Orientation currentOrientation = DeviceInfo.Orientation;
			// A non-null argument takes precedence over the device's current orientation.
			if (desiredOrientation != null)
				currentOrientation = desiredOrientation.Value;

			if (currentOrientation == Orientation.Landscape)
				layoutVariant = "Regular";

			return layoutVariant;
		}

		public static string GetSummaryDefLayoutVariant(Orientation? desiredOrientation = null) => GetFormLayoutVariant(desiredOrientation);
	}
}
