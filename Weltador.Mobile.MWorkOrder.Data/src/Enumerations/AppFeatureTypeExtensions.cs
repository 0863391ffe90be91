/*
 * A switch gives each app feature type a display colour. Stock and StockMove share one colour, and
 * every feature not named in a case, including any member added later, gets the default branch's
 * colour.
 */
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
	public static class AppFeatureTypeExtensions
	{
		public static UmaColor ToUmaColor(this AppFeatureType featureType)
		{
			switch (featureType)
			{
				case AppFeatureType.Objects:
					return UmaColor.FromArgb(0xff, 0xc2, 0x00, 0x69);
				case AppFeatureType.Measurements:
					return UmaColor.FromArgb(0xff, 0xec, 0x67, 0x06);
				case AppFeatureType.PurchaseOrderReceipts:
					return UmaColor.FromArgb(0xff, 0x00, 0x87, 0xc1);
				case AppFeatureType.Stock:
				case AppFeatureType.StockMove:
					return UmaColor.FromArgb(0xff, 0x36, 0x9b, 0x30);
				case AppFeatureType.NewWorkOrder:
					return UmaColor.FromArgb(0xff, 0x96, 0xc0, 0x3a);
				case AppFeatureType.PoolTasks:
					return UmaColor.FromArgb(0xff, 0x5c, 0x7d, 0xa3);
				default:
					// The second component here is written in decimal, 135, while every other
					// component in this switch is written in hex.
					return UmaColor.FromArgb(0xff, 135, 0x3e, 0x8d);
			}
		}

	}
}
