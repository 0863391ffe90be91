/*
 * Enumerates break reasons; the last four members alias earlier values, so each compares equal to
 * its target.
 */
namespace WelriVio.Services.Comm.TouchApps
{
	public enum BrokenReason
	{
		RequiresActivation,
		RequiresInitialization,
		InvalidCredentials,
		Other,
		tokenRefreshError,
		ReinitializationRequired = RequiresInitialization,
		SchemaInvalid = RequiresInitialization,
		DeviceDeactivated = RequiresActivation,
		TermsNotClarified = RequiresActivation
	}
}
