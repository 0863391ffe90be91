/*
 * Adapts the framework UI controller to Android and serves lookups too. Form and summary layout
 * variant names come from LayoutVariantHelper by orientation. The summary designer runs as a
 * separate activity started from the current UmaActivity. Lookups are shown in a LookupDialog
 * through the registered DialogService, and the dialog's final state becomes a LookupResult. The
 * current activity always comes from the injected IActivityService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Helpers;
using WelriVio.UI.Model;
using WelriVio.UI.Services;
using System;
using Android.Content;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.Security;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Services
{
    using WelriVio.UI.Lists;

    class AppUiController : WelriVio.Framework.UI.UiController, ILookupService
    {
        /// <summary>
        /// Source of the current activity, which must be a UmaActivity for the designer to open.
        /// </summary>
        private IActivityService _activityService;

        public AppUiController(IUiMetaModel uiMetaModel, IRoamingProfile roamingProfile, IPermissions permissions, IActivityService activityService) :
            base(uiMetaModel, roamingProfile, permissions)
        {
            _activityService = activityService;
        }

        /// <summary>
        /// Passes the optional orientation, null included, straight to LayoutVariantHelper.
        /// </summary>
        protected override string GetFormLayoutVariant(Orientation? desiredOrientation = null)
        {
            return LayoutVariantHelper.GetFormLayoutVariant(desiredOrientation);
        }

        protected override string GetSummaryDefLayoutVariant(Orientation? desiredOrientation = null)
        {
            return LayoutVariantHelper.GetSummaryDefLayoutVariant(desiredOrientation);
        }

        /// <summary>The designer edits both variants and opens on the one the current orientation shows.</summary>
        protected override IEnumerable<string> GetDesignerLayoutVariants()
        {
            // Both names are built through the summary variant helper, landscape first and
            // portrait second.
            return new[] { GetSummaryDefLayoutVariant(Orientation.Landscape), GetSummaryDefLayoutVariant(Orientation.Portrait) };
        }

        /// <summary>
        /// The variants travel with the intent to SummaryDefDesignerDialog. The call returns true
        /// only when that activity finishes with Result.Ok, and any other result code gives false.
        /// It throws before starting anything if the current activity is not a UmaActivity.
        /// </summary>
        protected override async Task<bool> ShowSummaryDefDesigner(IEnumerable<SummaryDef> summaryDefVariants, IEnumerable<object> exampleItems)
        {
            var umaActivity = _activityService.CurrentActivity as UmaActivity;
            if (umaActivity == null)
            {
                throw new InvalidOperationException("Current activity must be a UmaActivity to open a DesignerDialog .");
            }
            var intent = new Intent(umaActivity, typeof(SummaryDefDesignerDialog));
            var result = await umaActivity.StartActivityForResultAsync(intent, summaryDefVariants);
            return result.ResultCode == global::Android.App.Result.Ok;
        }

        public async Task<LookupResult<T>> OpenLookup<T>(LookupRequest<T> request)
        {
            // The cast requires the concrete DialogService, because ShowDialogForResult is called
            // on that class rather than on the interface.
            var dialogService = Resolver.Resolve<WelriVio.UI.Services.IDialogService>() as WelriVio.UI.Dialogs.DialogService;
            if (dialogService == null) {
                throw new InvalidOperationException("There must be an instance of DialogService registerd to open lookup.");
            }
            // Captured inside the setup callback so the dialog's Cancelled flag and list data can
            // be read after the await returns.
            LookupDialog lookupDialog = null;
            await dialogService.ShowDialogForResult<LookupItem, LookupDialog>("lookupDialog", (dialog) =>
            {
                dialog.Request = request;
                dialog.SummaryDefController = this;
                lookupDialog = dialog;
            });
            // A cancelled dialog gives a canceled result. Otherwise the result is built from the
            // dialog's list data for type T.
            return lookupDialog.Cancelled ? LookupResult<T>.CreateCanceled() : lookupDialog.ListData.GetResult<T>();
        }
    }
}
