/*
 * Drives a metadata assistant over the record held in Data.DefaultViewData. LoadPageAsync finds
 * the assistant, loads a new record and assigns the navigation parameters, then hands off to
 * LoadAssistantAsync. LoadAssistantAsync builds each step's element list and command block, runs
 * the init command and moves to the first enabled step. LoadAssistantAsModal goes straight to
 * LoadAssistantAsync. ExecuteAsync maps each AssistantCommand to Next, Previous, Finish, Cancel or
 * Restart while UpdatingState is held, and a false return leaves the assistant on its current
 * step. Every move goes through MoveTo, and record changes and moves recompute which of previous,
 * next and finish the command block offers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Commands;
using WelriVio.Framework.UI.Elements;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Assistants
{
    /// <summary>
    /// An assistant (wizard) from the metadata. It works on one new record: each step shows
    /// elements bound to it, Next checks the step and runs its next command, Finish runs the
    /// assistant's finish command and closes with OK, Cancel closes with Cancel.
    /// </summary>
    public class AssistantPage : AssistantBase, IAssistantRunner
    {
        private readonly IMetadata _metadata;
        private readonly IElementCreator _elementCreator;
        private readonly ICommandExecutor _commandExecutor;
        private readonly IExpressionRunner _expressionRunner;
        private AssistantStep _currentStep;

        /// <summary>
        /// Steps in metadata order. FinalStep and CancelStep are built the same way but kept
        /// outside this list, so FindEnabledStep and MoveTo never reach them.
        /// </summary>
        public ObservableCollection<AssistantStep> Steps { get; } = new ObservableCollection<AssistantStep>();

        public AssistantStep CurrentStep
        {
            get => _currentStep;
            private set => SetProperty(ref _currentStep, value);
        }

        public AssistantPage(IEventAggregator eventAggregator, IDialogService dialogService, IMetadata metadata, IDataHandler data, ILogger logger,
            IElementCreator elementCreator, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner)
            : base(eventAggregator, dialogService)
        {
            _metadata = metadata;
            _elementCreator = elementCreator;
            _commandExecutor = commandExecutor;
            _expressionRunner = expressionRunner;
            Logger = logger;
            Classification = PageClassification.Assistant;
            Data = new PageData(logger, metadata, data) { Page = this };
            // Any record change re-evaluates the command states, because step enablement and
            // validity are checked against this view data.
            Data.DefaultViewData.Record.DataChanged += (s, e) => UpdateCommandStates();
            Commands = new AssistantCommandBlock(UpdatingState, metadata, commandExecutor, expressionRunner, this);
        }

        public Task<bool> LoadAssistantAsModal(string projectionName, CpiAssistant assistant)
        {
            // No new record is loaded on this path; whatever DefaultViewData's record holds is
            // used as it stands.
            IsModal = true;
            return LoadAssistantAsync(projectionName, assistant);
        }

        public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            var navParam = parameter as MetadataPageNavParam;
            var assistant = _metadata.FindAssistant(navParam?.ProjectionName, navParam?.Page);
            if (assistant == null)
            {
                return false;
            }

            var record = Data.DefaultViewData.Record;
            // A failed record load ends the page load with false once CheckExecuteResult has
            // handled the result.
            if (!await CheckExecuteResult(await record.LoadNewRecordAsync(navParam.ProjectionName, assistant.Entity, assistant.DatasourceEntitySet)))
            {
                return false;
            }

            // Navigation action parameters are assigned over the new record's values before any
            // step is built or the init command runs.
            foreach (var value in navParam.ActionParameters?.ToDictionary() ?? new Dictionary<string, object>())
            {
                record.Assign(value.Key, value.Value);
            }

            return await LoadAssistantAsync(navParam.ProjectionName, assistant);
        }

        private async Task<bool> LoadAssistantAsync(string projectionName, CpiAssistant assistant)
        {
            ProjectionName = projectionName;
            Name = assistant.Name;
            CpiAssistant = assistant;
            Title = assistant.Label;
            if (assistant.Entity != null)
            {
                // Without an entity, the data source stays as it was.
                Data.DataSource = EntityDataSource.FromEntity(_metadata, projectionName, assistant.Entity);
            }

            Steps.Clear();
            foreach (var cpiStep in assistant.Steps ?? new CpiAssistantStep[0])
            {
                Steps.Add(CreateStep(projectionName, cpiStep));
            }

            FinalStep = assistant.Final == null ? null : CreateStep(projectionName, assistant.Final);
            CancelStep = assistant.Cancel == null ? null : CreateStep(projectionName, assistant.Cancel);
            Commands.Load(projectionName, assistant.CommandGroups, false, false, false);
            Commands.PageData = Data;

            // A failed or cancelled init command stops loading: the steps are already built, but
            // no step is made current.
            if (assistant.InitCommand != null && !await RunCommandAsync(assistant.InitCommand))
            {
                return false;
            }

            // Example: StartStep 5 with three steps gives Min(5, 2) = 2. If step 2 is disabled,
            // FindEnabledStep(2, 1) is null and step 2 is shown anyway. With no steps the start is
            // Max(0, -1) = 0, and MoveTo clears the current step.
            var start = Math.Max(0, Math.Min(StartStep ?? 0, Steps.Count - 1));
            MoveTo(FindEnabledStep(start, 1) ?? start);
            OnStepsLoaded(EventArgs.Empty);
            return true;
        }

        private AssistantStep CreateStep(string projectionName, CpiAssistantStep cpiStep)
        {
            // Every step gets its own elements and command block, but all of them share the page's
            // Data, so all steps edit the same record.
            var elements = new ElementList(_elementCreator);
            elements.Load(projectionName, cpiStep.Content);
            elements.PageData = Data;
            var commands = new CommandBlock(UpdatingState, _metadata, _commandExecutor, _expressionRunner);
            commands.Load(projectionName, cpiStep.CommandGroups, false, false, false);
            commands.PageData = Data;
            return new AssistantStep(cpiStep, elements, commands, _expressionRunner);
        }

        public async Task<bool> ExecuteAsync(AssistantCommand command)
        {
            // The updating scope is held until the chosen action, including any metadata command
            // it runs, completes.
            using (UpdatingState.BeginUpdating())
            {
                switch (command)
                {
                    case AssistantCommand.Next:
                        return await NextAsync();
                    case AssistantCommand.Previous:
                        return await PreviousAsync();
                    case AssistantCommand.Finish:
                        return await FinishAsync();
                    case AssistantCommand.Cancel:
                        return await CancelAsync();
                    case AssistantCommand.Restart:
                        return await RestartAsync();
                    // Values not handled above do nothing and return false.
                    default:
                        return false;
                }
            }
        }

        private async Task<bool> ValidateCurrentStepAsync()
        {
            if (CurrentStep == null)
            {
                return true;
            }

            // Expression validity is checked first, and && skips element validation when it
            // already fails. The result is also kept in IsActiveStepValid.
            IsActiveStepValid = CurrentStep.IsValid(Data.DefaultViewData) && await CurrentStep.Elements.ValidateAsync();
            return IsActiveStepValid;
        }

        private async Task<bool> NextAsync()
        {
            // Next needs both a later enabled step and a valid current step. The step's next
            // command runs only after validation, and a failure or cancel keeps the current step.
            var next = ActiveStep == null ? null : FindEnabledStep(ActiveStep.Value + 1, 1);
            if (next == null || !await ValidateCurrentStepAsync())
            {
                return false;
            }

            if (CurrentStep.CpiStep.NextCommand != null && !await RunCommandAsync(CurrentStep.CpiStep.NextCommand))
            {
                return false;
            }

            MoveTo(next.Value);
            return true;
        }

        private async Task<bool> PreviousAsync()
        {
            // Going back does not validate the current step. The assistant-wide back command runs,
            // and a failure or cancel stays on the step.
            var previous = ActiveStep == null ? null : FindEnabledStep(ActiveStep.Value - 1, -1);
            if (previous == null)
            {
                return false;
            }

            if (CpiAssistant.BackCommand != null && !await RunCommandAsync(CpiAssistant.BackCommand))
            {
                return false;
            }

            MoveTo(previous.Value);
            return true;
        }

        private async Task<bool> FinishAsync()
        {
            // Only the current step is validated here, and being on the last step is not checked;
            // UpdateCommandStates decides when Finish is offered.
            if (!await ValidateCurrentStepAsync())
            {
                return false;
            }

            if (CpiAssistant.FinishCommand != null && !await RunCommandAsync(CpiAssistant.FinishCommand))
            {
                return false;
            }

            Result = ExecuteResult.Ok;
            OnClosed(EventArgs.Empty);
            return true;
        }

        private async Task<bool> CancelAsync()
        {
            if (CpiAssistant?.CancelCommand != null)
            {
                // The cancel command's outcome is ignored, so the assistant closes with Cancel
                // even if the command fails.
                await RunCommandAsync(CpiAssistant.CancelCommand);
            }

            Result = ExecuteResult.Cancel;
            OnClosed(EventArgs.Empty);
            return true;
        }

        private async Task<bool> RestartAsync()
        {
            var record = Data.DefaultViewData.Record;
            // Restart loads a fresh record, clears Result and rebuilds every step, so earlier
            // values and step objects are dropped. The navigation action parameters from
            // LoadPageAsync are not assigned again.
            if (!await CheckExecuteResult(await record.LoadNewRecordAsync(ProjectionName, CpiAssistant.Entity, CpiAssistant.DatasourceEntitySet)))
            {
                return false;
            }

            Result = null;
            return await LoadAssistantAsync(ProjectionName, CpiAssistant);
        }

        private async Task<bool> RunCommandAsync(CpiCommand command)
        {
            var result = await _commandExecutor.ExecuteAsync(ProjectionName, Data.DefaultViewData, command);
            // A command that completes with a Cancel result counts as failure, so callers stay on
            // the current step.
            return await CheckExecuteResult(result) && !result.Is(ExecuteResult.Cancel);
        }

        /// <summary>
        /// The first enabled step from the index on, walking in the given direction.
        /// </summary>
        private int? FindEnabledStep(int index, int direction)
        {
            // The walk stops at either end of Steps. Example: with steps 0 to 3 where step 2 is
            // disabled, FindEnabledStep(2, 1) returns 3 and FindEnabledStep(2, -1) returns 1.
            for (var i = index; i >= 0 && i < Steps.Count; i += direction)
            {
                if (Steps[i].IsEnabled(Data.DefaultViewData))
                {
                    return i;
                }
            }

            return null;
        }

        private void MoveTo(int index)
        {
            // An out-of-range index clears the current step, which makes both hasPrevious and
            // hasNext false below.
            if (index < 0 || index >= Steps.Count)
            {
                CurrentStep = null;
                ActiveStep = null;
                UpdateCommandStates();
                return;
            }

            ActiveStep = index;
            // Entering a step resets its dirty and modified flags. Validity here comes from the
            // step's expressions only, without element validation.
            IsActiveStepDirty = false;
            IsActiveStepModified = false;
            IsActiveStepValid = Steps[index].IsValid(Data.DefaultViewData);
            CurrentStep = Steps[index];
            UpdateCommandStates();
        }

        private void UpdateCommandStates()
        {
            var active = ActiveStep;
            var hasPrevious = active != null && FindEnabledStep(active.Value - 1, -1) != null;
            var hasNext = active != null && FindEnabledStep(active.Value + 1, 1) != null;
            // Finish is offered only when no later step is enabled and the current step's
            // expressions are valid. With no current step, only the first condition applies.
            var canFinish = !hasNext && (CurrentStep == null || CurrentStep.IsValid(Data.DefaultViewData));
            Commands.UpdateStepStates(hasPrevious, hasNext, canFinish);
        }
    }
}
