/*
 * Holds compile-time switches, every boolean set to false, and two default address strings. Const
 * values are copied into each calling assembly when it is built, so an edit here takes effect only
 * after those callers are rebuilt.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	// This class contains configuration variables used only for development purpose.
	public static class DevConfig
	{
		public const bool DevMode = false;

		public const bool ForceTryMeMode = false;

		public const bool ForceOffline = false;

		public const bool AutoSetCredentials = false;

		public const string DefaultServiceUrl = "https://app-server.example/";

		public const string DefaultSystemId = "dev-system.example";

		public const bool AllowAllPermissions = false;

		public const bool AllowExport = false;

		public const bool ShowDebugDisplay = false;
	}
}
