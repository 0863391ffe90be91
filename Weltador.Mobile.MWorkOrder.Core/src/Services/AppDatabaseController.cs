/*
 * Binds the generic DatabaseController to the app's AppsDataContext. The base class calls these
 * overrides to get the app and schema versions, to build a context over a DbInternal, and to find
 * the enum override type.
 */
using JetBrains.Annotations;

using System;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Database;
using Unity;

using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
	[UsedImplicitly]
	public class AppDatabaseController : DatabaseController<AppsDataContext>, IAppDatabaseController
	{
		public AppDatabaseController(ILogger logger, IModelDisplayNameProvider modelDisplayNameProvider)
			: base(logger, modelDisplayNameProvider)
		{
		}

		protected override string GetAppVersion()
		{
			return ApplicationInfo.Version;
		}

		protected override string GetSchemaVersion()
		{
			// The concatenation yields the string "4.10.1".
			return "4.10." + 1;
		}

		protected override AppsDataContext OnCreateDataContext(DbInternal dbInternal)
		{
			return new AppsDataContext(dbInternal);
		}

		protected override Type GetEnumAttributeClassType()
		{
			return typeof (AppsEnumOverrides);
		}

		/// <summary>
		/// This explicit interface member lets callers that hold IAppsDataContextProvider reach the
		/// base CreateDataContext.
		/// </summary>
		AppsDataContext IAppsDataContextProvider.CreateDataContext()
		{
			return CreateDataContext();
		}
	}
}
