using System;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Services;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.ExecutionStates
{
    /// <summary>
    /// Helpers shared by the execution states for the new-work prompt, navigation and error alerts;
    /// every service is fetched from Resolver at call time.
    /// </summary>
    public static class CommonStateMethods
    {
        /// <summary>
        /// It will be ask to create new WA/SWA/NEW WORK.
        /// </summary>
        /// <param name="state">Current execution state</param>
        /// <param name="workTask">WorkTask</param>
        /// <param name="allowReturnToList">Is it allow return to instance list</param>
        /// <returns>Empty Task</returns>
        public static async Task AskToCreateNewWorkAssignment(this EiStateBase state, WorkTask workTask, bool allowReturnToList = true)
        {
            var dialog = Resolver.Resolve<IDialogService>();

            string[] buttonLabels = { Resources.Yes, Resources.No };

            int answer = await dialog.ShowAsync(Resources.NewWorkAssignment,
                Resources.AskToCreateNewWorkAssignment, buttonLabels, false);

            // Index 1 is the "No" button. On a cancelled or resigned instance the list is opened
            // here, and the back/list step below can then also run.
            if (answer == 1)
            {
                if (state.CurrentState == JtExecutionInstanceStates.Cancelled || state.CurrentState == JtExecutionInstanceStates.Incompleted)
                {
                    NavigateToExecutionList();
                }
            }

            // Index 0 is the "Yes" button: go to new work and skip the return-to-list step.
            if (answer == 0)
            {
                NavigateToNewWork(workTask);
                return;
            }

            //Should navigate to execution list?
            if (allowReturnToList)
            {
                // Reached for "No" and for any other answer the dialog returns. Going back is
                // preferred so the previous page stays, and the list is opened only when the back
                // stack is empty.
                var appNav = Resolver.Resolve<IAppNavigationService>();

                if (appNav.CanGoBack()) appNav.GoBack();
                else appNav.NavigateToExecutionInstanceList(null);
            }
        }

        /// <summary>
        /// Navigates to new work page
        /// </summary>
        /// <param name="workTask">WorkTask</param>
        public static void NavigateToNewWork(WorkTask workTask)
        {
            Resolver.Resolve<IAppNavigationService>().NavigateToNewWork(NewWorkNavParam.FromExecutionInstance(workTask, NewWorkNavParam.NewWorkType.WorkAssignment));
        }

        /// <summary>
        /// Navigates to execution instance list
        /// </summary>
        public static void NavigateToExecutionList()
        {
            Resolver.Resolve<IAppNavigationService>().NavigateToExecutionInstanceList();
        }

        /// <summary>
        /// Shows an error dialog
        /// </summary>
        /// <param name="localizedString">String to be shown in the dialog</param>
        public static async void ShowErrorDialog(string localizedString)
        {
            // Async void, so callers cannot await the alert, and an exception thrown here is not
            // returned to them.
            await Resolver.Resolve<IDialogService>().Alert(Resources.Error, localizedString, false);
        }
    }
}
