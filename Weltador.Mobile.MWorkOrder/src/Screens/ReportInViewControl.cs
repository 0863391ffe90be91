/*
 * Runs a report-in wizard for one work task across four form-data steps shown one page at a time
 * in a pager. Dependency injection calls Initialize, which builds the ordered step list, loads the
 * task named by the navigation parameter, and gives both to the pager adapter. The user moves only
 * through the Previous and Next menu items, and Next validates and saves the current step before
 * moving on. On the last page a keep-or-return choice is stored on the work order, the task is
 * finished, the app returns to the execution instance list, and the changes are submitted.
 */
namespace Weltador.Mobile.MWorkOrder.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Android.Content;
    using Android.OS;
    using Android.Support.V7.App;
    using Android.Views;
    using Core.Forms.EiDetails;
    using Core.Interfaces;
    using Data;
    using Data.Enumerations;
    using Data.Interfaces;
    using Data.Models;
    using Data.NavParams;
    using WelriVio.Framework;
    using WelriVio.Framework.Data;
    using WelriVio.Framework.UI;
    using WelriVio.UI.Controls;
    using WelriVio.UI.Forms;
    using WelriVio.UI.Helpers;
    using NewWork;
    using Unity;
    using Reportin;
    using WelriVio.Utility;
    using Resource = Weltador.Mobile.MWorkOrder.Resource;

    [global::Android.App.Activity]
    public class ReportInViewControl : UmaActivity
    {
        /// <summary>
        /// The adapter's currentPosition is the only record of which step is shown; the menu
        /// handlers use it to index FormDataList and update it themselves after each SetCurrentItem
        /// call.
        /// </summary>
        private ReportinPagerAdapters mDemoCollectionPagerAdapter;
        private ViewPagerWithoutSwiping mViewPager;
        private ActionMenuItem _nextButton;
        private ActionMenuItem _previousButton;
        private IDataHandler _dataHandler;
        private IUpdateHandler _updateHandler;
        private IUiController _uiController;
        private IAppLookupService _appLookupService;
        private IUser _userInfo;
        private ISettings _settings;
        /// <summary>
        /// Ordered step handlers: report-in details, customer signature, engineer signature, then
        /// find/keep. Entry i serves pager page i, because the same list is passed to the adapter.
        /// </summary>
        private List<EiFormData> FormDataList;
        private IExecutionInstanceHandler _executionInstanceHandler;
        /// <summary>
        /// Loaded asynchronously in Initialize and later read by the dialog callbacks, which change
        /// its MobileWorkOrder and finish or remove it.
        /// </summary>
        private WorkTask _wt;
        public ExecutionInstancesNavParam EiParam { get; private set; }

        /// <summary>
        /// Called when the activity is first created
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state</param>
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.ViewContainerWithPager);
            // BuildUp runs the [InjectionMethod] Initialize, so the content view must already be
            // set here: Initialize looks up Resource.Id.pager in this layout.
            Resolver.BuildUp(this);

            // Keeps the window from resizing or panning when the soft keyboard opens over a form
            // page.
            this.Window.SetSoftInputMode(SoftInput.AdjustNothing);
        }

        /// <summary>
        /// Initializes the Activity using dependency injection
        /// </summary>
        /// <param name="dataHandler">Instance of the DataHandler</param>
        /// <param name="updateHandler">Instance of the UpdateHandler</param>
        /// <param name="uiController">Instance of the UiController</param>
        /// <param name="appLookupService">Instance of the AppLookupService</param>
        [InjectionMethod]
        public async void Initialize(IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController, IAppLookupService appLookupService,
             IUser userInfo, IExecutionInstanceHandler executionInstanceHandler, ISettings settings)
        {
            _dataHandler = dataHandler;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _appLookupService = appLookupService;
            _userInfo = userInfo;
            _executionInstanceHandler = executionInstanceHandler;
            _settings = settings;
            // The order of these Add calls fixes the page order and the index that
            // OnOptionsItemSelectedAsync uses.
            FormDataList = new List<EiFormData>();
            FormDataList.Add(new ReportInFormData(dataHandler, updateHandler, uiController, appLookupService));
            FormDataList.Add(new CustomerSignatureFormData(dataHandler, updateHandler, uiController, userInfo));
            FormDataList.Add(new EngineerSignatureFormData(dataHandler, updateHandler, uiController, userInfo));
            FormDataList.Add(new ReportInFindKeepFormData(dataHandler, updateHandler, uiController, _executionInstanceHandler, settings));
            
            EiParam = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
            // Everything after this await runs only once the work task has loaded, which can be
            // after OnCreate has already returned. Until then the pager has no adapter.
            _wt = await _dataHandler.GetWorkTaskDetailsAsync(EiParam.SelectedWorkTaskKey.MobileWorkOrderSeq);
            var _param  = NavigationHelper.GetNavigationParameter<ExecutionInstancesNavParam>(Intent);
           
            // The adapter receives the same FormDataList instances, so a page and its
            // validate/save handler share one object.
            mDemoCollectionPagerAdapter = new ReportinPagerAdapters(SupportFragmentManager, _dataHandler, _updateHandler, _uiController, _appLookupService, _userInfo, _executionInstanceHandler,_wt,FormDataList);
            mDemoCollectionPagerAdapter.navParam = _param;

            mViewPager = this.FindViewById<ViewPagerWithoutSwiping>(Resource.Id.pager);
            mViewPager.Adapter = mDemoCollectionPagerAdapter;
            
        }

        /// <summary>
        /// Setup the menu items
        /// </summary>
        /// <param name="menu">The context action bar menu</param>
        /// <returns>True if op creation was successful, false otherwise</returns>
        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            // Both items are shown as actions at all times. Their Text is localised, and the
            // ItemId is what the selection handler switches on.
            this._nextButton = new ActionMenuItem("Next", Resource.Id.NextButton);
            this._nextButton.Text = Localisation.Properties.Resources.Next;
            this._nextButton.ShowAsAction = ShowAsAction.Always;

            this._previousButton = new ActionMenuItem("Previous", Resource.Id.PreviousButton);
            this._previousButton.Text = Localisation.Properties.Resources.Previous;
            this._previousButton.ShowAsAction = ShowAsAction.Always;

            menu.Add(this._previousButton);
            menu.Add(this._nextButton);
            return true;
        }

        /// <summary>
        /// Event triggered when a menu item is selected
        /// </summary>
        /// <param name="item">The menu item selected</param>
        /// <returns>True if the selection has been handled, false otherwise</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The async handler is started but not awaited, so true is returned at once while
            // validation, saving and the dialogs run afterwards.
            this.OnOptionsItemSelectedAsync(item); 
            return true;
        }

        public async Task<bool> OnOptionsItemSelectedAsync(IMenuItem item)
        {
            // This is the step shown before any move, and it is the one Next validates and saves.
            var CurrentFormData = FormDataList[mDemoCollectionPagerAdapter.currentPosition];
            switch (item.ItemId)
            {
                case Resource.Id.PreviousButton:
                    // Previous does no validation or saving. At position 0 it does nothing.
                    if (mDemoCollectionPagerAdapter.currentPosition - 1 >= 0)
                    {
                        mViewPager.SetCurrentItem((mDemoCollectionPagerAdapter.currentPosition - 1), true);
                        mDemoCollectionPagerAdapter.currentPosition -= 1;
                    }
                    break;

                case Resource.Id.NextButton:
                    // For example, with Count 4 and position 2, 2+1 < 4, so a valid step is saved
                    // and the pager moves to 3. At position 3 this branch is skipped.
                    if (mDemoCollectionPagerAdapter.currentPosition + 1 < mDemoCollectionPagerAdapter.Count)
                    {
                        var result = await CurrentFormData.ValidateAsync();
                        // If validation fails, nothing is saved and the position stays where it
                        // is.
                        if (result == true)
                        {
                            await CurrentFormData.SaveChangesAsync();
                            mViewPager.SetCurrentItem((mDemoCollectionPagerAdapter.currentPosition + 1), true);
                            mDemoCollectionPagerAdapter.currentPosition += 1;
                        }
                    }

                    // This check runs after any move, so arriving at the last page through Next
                    // raises the dialogs at once. Pressing Next again on the last page raises them
                    // again.
                    if (mDemoCollectionPagerAdapter.currentPosition == (mDemoCollectionPagerAdapter.Count-1))
                    {
                        // The as cast yields null for any other step type, so the pool dialog
                        // appears only when the last step is find/keep and it reports IsPoolKeep.
                        var findKeepFormData = FormDataList[mDemoCollectionPagerAdapter.currentPosition] as ReportInFindKeepFormData;
                        if (findKeepFormData !=null && findKeepFormData.IsPoolKeep) 
                        {
                            var poolWarningAlertDialogBuilder = new AlertDialog.Builder(this);
                            poolWarningAlertDialogBuilder.SetTitle(Localisation.Properties.Resources.KeepOrReturn);
                            poolWarningAlertDialogBuilder.SetPositiveButton(Localisation.Properties.Resources.Yes, RemovePoolWorkOrder);
                            poolWarningAlertDialogBuilder.SetNegativeButton(Localisation.Properties.Resources.No, KeepPoolWorkOrder);
                            poolWarningAlertDialogBuilder.Show();
                        }
                        // This keep-or-return dialog is built and shown whether or not the pool
                        // dialog was shown.
                        var alertDialogBuilder = new AlertDialog.Builder(this);
                        alertDialogBuilder.SetTitle(Localisation.Properties.Resources.KeepOrReturn);
                        alertDialogBuilder.SetPositiveButton(Localisation.Properties.Resources.Return, ReturnWorkOrder);
                        alertDialogBuilder.SetNegativeButton(Localisation.Properties.Resources.Keep, KeepWorkOrder);
                        alertDialogBuilder.Show();
                    }
                    break;
            }

            return true;

        }

        /// <summary>
        /// The pool dialog's Yes removes the pool task for this work order through the execution
        /// instance handler. It does not finish the task.
        /// </summary>
        private void RemovePoolWorkOrder(object sender, DialogClickEventArgs e)
        {
            _executionInstanceHandler.RemovePoolTask(_wt.MobileWorkOrder);
        }

        /// <summary>
        /// The pool dialog's No changes nothing and only closes the dialog.
        /// </summary>
        private void KeepPoolWorkOrder(object sender, DialogClickEventArgs e)
        {
        }
        private void KeepWorkOrder(object sender, DialogClickEventArgs e)
        {
            // The choice is stored on the work order before completeWorkTask finishes the task, so
            // the finish transition sees it.
            _wt.MobileWorkOrder.KeepReturn = MobileKeepReturn.Keep;
            completeWorkTask();
        }
        private void ReturnWorkOrder(object sender, DialogClickEventArgs e)
        {
            // This is the same path as KeepWorkOrder, except the work order is marked Return.
            _wt.MobileWorkOrder.KeepReturn = MobileKeepReturn.Return;
            completeWorkTask();

        }

        /// <summary>
        /// Completes the task in four awaited steps: a workflow check, the finish transition,
        /// navigation back to the list, and then submission of pending changes.
        /// </summary>
        private async void completeWorkTask()
        { 

            // Asks the workflow whether the AUTO_TIME_RECORDS action is allowed for this task. The
            // answer is passed as the last argument to the transition.
            var AutoTimeFlag = await _dataHandler.IsActionAllowedByWorkflow(_wt, "AUTO_TIME_RECORDS");
            await _executionInstanceHandler.TransitionWorkTaskAsync(_wt.MobileWorkOrder.MobileWorkOrderSeq, new ExecutionInstanceTransitionOptions() { Transition = ExecutionInstanceTransition.Finish }, false, AutoTimeFlag);

            var intent = new Intent(global::Android.App.Application.Context, typeof(Screens.EiDetails.ExecutionInstanceList));
            // ClearTop brings an existing list activity to the front and closes the activities
            // above it, including this wizard.
            intent.SetFlags(ActivityFlags.ClearTop);

            await this.StartActivityForResultAsync(intent);
            // Pending changes are submitted only after the navigation call has completed.
            await this._updateHandler.SubmitChangesAsync();
        }
    }
}
