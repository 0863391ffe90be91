/*
 * Shows a report-in form for an execution instance or a pool task, filled from navigation
 * parameters in the launching intent. OnCreate sets the layout, runs dependency injection (which
 * stores the data handler through Initialize) and resolves a new form unless one was restored.
 * OnStart reloads the form whenever it has no unsaved changes. LoadData checks the execution
 * instance key first and falls back to the task parameter.
 */
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using ReportInFormData = Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails.ReportInFormData;
using Res = Weltador.Mobile.MWorkOrder.Resource;

namespace Weltador.Mobile.MWorkOrder.Screens.EiDetails
{
  [Activity]
  public class ExecutionInstanceReportIn : FormActivity<ReportInFormData>
  {
    public IDataHandler _dataHandler { get; private set; }

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SetContentView(Res.Layout.execution_instance_edit_form);
      // This must run before OnStart, because LoadData's task branch reads _dataHandler.
      Resolver.BuildUp(this);
      // Form data retained across a configuration change is kept as it is.
      if (!RestoredFormData)
        FormData = Resolver.Resolve<ReportInFormData>();
    }

    [Unity.InjectionMethod]
    public void Initialize(IDataHandler dataHandler)
    {
      _dataHandler = dataHandler;
    }

    protected override void OnStart()
    {
      base.OnStart();
      // Runs on every start, so the form is reloaded each time the screen becomes visible again,
      // not only on first creation, unless it holds unsaved changes.
      if (!FormData.HasChanges)
        LoadData();
    }

    private async void LoadData()
    {
      ExecutionInstancesNavParam navParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
      TaskNavParam tnavParam = NavigationHelper.GetNavigationParameter<TaskNavParam>(Intent);
      WorkTaskKey workTaskKey = navParam?.SelectedWorkTaskKey;

      // A key that has no ExecutionInstanceSeq falls through to the task branch. If neither
      // parameter applies, nothing is loaded.
      if (workTaskKey != null && workTaskKey.ExecutionInstanceSeq != null)
      {
        await FormData.LoadExecutionInstanceAsync(workTaskKey.MobileWorkOrderSeq);
      }
      else if (tnavParam != null)
      {
        // The pool task is looked up by work order number and task sequence. The form is then
        // loaded with the sequences held on the returned task.
        PoolTask task = await _dataHandler.GetPoolTask(tnavParam.WoNo, tnavParam.TaskSeq);
        await FormData.LoadTaskAsync(task.MobileWorkOrder.MobileWorkOrderSeq, task.JtTask.TaskSeq);
      }
    }
  }
}
