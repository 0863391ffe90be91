/*
 * Builds the app version string, adding ".Dev" for debug builds.
 */
namespace WelriVio.Framework
{
	using WelriVio.Utility;
	using System;

	public static class ITouchAppExtensions
	{
		public static string GetVersion(this ITouchApp touchApp)
		{
			return ApplicationInfo.Version + (touchApp.DebugBuild ? ".Dev" : String.Empty);
		}
	}
}
