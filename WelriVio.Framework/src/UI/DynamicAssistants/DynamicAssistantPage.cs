/*
 * Runs an assistant whose steps are built at run time. Loading the page creates a new record and
 * then calls the setup function, feeding it parameters read from that record. Each returned item
 * becomes one step, after which the optional init command runs and the first step is shown.
 * ExecuteAsync moves between steps. Next and Finish write the current step's value into the record
 * first. Finish and Cancel run their commands, set Result and raise Closed. Restart rebuilds the
 * steps without recreating the record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.DynamicAssistants
{
    /// <summary>
    /// An assistant whose steps come from a function of the projection at run time. Each step asks
    /// for one value of the assistant's record; Finish writes the values into the record and runs
    /// the assistant's finish command.
    /// </summary>
    public class DynamicAssistantPage : AssistantBase, IAssistantRunner
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ICommandExecutor _commandExecutor;
        /// <summary>
        /// The step on screen, kept in line with the base class's ActiveStep by MoveTo.
        /// </summary>
        private DynamicAssistantStep _currentStep;

        public ObservableCollection<DynamicAssistantStep> Steps { get; } = new ObservableCollection<DynamicAssistantStep>();

        public DynamicAssistantStep CurrentStep
        {
            get => _currentStep;
            private set => SetProperty(ref _currentStep, value);
        }

        public DynamicAssistantPage(IEventAggregator eventAggregator, IDialogService dialogService, IMetadata metadata, IDataHandler data, ILogger logger,
            ICommandExecutor commandExecutor, IExpressionRunner expressionRunner)
            : base(eventAggregator, dialogService)
        {
            _metadata = metadata;
            _data = data;
            _commandExecutor = commandExecutor;
            Logger = logger;
            Classification = PageClassification.DynamicAssistant;
            Data = new PageData(logger, metadata, data) { Page = this };
            // The command block is given this page as its runner, so assistant commands come back
            // through ExecuteAsync.
            Commands = new AssistantCommandBlock(UpdatingState, metadata, commandExecutor, expressionRunner, this);
        }

        public Task<bool> LoadAssistantAsModal(string projectionName, CpiAssistant assistant)
        {
            // Marks the assistant modal and loads it over the record the page data already holds;
            // no new record is created.
            IsModal = true;
            return LoadAssistantAsync(projectionName, assistant);
        }

        public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            var navParam = parameter as MetadataPageNavParam;
            // Without a MetadataPageNavParam both lookup values are null.
            var assistant = _metadata.FindAssistant(navParam?.ProjectionName, navParam?.Page);
            if (assistant == null)
            {
                return false;
            }

            // The assistant's record is created before the setup function runs, because the setup
            // parameters are read from it.
            if (!await CheckExecuteResult(await Data.DefaultViewData.Record.LoadNewRecordAsync(navParam.ProjectionName, assistant.Entity, assistant.DatasourceEntitySet)))
            {
                return false;
            }

            return await LoadAssistantAsync(navParam.ProjectionName, assistant);
        }

        private async Task<bool> LoadAssistantAsync(string projectionName, CpiAssistant assistant)
        {
            ProjectionName = projectionName;
            Name = assistant.Name;
            CpiAssistant = assistant;
            Title = assistant.Label;

            // MetaFunction takes precedence over DynamicSetupFunction. With neither, the assistant
            // has no steps.
            var setupFunction = assistant.MetaFunction ?? assistant.DynamicSetupFunction;
            // Cleared even when there is no setup function, so a restart never keeps old steps.
            Steps.Clear();
            if (setupFunction != null)
            {
                var parameters = new Dictionary<string, object>();
                foreach (var param in assistant.DynamicSetupParams ?? new Dictionary<string, object>())
                {
                    // Each parameter value is passed as text to the record's ReadParamValue, and
                    // its result is sent under the same key.
                    parameters[param.Key] = Data.DefaultViewData.Record.ReadParamValue(param.Value?.ToString());
                }

                var result = await _data.PerformFunctionAsync(projectionName, setupFunction, parameters);
                if (!await CheckExecuteResult(result))
                {
                    return false;
                }

                // A result value that is not enumerable yields no steps. Each item becomes one
                // step, in the result's order.
                foreach (var item in result.Value as IEnumerable ?? new object[0])
                {
                    Steps.Add(DynamicAssistantStep.FromItem(item));
                }
            }

            // A failed or cancelled init command stops loading before any step is shown.
            if (assistant.InitCommand != null && !await RunCommandAsync(assistant.InitCommand))
            {
                return false;
            }

            // With no steps, MoveTo(0) leaves CurrentStep and ActiveStep null and only Finish
            // stays possible.
            MoveTo(0);
            OnStepsLoaded(EventArgs.Empty);
            return true;
        }

        public async Task<bool> ExecuteAsync(AssistantCommand command)
        {
            // The updating state is held for the whole command, including awaited commands and
            // reloads.
            using (UpdatingState.BeginUpdating())
            {
                // With no active step, the command acts as if the first step were shown.
                var index = ActiveStep ?? 0;
                switch (command)
                {
                    case AssistantCommand.Next:
                        // On the last step Next fails before anything is stored. An invalid
                        // required value also blocks the move.
                        if (index + 1 >= Steps.Count || !StoreCurrentValue())
                        {
                            return false;
                        }

                        MoveTo(index + 1);
                        return true;

                    // Previous moves back without writing the current value into the record.
                    case AssistantCommand.Previous:
                        if (index <= 0)
                        {
                            return false;
                        }

                        MoveTo(index - 1);
                        return true;

                    case AssistantCommand.Finish:
                        // Finish stores the value and then runs the finish command. If either
                        // fails, the assistant stays open with no Result.
                        if (!StoreCurrentValue() || (CpiAssistant.FinishCommand != null && !await RunCommandAsync(CpiAssistant.FinishCommand)))
                        {
                            return false;
                        }

                        // Result is set before OnClosed, so listeners can read it.
                        Result = ExecuteResult.Ok;
                        OnClosed(EventArgs.Empty);
                        return true;

                    case AssistantCommand.Cancel:
                        // The outcome of the cancel command is not checked; Cancel always closes
                        // the assistant.
                        if (CpiAssistant?.CancelCommand != null)
                        {
                            await RunCommandAsync(CpiAssistant.CancelCommand);
                        }

                        Result = ExecuteResult.Cancel;
                        OnClosed(EventArgs.Empty);
                        return true;

                    case AssistantCommand.Restart:
                        // Result is cleared, and then the steps are rebuilt from the setup
                        // function. Values already assigned to the record stay.
                        Result = null;
                        return await LoadAssistantAsync(ProjectionName, CpiAssistant);

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Writes the current step's value into the record; false while a required value is missing.
        /// </summary>
        private bool StoreCurrentValue()
        {
            // With no current step, for example an assistant without steps, there is nothing to
            // store.
            if (CurrentStep == null)
            {
                return true;
            }

            // The step's validity is published to the base class, so a failed Next or Finish shows
            // the step as invalid.
            IsActiveStepValid = CurrentStep.IsValid;
            if (!IsActiveStepValid)
            {
                return false;
            }

            // A step without a name is validated but writes nothing.
            if (CurrentStep.Name != null)
            {
                Data.DefaultViewData.Record.Assign(CurrentStep.Name, CurrentStep.Value);
            }

            return true;
        }

        private async Task<bool> RunCommandAsync(CpiCommand command)
        {
            var result = await _commandExecutor.ExecuteAsync(ProjectionName, Data.DefaultViewData, command);
            // A command counts as successful only when it did not fail and did not end in Cancel.
            return await CheckExecuteResult(result) && !result.Is(ExecuteResult.Cancel);
        }

        private void MoveTo(int index)
        {
            // An index outside the steps clears the current step and ActiveStep instead of
            // throwing.
            CurrentStep = index >= 0 && index < Steps.Count ? Steps[index] : null;
            ActiveStep = CurrentStep == null ? (int?)null : index;
            // Entering a step resets its dirty and modified flags. Validity is taken from the
            // step, or counts as valid with none.
            IsActiveStepDirty = false;
            IsActiveStepModified = false;
            IsActiveStepValid = CurrentStep?.IsValid ?? true;
            // Passes, in order: whether a previous step exists, whether a next step exists, and
            // whether this is the last step or beyond. For 3 steps at index 2 that is false for
            // next and true for last; at index 0 it is false, true, false.
            Commands.UpdateStepStates(index > 0, index + 1 < Steps.Count, index + 1 >= Steps.Count);
        }
    }
}
