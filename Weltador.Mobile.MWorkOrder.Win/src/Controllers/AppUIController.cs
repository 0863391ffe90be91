/*
 * Adapts the framework's UiController to the app's detail, summary-definition, lookup and form
 * interfaces by forwarding each call to an inherited member or a framework dialog, with this
 * controller passed as context. A detail layout is a summary definition here, so GetDetail and
 * OpenDetailDesigner go straight to the base summary-def members.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.Security;
using WelriVio.Framework.UI;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Model;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Win.Controllers
{
	public class AppUIController : UiController, IDetailController, ISummaryDefController, ILookupService, IFormController
	{
		IAppPermissions _appPermissions;

		public AppUIController(IUiMetaModel uiMetaModel, IRoamingProfile roamingProfile, IPermissions permissions, IAppPermissions appPermissions) : base(uiMetaModel, roamingProfile, permissions)
		{
			_appPermissions = appPermissions;
		}

		public SummaryDef GetDetail(Type type, string layoutName = null)
		{
			return base.GetSummaryDef(type, layoutName);
		}

		public Task<bool> OpenDetailDesigner(Type type, string layoutName = null, IEnumerable<Object> exampleItems = null)
		{
			return OpenSummaryDefDesigner(type, layoutName, exampleItems);
		}

		/// <summary>
		/// Supplies the designer dialog that shows the summary-definition variants against the
		/// example items; its task completes with the dialog's result.
		/// </summary>
		protected override Task<bool> ShowSummaryDefDesigner(IEnumerable<SummaryDef> summaryDefVariants, IEnumerable<object> exampleItems)
		{
			return SummaryDefDesignerDialog.ShowAsync(this, summaryDefVariants, exampleItems);
		}

		public Task<LookupResult<T>> OpenLookup<T>(LookupRequest<T> request)
		{
			// Hands this controller to the lookup dialog together with the request.
			return WelriVio.UI.Dialogs.LookupDialog.ShowAsync(request, this);
		}
	}
}
