/*
 * Activity that edits an existing time report. After the form layout is set, build-up runs
 * Initialize, which reads a TimeReportNavParam from the launching Intent and loads the report
 * named by its work order and clocking sequences.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.TimeReport
{
    [Activity]
    public class EditTime : FormActivity<TimeReportFormData>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Form);

            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public async void Initialize(TimeReportFormData timeReportFormData)
        {
            this.FormData = timeReportFormData;

            // Get the sequence parameters
            var navParam = NavigationHelper.GetNavigationParameter<TimeReportNavParam>(this.Intent);

            // Without a parameter the form is left unloaded.
            if (navParam != null)
            {
                await this.FormData.LoadExistingTaskTimeReportAsync(navParam.MobileWorkOrderSeq, navParam.ClockingSeq);
            }
        }
    }
}
