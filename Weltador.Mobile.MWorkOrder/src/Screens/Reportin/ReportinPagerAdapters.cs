/*
 * Feeds a view pager with one ReportInForm per EiFormData in FormDataList. Each page title is
 * "OBJECT" plus the one-based position. GetItem builds a form from the stored services, the shared
 * work task and the public navParam, and records it in currentFormData. navParam must be set
 * before pages are created, because each form reads its SelectedWorkTaskKey in OnCreate.
 */
#region Using section

using Android.Support.V4.App;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Data;
using WelriVio.Framework.UI;
using System.Collections.Generic;

#endregion Using section

namespace Weltador.Mobile.MWorkOrder.Screens.Reportin
{
    public class ReportinPagerAdapters : FragmentStatePagerAdapter
    {
        private IDataHandler _dataHandler;
        private WelriVio.Framework.Data.IUpdateHandler _updateHandler;
        private IUiController _uiController;
        private Core.Interfaces.IAppLookupService _appLookupService;
        private IUser _userInfo;
        private IExecutionInstanceHandler _executionInstanceHandler;
        /// <summary>
        /// Not set by the constructor; a null value here reaches each ReportInForm and fails in its
        /// OnCreate.
        /// </summary>
        public ExecutionInstancesNavParam navParam;
        public int currentPosition;
        /// <summary>
        /// Filled by GetItem. A state pager can call GetItem again for a position whose fragment
        /// was destroyed, so this list may hold several forms for one position and is not indexed
        /// by position.
        /// </summary>
        public List<ReportInForm> currentFormData;
        private WorkTask _wt;

        public ReportinPagerAdapters(FragmentManager fm, IDataHandler dataHandler, WelriVio.Framework.Data.IUpdateHandler updateHandler,
           IUiController uiController, Core.Interfaces.IAppLookupService appLookupService, IUser userInfo,
           IExecutionInstanceHandler executionInstanceHandler, WorkTask wt, List<EiFormData> formDataList)
           : base(fm)
        {
            _dataHandler = dataHandler;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _appLookupService = appLookupService;
            _userInfo = userInfo;
            FormDataList = formDataList;
            _executionInstanceHandler = executionInstanceHandler;
            _wt = wt;
            currentFormData = new List<ReportInForm>();
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Position 0 gives "OBJECT 1", position 2 gives "OBJECT 3".
            return new Java.Lang.String("OBJECT " + (position + 1));
        }

        public override int Count
        {
            get
            {
                // One page per form data entry; an empty list yields no pages.
                return this.FormDataList.Count;
            }
        }

        public List<EiFormData> FormDataList { get; internal set; }

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // Every page shares the same work task and services; only the form data differs by
            // position.
            ReportInForm reportInForm = new ReportInForm(navParam, FormDataList[position], _wt,
                                     _dataHandler, _updateHandler, _uiController, _appLookupService,
                                     _userInfo, _executionInstanceHandler);
            currentFormData.Add(reportInForm);
            return reportInForm;
        }
    }
}
