/*
 * Builds command items from metadata command groups, binds each item to either page data or view
 * data, and keeps their visible and enabled states current, raising events when they change. Load
 * clears the block, then AddCommands passes each group through LoadCommandGroup, LoadCommand
 * (metadata lookup and filtering) and AddCommand (data binding and updating-state chaining).
 * Setting PageData or ViewData clears the other one, moves the data-change subscription, pushes
 * the data into every command and re-runs UpdateStates. Each CommandGroup tracks whether any of
 * its items is visible, and the CommandGroups filter uses that to hide empty or fully hidden
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Execution;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.Execution.Pages;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Commands
{
    /// <summary>
    /// Command host that reacts to data changes, updating-state changes and command executions, and
    /// reports them through the VisibilityChanged, EnabledChanged and CommandExecuted events.
    /// </summary>
    public class CommandBlock : ObservableBase
    {
            #region Fields
            private readonly IMetadata _metadata;
            /// <summary>
            /// Holds the wrapped executor built in the constructor, so every CpiCommandItem created
            /// by LoadCommand reports back through AfterCommandExecute.
            /// </summary>
            private readonly ICommandExecutor _commandExecutor;
            private readonly IExpressionRunner _expressionRunner;
            private PageData _pageData;
            private ViewData _viewData;
            private AttachmentCommandItem _attachmentCommand;
            #endregion

            #region Accessors

            /// <summary>
            /// When true, UpdateStates raises VisibilityChanged on every pass, even if no command's
            /// visibility changed.
            /// </summary>
            private bool IsCustomCommandBlock { get; }
            public List<FwCommandItem> Commands { get; } = new List<FwCommandItem>();
            public UpdatingState UpdatingState { get; } = new UpdatingState();

            public PageData PageData
            {
                get => _pageData;
                set => SetProperty(ref _pageData, value, OnPageDataChanged);
            }
            public ViewData ViewData
            {
                get => _viewData;
                set => SetProperty(ref _viewData, value, OnViewDataChanged);
            }
            public AttachmentCommandItem AttachmentCommand
            {
                get => _attachmentCommand;
                private set => SetProperty(ref _attachmentCommand, value, OnAttachmentCommandChanged);
            }
            public ViewableCollection<CommandGroup> CommandGroups { get; }
            #endregion

            #region Constructor
            public CommandBlock(UpdatingState parentUpdatingState, IMetadata metadata, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, bool isCustomCommandBlock = false)
            {
                _metadata = metadata;
                // Wrapping routes each finished execution through AfterCommandExecute; a null
                // executor stays null and is handed unwrapped to every command item.
                _commandExecutor = (commandExecutor == null) ? null : WrappedCommandExecutor.Create(commandExecutor, AfterCommandExecute);
                _expressionRunner = expressionRunner;
                IsCustomCommandBlock = isCustomCommandBlock;

                CommandGroups = new ViewableCollection<CommandGroup>();
                // Groups whose IsVisible is false are hidden from the view, including empty
                // groups, because CommandGroup starts with IsVisible false.
                CommandGroups.Filter = x => x.IsVisible;

                UpdatingState.ParentState = parentUpdatingState;

                // Any change in the combined updating state, including one coming from the parent
                // state, triggers a full recalculation of command states.
                UpdatingState.IsAnythingUpdatingChanged += UpdatingState_IsAnythingUpdatingChanged;
            }
            #endregion

            #region Methods

            private void UpdatingState_IsAnythingUpdatingChanged(object sender, EventArgs e)
            {
                UpdateStates();
            }

            /// <summary>
            /// Replaces all groups and commands. DeferRefresh postpones view refreshes until the
            /// using block ends, so the clear, the adds and the state pass are shown in a single
            /// refresh.
            /// </summary>
            public void Load(string projectionName, IEnumerable<CpiCommandGroup> commandGroups, bool visibleWhenDisabled, bool includeRelatedPages, bool includeGlobal, string[] commandsToIgnore = null, AttachmentCommandItem attachmentCommand = null)
            {
                using (CommandGroups.DeferRefresh())
                {
                    CommandGroups.Clear();
                    Commands.Clear();

                    AddCommands(projectionName, commandGroups, visibleWhenDisabled, includeRelatedPages, includeGlobal, commandsToIgnore, attachmentCommand);

                    UpdateStates();
                }
            }

            /// <summary>
            /// Protected so a derived block can append groups without clearing. The attachment
            /// command is put in its own group but not in Commands, so UpdateStates and
            /// GetSelectAttributes do not reach it.
            /// </summary>
            protected void AddCommands(string projectionName, IEnumerable<CpiCommandGroup> commandGroups, bool visibleWhenDisabled, bool includeRelatedPages, bool includeGlobal, string[] commandsToIgnore = null, AttachmentCommandItem attachmentCommand = null)
            {
                if (commandGroups != null)
                {
                    foreach (CpiCommandGroup cpiCommandGroup in commandGroups)
                    {
                        var commandGroup = LoadCommandGroup(projectionName, cpiCommandGroup, visibleWhenDisabled, includeRelatedPages, includeGlobal, commandsToIgnore);
                        CommandGroups.Add(commandGroup);
                    }
                }

                if (attachmentCommand != null)
                {
                    // Counting is switched off for the attachment command placed in this block.
                    attachmentCommand.CalculateCount = false;
                    var attachmentCommandGroup = new CommandGroup { attachmentCommand };
                    CommandGroups.Add(attachmentCommandGroup);
                    // Assigning the property runs OnAttachmentCommandChanged, which subscribes to
                    // the item and binds it to the current view or page data.
                    AttachmentCommand = attachmentCommand;
                }
                else
                {
                    // Clearing the property detaches the previous attachment command from its data
                    // and its handler.
                    AttachmentCommand = null;
                }
            }

            /// <summary>
            /// Builds one group from the group's command names. Names in commandsToIgnore and names
            /// LoadCommand rejects are skipped, and a null name list yields an empty group, which
            /// the filter hides.
            /// </summary>
            private CommandGroup LoadCommandGroup(string projectionName, CpiCommandGroup cpiCommandGroup, bool visibleWhenDisabled, bool includeRelatedPages, bool includeGlobal, string[] commandsToIgnore)
            {
                var commandGroup = new CommandGroup();
                if (cpiCommandGroup.CommandNames != null)
                {
                    foreach (string commandName in cpiCommandGroup.CommandNames)
                    {
                        if ((commandsToIgnore == null) || !commandsToIgnore.Contains(commandName))
                        {
                            CpiCommandItem commandItem = LoadCommand(projectionName, commandName, includeRelatedPages, includeGlobal);
                            if (commandItem != null)
                            {
                                commandItem.VisibleWhenDisabled = visibleWhenDisabled;
                                // The handler casts the sender to CpiCommandItem, which holds
                                // because it is attached only here, to items that LoadCommand
                                // created.
                                commandItem.PropertyChanged += Command_PropertyChanged;

                                AddCommand(commandItem);
                                commandGroup.Add(commandItem);
                            }
                        }
                    }
                }

                return commandGroup;
            }

            /// <summary>
            /// Forwards single-item changes; a visibility change is sent with
            /// CommandEnabledChangedEventArgs so listeners can still get the affected item.
            /// </summary>
            private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(CommandItem.IsEnabled))
                {
                    EnabledChanged?.Invoke(this, new CommandEnabledChangedEventArgs((CpiCommandItem)sender));
                }
                else if (e.PropertyName == nameof(CommandItem.IsVisible))
                {
                    VisibilityChanged?.Invoke(this, new CommandEnabledChangedEventArgs((CpiCommandItem)sender));
                }
            }

            /// <summary>
            /// Returns null when metadata has no such command, when it is a related-page command
            /// and those are excluded, or when its selection does not match includeGlobal. For
            /// example, with includeGlobal true a SelectedRecords command is dropped, while with it
            /// false a Global command is dropped.
            /// </summary>
            private CpiCommandItem LoadCommand(string projectionName, string commandName, bool includeRelatedPages, bool includeGlobal)
            {
                var command = _metadata.FindCommand(projectionName, commandName);
                if (command == null)
                {
                    return null;
                }

                if (!includeRelatedPages && CommandExecutor.IsRelatedPageCommand(command))
                {
                    return null;
                }

                if ((!includeGlobal && (command.Selection == CpiCommandSelection.Global))
                    || (includeGlobal && (command.Selection == CpiCommandSelection.SelectedRecords)))
                {
                    return null;
                }

                return new CpiCommandItem(_commandExecutor, _expressionRunner, projectionName, command);
            }

            /// <summary>
            /// Binds the item to ViewData when one is set, otherwise to PageData, and makes its
            /// IsExecuting state a child of this block's UpdatingState.
            /// </summary>
            protected void AddCommand(FwCommandItem commandItem)
            {
                if (ViewData != null)
                {
                    commandItem.ViewData = ViewData;
                }
                else
                {
                    commandItem.PageData = PageData;
                }

                commandItem.IsExecuting.ParentState = UpdatingState;

                Commands.Add(commandItem);
            }

            /// <summary>
            /// Pushes the block's current data into every command and into the attachment command.
            /// </summary>
            private void UpdateCommandData()
            {
                foreach (var command in Commands)
                {
                    if (ViewData != null)
                    {
                        // PageData is cleared before ViewData is assigned because clearing
                        // PageData makes FwCommandItem recompute its ViewData as null. The other
                        // order would wipe out the view data that was just set.
                        command.PageData = null;
                        command.ViewData = ViewData;
                    }
                    else
                    {
                        // Setting PageData lets the item derive its own ViewData through its
                        // BindingName.
                        command.PageData = PageData;
                    }
                }

                if (AttachmentCommand != null)
                {
                    if (ViewData != null)
                    {
                        AttachmentCommand.PageData = null;
                        AttachmentCommand.ViewData = ViewData;
                    }
                    else
                    {
                        AttachmentCommand.PageData = PageData;
                    }
                }
            }

            /// <summary>
            /// Passes the execution result through unchanged after telling CommandExecuted
            /// listeners which command ran and how it ended.
            /// </summary>
            private Task<ExecuteResult> AfterCommandExecute(ViewData data, CpiCommand command, CommandOptions options, ExecuteResult result)
            {
                CommandExecuted?.Invoke(this, new CommandExecutedEventArgs(command, result));
                return Task.FromResult(result);
            }

            /// <summary>
            /// Keeps PageData and ViewData mutually exclusive. A non-null page sets ViewData to
            /// null, which runs OnViewDataChanged as well, so UpdateCommandData and UpdateStates
            /// can run twice for one assignment.
            /// </summary>
            private void OnPageDataChanged(PageData oldValue, PageData newValue)
            {
                if (oldValue != null)
                {
                    oldValue.RecordDataChanged -= DataChanged;
                }

                if (newValue != null)
                {
                    newValue.RecordDataChanged += DataChanged;
                    // Setting ViewData to null does not loop back, because OnViewDataChanged
                    // clears PageData only for a non-null value.
                    ViewData = null;
                }

                UpdateCommandData();
                UpdateStates();
            }
            /// <summary>
            /// Mirror of OnPageDataChanged; it reads Record on both the old and the new value, so a
            /// ViewData passed here needs a non-null Record.
            /// </summary>
            private void OnViewDataChanged(ViewData oldValue, ViewData newValue)
            {
                if (oldValue != null)
                {
                    oldValue.Record.DataChanged -= DataChanged;
                }

                if (newValue != null)
                {
                    newValue.Record.DataChanged += DataChanged;
                    PageData = null;
                }

                UpdateCommandData();
                UpdateStates();
            }

            private void DataChanged(object sender, EventArgs e)
            {
                UpdateStates();
            }

            /// <summary>
            /// Records each command's visibility and enabled state, asks it to recompute them with
            /// the block-wide updating flag, and compares the results. EnabledChanged fires once
            /// per command whose enabled state flipped, VisibilityChanged at most once per pass.
            /// </summary>
            protected virtual void UpdateStates()
            {
                bool isVisibilityChanged = false;
                foreach (FwCommandItem command in Commands)
                {
                    bool isVisible = command.IsVisible;
                    bool isEnabled = command.IsEnabled;

                    command.UpdateStates(UpdatingState.IsAnythingUpdating);

                    if (command.IsVisible != isVisible || IsCustomCommandBlock)
                    {
                        isVisibilityChanged = true;
                    }
                    if (command.IsEnabled != isEnabled)
                    {
                        EnabledChanged?.Invoke(this, new CommandEnabledChangedEventArgs(command));
                    }
                }
                // Re-evaluates the group filter so that groups whose IsVisible flipped during this
                // pass appear or disappear.
                CommandGroups.RefreshFilter();

                if (isVisibilityChanged)
                {
                    VisibilityChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Unbinds the old attachment command from both data sources and from the handler, then
            /// binds the new one the same way AddCommand binds ordinary commands.
            /// </summary>
            private void OnAttachmentCommandChanged(AttachmentCommandItem oldValue, AttachmentCommandItem newValue)
            {
                if (oldValue != null)
                {
                    oldValue.PageData = null;
                    oldValue.ViewData = null;
                    oldValue.PropertyChanged -= AttachmentCommand_PropertyChanged;
                }

                if (newValue != null)
                {
                    newValue.PropertyChanged += AttachmentCommand_PropertyChanged;

                    if (ViewData != null)
                    {
                        newValue.ViewData = ViewData;
                    }
                    else
                    {
                        newValue.PageData = PageData;
                    }
                }
            }

            /// <summary>
            /// The attachment command is not in Commands, so its visibility changes are caught
            /// here, and the group filter is refreshed directly instead of in UpdateStates.
            /// </summary>
            private void AttachmentCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(CommandItem.IsEnabled))
                {
                    EnabledChanged?.Invoke(this, new CommandEnabledChangedEventArgs(AttachmentCommand));
                }
                else if (e.PropertyName == nameof(CommandItem.IsVisible))
                {
                    CommandGroups.RefreshFilter();
                    VisibilityChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        #endregion

        #region API functions

        /// <summary>
        /// Lets each command add the attributes it needs to the caller's collection; the attachment
        /// command is not asked.
        /// </summary>
        public virtual void GetSelectAttributes(ICollection<string> attributes)
        {
            foreach (FwCommandItem cmd in Commands)
            {
                cmd.GetSelectAttributes(attributes);
            }
        }

        #endregion

        #region Events

        public event EventHandler VisibilityChanged;
            public event EventHandler<CommandEnabledChangedEventArgs> EnabledChanged;
            public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

            #endregion
        }
    /// <summary>
    /// Observable list of command items whose IsVisible is true when at least one item is visible.
    /// </summary>
    public class CommandGroup : ObservableCollection<CommandItem>
    {
            #region Fields
            private bool _isVisible;
            #endregion

            #region Accessors
            public bool IsVisible
            {
                get => _isVisible;

                // Raises PropertyChanged only when the value actually changes, so repeated
                // recalculation stays silent.
                private set
                {
                    if (_isVisible != value)
                    {
                        _isVisible = value;

                        PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(nameof(IsVisible));
                        OnPropertyChanged(eventArgs);
                    }
                }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Runs the base notification first, then moves the visibility handler from removed
            /// items to added ones, and recalculates visibility for the new contents.
            /// </summary>
            protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                base.OnCollectionChanged(e);

                if (e.OldItems != null)
                {
                    foreach (CommandItem command in e.OldItems)
                    {
                        command.PropertyChanged -= Command_PropertyChanged;
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (CommandItem command in e.NewItems)
                    {
                        command.PropertyChanged += Command_PropertyChanged;
                    }
                }

                UpdateIsVisible();
            }

            private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(CommandItem.IsVisible))
                {
                    UpdateIsVisible();
                }
            }

            /// <summary>
            /// Example: in a group of two items with one visible, IsVisible is true; when that item
            /// is hidden, it becomes false and the filter in CommandBlock can hide the group.
            /// </summary>
            private void UpdateIsVisible()
            {
                IsVisible = this.Any(x => x.IsVisible);
            }
            #endregion
        }
    /// <summary>
    /// Used for both enabled and visibility notices, carrying the affected item.
    /// </summary>
    public class CommandEnabledChangedEventArgs : EventArgs
    {
            public CommandItem CommandItem { get; }

            public CommandEnabledChangedEventArgs(CommandItem commandItem)
            {
                CommandItem = commandItem;
            }
        }
    /// <summary>
    /// Carries the metadata command that ran and the result it produced.
    /// </summary>
    public class CommandExecutedEventArgs : EventArgs
    {
            public CpiCommand CpiCommand { get; }
            public ExecuteResult Result { get; }

            public CommandExecutedEventArgs(CpiCommand cpiCommand, ExecuteResult result)
            {
                CpiCommand = cpiCommand;
                Result = result;
            }
        }

    /// <summary>
    /// Base item that derives its ViewData from PageData through BindingName and exposes hooks for
    /// state updates and attribute collection.
    /// </summary>
    public abstract class FwCommandItem : CommandItem
    {
            private PageData    _pageData;
            private ViewData    _viewData;
            private string      _bindingName;

            public string                   ProjectionName  { get; set; }
            /// <summary>
            /// The old value is captured before SetProperty so OnPageDataChanged gets both values;
            /// the hook runs only when SetProperty reports a change.
            /// </summary>
            public PageData                 PageData        { get { return _pageData; } set { PageData OldValue = _pageData; if (SetProperty(ref _pageData, value)) { OnPageDataChanged(OldValue, _pageData); } } }
            public ViewData                 ViewData        { get { return _viewData; } set { ViewData OldValue = _viewData; if (SetProperty(ref _viewData, value)) { OnViewDataChanged(OldValue, _viewData); } } }
            /// <summary>
            /// Changing the binding name re-resolves ViewData from the current PageData.
            /// </summary>
            public string                   BindingName     { get { return _bindingName; } protected set { if (SetProperty(ref _bindingName, value)) { UpdateViewData(); } } }

            protected virtual void OnPageDataChanged(PageData oldValue, PageData newValue)
            {
                UpdateViewData();
            }

            /// <summary>
            /// A null PageData produces a null ViewData, so any ViewData assigned directly is
            /// overwritten whenever PageData or BindingName changes.
            /// </summary>
            private void UpdateViewData()
            {
                ViewData = PageData?.GetViewData(BindingName);
            }

            protected virtual void OnViewDataChanged(ViewData oldValue, ViewData newValue)
            {
            }

            /// <summary>
            /// Hands the current ViewData to the overridable hook; the base hook does nothing, so
            /// state changes come from subclasses.
            /// </summary>
            public void UpdateStates(bool isUpdating)
            {
                OnUpdateStates(ViewData, isUpdating);
            }

            protected virtual void OnUpdateStates(ViewData viewData, bool isUpdating)
            {
            }

            public virtual void GetSelectAttributes(ICollection<string> attributes)
            {
            }
        }

}
