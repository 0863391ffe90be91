using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
	/// <summary>
	/// Payload type does not derive from EventArgs, which PubSubEvent does not need.
	/// </summary>
	public class LocationEvent: PubSubEvent<LocationEventArgs>
	{

	}
	
	/// <summary>
	/// Latitude and Longitude are nullable, so a position with no coordinates can still be
	/// published.
	/// </summary>
	public class LocationEventArgs
	{
		public double? Latitude { get; private set; }
		public double? Longitude { get; private set; }
		public string SourceType {get; private set; }
		/// <summary>
		/// Chains to the coordinate constructor first, then sets the source. The two-argument form
		/// leaves SourceType null.
		/// </summary>
		public LocationEventArgs(string sourceType, double? latitude, double? longitude) : this(latitude, longitude) {
			this.SourceType = sourceType;
		}
		/// <summary>
		/// A location given only by its source, such as an address, with no coordinates.
		/// </summary>
		public LocationEventArgs(string sourceType) : this(sourceType, null, null) {
		}
		public LocationEventArgs(double? latitude, double? longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}	
	}

}
