/*
 * Tab that shows the shared form layout and starts a blank time report for the work task chosen
 * before it. Build-up in OnCreate runs the injected Initialize, which stores the form data, turns
 * on reload after save, and loads a new report keyed by the task's MobileWorkOrderSeq.
 */
using System;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.TimeReport
{
    public class AddNewTimeReport : FormTab<TimeReportFormData>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Resolver.BuildUp(this);

        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.Form, container, false);
        }

        [InjectionMethod]
        public async void Initialize(TimeReportFormData timeReportFormData)
        {
            this.FormData = timeReportFormData;
            FormData.ReloadOnSave = true;

            //Get Navigation Params   
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(this.Arguments);

            // No null check here, so the tab needs an ExecutionInstancesNavParam in its Arguments.
            await this.FormData.LoadNewTaskTimeReportAsync(navParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
        }
    }
}
