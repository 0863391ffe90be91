/*
 * Drives one wizard step where the user records a meter rollover for a measured equipment
 * parameter. One of the SetupDataAsync overloads loads the form with a meter row: either the one
 * looked up from the last measurement's parameter code and sequences, or one supplied by the
 * caller. The step offers Next and Cancel commands. Next saves the form data and keeps the wizard
 * on this step if the save fails. A subscription to wizard navigation events rolls back unsaved
 * edits when the wizard is closed.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Forms;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class MeasurementMeterRolloverDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        private const string MeterChangeRolloverDialogFormName = "MeterChangeRolloverDialog";
        private readonly IDataHandler _data;
        public MeasurementMeterRolloverFormData MeterRolloverDialogFormData { get; private set; }


        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        public IEnumerable<WizardCommand> Commands => _commands;
        public string Title => MeasurementMeterRolloverFormData.FormTitleText;

        public MeasurementMeterRolloverDialogItemViewModel(IDataHandler data, IEventAggregator eventAggregator, IUpdateHandler updateHandler, IUiController uiController, IAppPermissions permissions,
            IWorkTaskContext workTaskContext, IUser userInfo) : base(workTaskContext, eventAggregator)
        {
            _data = data;
            // The form data object owns the edited values and does the saving and rollback; this
            // view model only forwards calls to it.
            MeterRolloverDialogFormData = new MeasurementMeterRolloverFormData(data, uiController, updateHandler, userInfo, permissions);
            SetupWizardCommands();
            // The step hears every wizard navigation event, but the handler acts only when the
            // wizard is closing.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);

        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        /// <summary>
        /// This runs as async void, so the event publisher does not wait for the rollback to
        /// finish. Changes are cancelled only on CloseWizard and only when HasChanges is set.
        /// </summary>
        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            if (obj == WizardState.CloseWizard && HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        /// <summary>
        /// Undoing changes means rolling back the form data, since that is where all edits are
        /// held.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await MeterRolloverDialogFormData.CancelChangesAsync();
        }

        /// <summary>
        /// The caller's equipmentObjectParam is used only when lastMeasurement is null. If a
        /// measurement exists but its lookup returns nothing, the form is initialized with null
        /// instead of the fallback.
        /// </summary>
        public async Task SetupDataAsync(MeasurementSummary lastMeasurement, EquipmentObjectParamRow equipmentObjectParam)
        {
            if (lastMeasurement != null)
            {
                EquipmentObjectParamRow rollOverMeter = null;
                //Get the meter data
                var param = new
                {
                    lastMeasurement.Measurement.ParameterCode,
                    lastMeasurement.Measurement.TestPntSeq,
                    lastMeasurement.Measurement.ValuesSeq
                };

                // A null parameter code skips the data lookup entirely, so no meter row is found.
                var data = param.ParameterCode == null ? null : await _data.GetMeasurementData(param.ParameterCode, param.TestPntSeq, param.ValuesSeq);
                if (data != null)
                    rollOverMeter = data.ObjParameter;

                MeterRolloverDialogFormData.InitializeData(rollOverMeter);
            }
            else
            {
                MeterRolloverDialogFormData.InitializeData(equipmentObjectParam);
            }
        }

        /// <summary>
        /// Unlike the other overload, this one has no fallback: a missing measurement or a failed
        /// lookup initializes the form with null.
        /// </summary>
        public async Task SetupDataAsync(MeasurementSummary lastMeasurement)
        {
            EquipmentObjectParamRow rollOverMeter = null;
            if (lastMeasurement != null)
            {
                //Get the meter data
                var param = new
                {
                    lastMeasurement.Measurement.ParameterCode,
                    lastMeasurement.Measurement.TestPntSeq,
                    lastMeasurement.Measurement.ValuesSeq
                };
                var data = param.ParameterCode == null ? null : await _data.GetMeasurementData(param.ParameterCode, param.TestPntSeq, param.ValuesSeq);
                if (data != null)
                    rollOverMeter = data.ObjParameter;

            }
            MeterRolloverDialogFormData.InitializeData(rollOverMeter);
        }
        
        private void SetupWizardCommands()
        {
            // Only Next gets custom behavior; Cancel keeps whatever default action WizardCommand
            // assigns.
            var item = WizardCommand.FromWizardAction(WizardAction.Next);
            item.Action = SaveOnNext;
            _commands.Add(item);
            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }

        private async Task SaveOnNext(WizardCommandArgs arg)
        {
            var success = await MeterRolloverDialogFormData.SaveChangesAsync();
            if (!success)
            {
                // Replacing the pending action with None keeps the wizard on this step, so the
                // user can correct input after a failed save.
                arg.WizardAction = WizardAction.None;
            }
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }
    }
}
