/*
 * Drives one wizard step for setting up or changing a measurement meter. It builds a starting
 * measurement row from the selected parameter and the latest reading, then passes it to a form
 * data object that holds the editable state. It offers Next and Cancel wizard commands, and Next
 * saves through that form data. It listens to wizard navigation events so pending edits are
 * discarded when the wizard closes. SetupDataAsync is the only place here that calls
 * InitializeData on the form data.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Model;
using Prism.Events;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
    public class MeasurementMeterSetupDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
    {
        public MeasurementMeterSetupChangeFormData MeterSetupDialogFormData { get; private set; }
        private const string MeterSetupDialogFormName = "MeterSetupDialog";
        private readonly IDataHandler _data;

        public IEnumerable<WizardCommand> Commands { get { return _commands; } }
        /// <summary>
        /// Reads the form data, which the constructor creates, so no null check is needed here.
        /// </summary>
        public string Title { get { return MeterSetupDialogFormData.FormTitleText; } }
        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();
        public MeasurementMeterSetupDialogItemViewModel(IDataHandler data, IUpdateHandler updateHandler, IEventAggregator eventAggregator, IUiController uiController,
            IAppPermissions permissions, IWorkTaskContext workTaskContext, IMeasurementsHandler measurementHandler, IUser userInfo, IUiMetaModel uiMetaModel)
            : base(workTaskContext, eventAggregator)
        {
            _data = data;
            MeterSetupDialogFormData = new MeasurementMeterSetupChangeFormData(data, uiController, updateHandler,  measurementHandler, userInfo, uiMetaModel);
            SetupWizardCommands();

            // Subscribes in the constructor, so every instance reacts to wizard navigation from
            // the moment it is built.
            EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Unwraps the event arguments and hands only the wizard state to the overload below.
            OnWizardNavigationCancelEvent(obj.CurrentWizardState);
        }

        private async void OnWizardNavigationCancelEvent(WizardState obj)
        {
            // Pending edits are dropped only when the wizard closes and the step has changes;
            // other navigation states leave the form as it is.
            if (obj == WizardState.CloseWizard && HasChanges)
            {
                await CancelChangesAsync();
            }
        }

        protected override async Task OnCancelChangesAsync()
        {
            // Leaves discarding the edits to the form data, which holds them.
            await MeterSetupDialogFormData.CancelChangesAsync();
        }

        public async Task SetupDataAsync(ObjectParameterSummary selectedParameter, MeasurementSummary lastestMeasurement, MobileObjectMeasurementRow oldMeter)
        {
            MobileObjectMeasurementRow measurement = null;
            // With no selected parameter, measurement stays null, and InitializeData is still
            // called with a null row.
            if (selectedParameter != null)
            {
                string parameterCode = selectedParameter.ObjParameter.ParameterCode;
                long testPntSeq = selectedParameter.ObjParameter.TestPntSeq;
                // Uses 0 as the values sequence when there is no latest measurement.
                long valuesSeq = lastestMeasurement != null ? lastestMeasurement.Measurement.ValuesSeq : 0;
                // A null parameter code skips the lookup, which leaves measurementData null, so no
                // row is built.
                MeasurementData measurementData = parameterCode is not null? await _data.GetMeasurementData(parameterCode, testPntSeq, valuesSeq) : null;

                if (measurementData != null)
                {
                    measurement = new MobileObjectMeasurementRow
                    {
                        Contract = measurementData.Object.Contract,
                        MchCode = measurementData.Object.MchCode,
                        ParameterCode = parameterCode,
                        TestPointId = measurementData.ObjTestPoint is null ? "*" : measurementData.ObjTestPoint.TestPointId,
                        TestSequenceId = "*",
                        TestPntSeq = testPntSeq,
                        RegDate = DateTime.Now
                    };

                    // Chooses the remark from the old meter. For example, an old meter whose
                    // MeterId is "" gets "MS", the same as no old meter, while a MeterId such as
                    // "A1" gets "MC".
                    if (oldMeter == null || string.IsNullOrEmpty(oldMeter.MeterId))
                    {
                        measurement.Remark = "MS";
                    }
                    else
                    {
                        measurement.Remark = "MC";
                    }
                }
            }

            MeterSetupDialogFormData.InitializeData(measurement, lastestMeasurement, oldMeter);
        }

        private void SetupWizardCommands()
        {
            WizardCommand wizardCommand = WizardCommand.FromWizardAction(WizardAction.Next);

            // The Next action returns SaveOnNext's task, so the wizard can await the save before
            // acting.
            wizardCommand.Action = (WizardCommandArgs args) => { return SaveOnNext(args); };
            _commands.Add(wizardCommand);

            _commands.Add(WizardCommand.FromWizardAction(WizardAction.Cancel));
        }

        private async Task SaveOnNext(WizardCommandArgs arg)
        {
            var saved = await MeterSetupDialogFormData.SaveChangesAsync();

            if (!saved)
            {
                // A failed save changes the requested action from Next to None, so Next is not
                // carried out.
                arg.WizardAction = WizardAction.None;
            }
        }

        public override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Only forwards to the base class; this step adds no navigation handling of its own.
            base.OnNavigatedTo(e, state);
        }

        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }
    }
}
