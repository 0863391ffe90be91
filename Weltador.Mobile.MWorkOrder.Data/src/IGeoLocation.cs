/*
 * Exposes nullable latitude and longitude values alongside a separate HasLatLng flag.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
	public interface IGeoLocation
	{
		Boolean HasLatLng { get; }
		Double? Latitude { get; }
		Double? Longitude { get; }
	}

}
