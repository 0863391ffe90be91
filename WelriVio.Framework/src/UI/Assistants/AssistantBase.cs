/*
 * Provides the shared state and events of a multi-step assistant page. The step position and the
 * dirty, modified and valid flags are not held in fields but read and written through
 * Data.ViewState under keys prefixed with the assistant's Name, so Data must be set before any of
 * them is used and assistants with different names keep separate entries. Derived assistants set
 * Data, Commands, the step definitions and Result, and call OnStepsLoaded and OnClosed to raise
 * the matching events.
 */
using System;
using System.Linq;
using Prism.Events;
using WelriVio.AppData.Execution;
using WelriVio.Comm.TouchApps;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Commands;
using WelriVio.Framework.UI.Elements;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Assistants
{
    /// <summary>
    /// Base class for assistants (Wizards).
    /// </summary>
    public abstract class AssistantBase : PageBase
    {
        #region Class construction

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="eventAggregator">The container's event aggregator.</param>
        /// <param name="dialogService">The IDialogService instance.</param>
        public AssistantBase(IEventAggregator eventAggregator, IDialogService dialogService)
            : base(eventAggregator, dialogService)
        {
        }

        #endregion

        protected virtual void OnClosed(EventArgs args)
        {
            // The null-conditional call makes closing without subscribers a no-op.
            Closed?.Invoke(this, args);
        }

        protected void OnStepsLoaded(EventArgs args)
        {
            StepsLoaded?.Invoke(this, args);
        }

        #region Public interface

        /// <summary>
        /// Backing store for the step properties below; each of them dereferences it.
        /// </summary>
        public PageData Data { get; protected set; }

        private StatusIcon _statusIconObject;

        public StatusIcon StatusIconObject
        {
            get => _statusIconObject;
            // Goes through SetProperty so bound views are notified of the new icon.
            set => SetProperty(ref _statusIconObject, value);
        }

        public int? ActiveStep
        {
            get
            {
                // A missing key leaves activeStep null, so the property reports no active step
                // instead of step 0; a stored value is converted back to int.
                Data.ViewState.TryGetValue($"{Name}.activeStep", out var activeStep);
                return activeStep != null ? Convert.ToInt32(activeStep) : (int?)null;
            }
            protected set
            {
                // Assigning null stores null under the key, which the getter then reads back as
                // null.
                Data.ViewState.Assign($"{Name}.activeStep", value);
            }
        }

        public int? StartStep
        {
            get
            {
                Data.ViewState.TryGetValue($"{Name}.startStep", out var startStep);
                return startStep != null ? Convert.ToInt32(startStep) : (int?)null;
            }
            set
            {
                Data.ViewState.Assign($"{Name}.startStep", value);
            }
        }

        public bool IsActiveStepDirty
        {
            get
            {
                Data.ViewState.TryGetValue($"{Name}.isActiveStepDirty", out var dirty);
                // Unlike the step getters this casts without a null check, so the flag must have
                // been assigned before it is read.
                return (bool)dirty;
            }
            set
            {
                Data.ViewState.Assign($"{Name}.isActiveStepDirty", value);
            }
        }

        public bool IsActiveStepModified
        {
            get
            {
                Data.ViewState.TryGetValue($"{Name}.isActiveStepModified", out var modified);
                return (bool)modified;
            }
            set
            {
                Data.ViewState.Assign($"{Name}.isActiveStepModified", value);
            }
        }

        public bool IsActiveStepValid
        {
            get
            {
                Data.ViewState.TryGetValue($"{Name}.isActiveStepValid", out var valid);
                return (bool)valid;
            }
            set
            {
                Data.ViewState.Assign($"{Name}.isActiveStepValid", value);
            }
        }

        public AssistantCommandBlock Commands { get; protected set; }

        /// <summary>
        /// The cpi assistant definition
        /// </summary>
        public CpiAssistant CpiAssistant { get; protected set; }

        public AssistantStep CancelStep { get; protected set; }

        public AssistantStep FinalStep { get; protected set; }

        /// <summary>
        /// True when the final step has a description, any command groups, or more than one
        /// element; for example a final step with no description, no groups and a single element
        /// counts as none.
        /// </summary>
        protected bool HasFinalStep => FinalStep?.Description != null ||
                                       FinalStep?.Elements?.Elements?.Count > 1 ||
                                       FinalStep?.Commands?.CommandGroups?.Any() == true;

        /// <summary>
        /// Indicates if the assistant is modal.
        /// </summary>
        public bool IsModal { get; protected set; }
        public ExecuteResult Result { get; protected set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the assistant has been closed.
        /// </summary>
        public event EventHandler<EventArgs> Closed;
        /// <summary>
        /// Raised through OnStepsLoaded.
        /// </summary>
        public event EventHandler<EventArgs> StepsLoaded;

        #endregion
    }
}
