using System;
using Weltador.Cloud.Client;
using WelriVio.Metadata;
using WelriVio.AppData;

namespace WelriVio.Comm.TouchApps
{
	/// <summary>
	/// WeltadorConnection class defines the protocol extensions required to connect to WELTADOR Cloud using the default REST client.
	/// </summary>
	/// <remarks>Use this interface when creating the WeltadorClient to get the benefits of an extended client.</remarks>
	public interface IWeltadorConnection : IDisposable
	{
		/// <summary>
		/// TouchApps communication layer
		/// </summary>
		TouchAppsComms TouchAppsComms { get; }
	}
}
