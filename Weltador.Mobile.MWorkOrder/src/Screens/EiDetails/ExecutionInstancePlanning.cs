/*
 * Shows planning form data for either an execution instance or a pool task. OnCreate sets the
 * layout and calls Resolver.BuildUp, which fills the data handler through the injection method.
 * Only on a fresh start does it resolve a new form data object and load it from the intent's
 * navigation parameters; a restored screen keeps the form data it already had.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
    [Activity]
    public class ExecutionInstancePlanning : FormActivity<PlanningFormData>
    {
        public IDataHandler _dataHandler { get; private set; }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_execution_instance_planning);
            // This must run before LoadData, because the pool-task branch reads _dataHandler and
            // the injection method is what sets it.
            Resolver.BuildUp(this);
            if (!RestoredFormData)
            {
                FormData = Resolver.Resolve<PlanningFormData>();
                LoadData();
            }
        }

        [InjectionMethod]
        public void Initialize(IDataHandler dataHandler)
        {
            _dataHandler = dataHandler;
        }

        /// <summary>
        /// Because this is async void, OnCreate cannot await it, so loading finishes after OnCreate
        /// has returned.
        /// </summary>
        private async void LoadData()
        {
            var navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
            var taskParam = NavigationHelper.GetNavigationParameter<TaskNavParam>(Intent);
            var workTaskKey = navParam?.SelectedWorkTaskKey;
            // The execution instance path is taken only when the key carries an
            // ExecutionInstanceSeq. Otherwise a task parameter, if present, is used instead, and
            // with neither parameter nothing is loaded.
            if (workTaskKey != null && workTaskKey.ExecutionInstanceSeq != null)
            {
                await FormData.LoadExecutionInstanceAsync(workTaskKey.MobileWorkOrderSeq);
            }
            else if(taskParam != null)
            {
                // Fetches the pool task by work order number and task sequence, then loads the
                // form using the keys found on that task.
                var task = await _dataHandler.GetPoolTask(taskParam.WoNo, taskParam.TaskSeq);
                await FormData.LoadTaskAsync(task.MobileWorkOrder.MobileWorkOrderSeq, task.JtTask.TaskSeq);
            }
        }
    }
}
