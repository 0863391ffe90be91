// Stand-in for Android.Locations: the location manager of a device whose GPS is switched on.
namespace Android.Locations
{
	public class LocationManager : Java.Lang.Object
	{
		internal static readonly LocationManager Instance = new LocationManager();

		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";

		public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider;
	}
}
