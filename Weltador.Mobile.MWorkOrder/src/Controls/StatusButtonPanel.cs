/*
 * A header panel of workflow transition buttons for one work task. LoadActions stores the task and
 * asks the execution instance handler for its selectable transitions, which become the buttons,
 * with a panel colour that reflects the task's state. Pressing a button runs OnButtonSelected: it
 * prepares and performs the transition, reloads the task by its key, and applies workflow rules
 * for completion and new assignments. It then either returns to the list screen or reloads the
 * buttons, and in both cases broadcasts a WorkTaskChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Graphics.Drawables;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.UI.Services;
using Android.Support.V7.Widget;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Core;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics;
using Unity;
using WelriVio.UI.Controls;
using WelriVio.Framework;
using WelriVio.Utility;
using WelriVio.UI;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Prism.Events;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public class StatusButtonPanel : HeaderButtonPanel<ExecutionInstanceTransition>
    {
        #region Private Members
        Context _context;

        IUser _userInfo;
        
        IExecutionInstanceHandler _executionInstanceHandler;

        INavigationService _navigationService;

        IDataHandler _dataHandler;

        IEventAggregator _eventAggregator;
        
        IEnumerable<ExecutionInstanceTransition> _transitionStates;

        WorkTask _workTask;

        ExecutionInstanceTransition _previousSelectedAction;

        /// <summary>
        /// Guards against running the same transition twice in a row. It is set when a transition
        /// starts, and cleared only when a transition fails or LoadActions rebuilds the panel.
        /// </summary>
        volatile bool _onChangeButtonCalledOnce = false;
        #endregion Private Members

        #region Constructor

        public StatusButtonPanel(Context context)
            : base(context)
        {
            _context = context;
           // Initialize carries Unity's InjectionMethod attribute, so this BuildUp call is what
           // fills the service fields. They stay null until this call has run.
           Resolver.BuildUp(this);
            Actions = new List<ExecutionInstanceTransition>();
        }
        
        [InjectionMethod]
        public void Initialize(IDataHandler dataHandler, IExecutionInstanceHandler eiHandler, IUser userInfo, INavigationService navigationService, IEventAggregator eventAggregator)
        {
            _userInfo = userInfo;
            _executionInstanceHandler = eiHandler;
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// GetPanelDetails runs first so that Actions is refreshed before the base panel gets the
        /// fixed order of eleven priority transitions and a limit of three buttons per row.
        /// </summary>
        public async Task LoadActions(WorkTask wt)
        {
            _workTask = wt;
            // A new task starts with a cleared guard, so its first button press is never blocked.
            _onChangeButtonCalledOnce = false;
            await GetPanelDetails();
            PriorityActions = new Collection<ExecutionInstanceTransition>{ 
                ExecutionInstanceTransition.AssignToMe,
                ExecutionInstanceTransition.Start,
                ExecutionInstanceTransition.Resume,
                ExecutionInstanceTransition.Complete,
                ExecutionInstanceTransition.NewWorkAssignment,
                ExecutionInstanceTransition.Report,
                ExecutionInstanceTransition.ReadyToApprove,
                ExecutionInstanceTransition.Reject,
                ExecutionInstanceTransition.Pause,
                ExecutionInstanceTransition.Unassign,
                ExecutionInstanceTransition.Return
            };

            MaxItemsPerRow = 3;
        }

        #endregion Public Methods

        #region Protected Methods

        protected override string ActionStringGenerator(ExecutionInstanceTransition action)
        {
            // The labels depend on the execution instance's current state, which is passed as null
            // when either the task or its instance is missing.
            return action.ToLocalisedString(_workTask?.JtExecutionInstance?.Objstate);
        }

        protected async override Task GetPanelDetails()
        {
            // With no task, the panel is shown gray with no buttons, and the handler is never
            // called.
            if (_workTask == null)
            {
                BackgroundUmaColor = UmaColors.Gray;
                Actions = new List<ExecutionInstanceTransition>();
                return;
            }

            _transitionStates = await _executionInstanceHandler.GetSelectableTransitionsAsync(_workTask);
            // The panel colour comes from the assigned flag, the to-plan flag and the instance
            // state.
            BackgroundUmaColor = ExecutionInstanceHelper.GetExecutionInstanceStateColor(_workTask.IsAssigned, _workTask.IsToPlan, _workTask.JtExecutionInstance?.Objstate);

            Actions = _transitionStates;
        }

        protected async override Task<HeaderButtonPanel<ExecutionInstanceTransition>.ButtonSelectedResult> OnButtonSelected(ExecutionInstanceTransition selectedTransition)
        {
            // If the same transition is pressed again after one has already started, it is
            // cancelled at once without calling any handler. A different transition is still let
            // through.
            if (_onChangeButtonCalledOnce && _previousSelectedAction == selectedTransition) { return ButtonSelectedResult.NavigationCancelled; }
            _onChangeButtonCalledOnce = true;
            _previousSelectedAction = selectedTransition;
            // The pool task is prepared before the transition is performed, and the prepared task
            // replaces the stored one.
            _workTask = await _executionInstanceHandler.PreparePoolTask(selectedTransition, _workTask);

            var options = new ExecutionInstanceTransitionOptions() { Transition = selectedTransition };
            _previousSelectedAction = selectedTransition;
            
            // The AUTO_TIME_RECORDS workflow permission is passed to the transition call as its
            // last argument.
            var autoRecordTime = await _dataHandler.IsActionAllowedByWorkflow(_workTask, "AUTO_TIME_RECORDS");

            var isTransitionSuccessfull = await _executionInstanceHandler.TransitionWorkTaskAsync(_workTask, options, false, autoRecordTime);

            if (!isTransitionSuccessfull)
            {
                // A failed transition clears the guard so that the same button can be tried again.
                _onChangeButtonCalledOnce = false;
                return ButtonSelectedResult.NavigationCancelled;
            }
            // The key is taken once, after the transition succeeds. It is used to reload the task
            // twice and to fill in the change event.
            var WorkTasKey = _workTask.ToKey();

            _workTask = await _executionInstanceHandler.GetWorkTaskByKey(WorkTasKey);

            if (selectedTransition == ExecutionInstanceTransition.Complete)
            {
                // On Complete, unless the workflow allows keeping the work assignment, the mobile
                // work order is changed as on a return. The screen then goes to the list root if
                // the task is marked returned.
                var isAllowedKeepWAAfterReport = await _dataHandler.IsActionAllowedByWorkflow(_workTask, "KEEP_WA_AFTER_COMPLETION");

                if(!isAllowedKeepWAAfterReport)
                   await _executionInstanceHandler.ChangeMobileWorkOrderOnReturn(_workTask, true, false, false);

                //Navigating to main page if workAssignment is returned or reported or WO moved to pool
                if (_workTask.IsReturned)
                {
                    _navigationService.NavigateToRoot<ExecutionInstanceList>();
                }
            }

            // NewWorkAssignment leads to the list root only when the workflow does not allow
            // NEW_WORK_ASSIGNMENT. Every other transition takes the else branch, which reloads the
            // task and rebuilds the buttons.
            bool isNavigationToRootRequired = selectedTransition == ExecutionInstanceTransition.NewWorkAssignment;

            if (isNavigationToRootRequired)
            {
                var isAllowedCreateNewWorkTask = await _dataHandler.IsActionAllowedByWorkflow(_workTask, "NEW_WORK_ASSIGNMENT");

                isNavigationToRootRequired = !isAllowedCreateNewWorkTask;
            }

            if (isNavigationToRootRequired)
            {
                _navigationService.NavigateToRoot<ExecutionInstanceList>();
            }
            else
            {
                _workTask = await _executionInstanceHandler.GetWorkTaskByKey(WorkTasKey);

                await LoadActions(_workTask);
            }

            //Refresh the In memory Execution instance 
            _eventAggregator.GetEvent<WorkTaskChangedEvent>().Publish(new WorkTaskChangedEventArgs(ExecutionInstanceChangeType.State, WorkTasKey.ExecutionInstanceSeq, WorkTasKey.TaskSeq, WorkTasKey.MobileWorkOrderSeq, WorkTasKey.WoNo));

            return ButtonSelectedResult.NavigationCompleted;
        }

        protected override void ButtonColorizer(AndroidX.AppCompat.Widget.AppCompatButton button, ExecutionInstanceTransition action)
        {
            UmaColor colour = ExecutionInstanceHelper.GetExecutionInstanceTransitionColor(action);
            var helper = new PanelViewButtonHandling();
            // Each button gets a rounded background in its transition's colour, and its text uses
            // that colour's foreground counterpart.
            var drawable = helper.GenerateBackgroundForButton(colour, helper.GetCornersForRounding());
            button.Background = drawable;
            button.SetTextColor(colour.ToForegroundColor().ToUIColor());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion Protected Methods
    }
}
