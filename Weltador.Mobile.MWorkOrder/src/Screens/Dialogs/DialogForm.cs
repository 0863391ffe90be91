/*
 * Hosts a wizard's form data in a dialog and fills it on every start, choosing the loader from the
 * concrete type of that form data. The constructor takes FormData from the navigation parameters,
 * and OnCreate injects dependencies. OnStart then calls LoadData, which hands the matching form
 * data its argument from DialogParameters, either the work task or the untyped Parameter. Nothing
 * here starts a service call, and changes to HasChanges are not acted on.
 */
using System;
using Android.OS;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Services;
using WelriVio.Framework;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using static Weltador.Mobile.MWorkOrder.Screens.Measurements.NewMeasurementTab;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using WelriVio.UI.Controls;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Screens.Dialogs
{
    /// <summary>
    /// This class is actually used to replace the alerts and toasts that are not made as springboard tiles.
    /// It is a form for the parameters needed for the service call but this form does not start a service call.
    /// </summary>
    public class DialogForm : FormFragment<FormData>
    {
        private WizardNavigationParameters _wizardParams;

        public DialogForm(WizardNavigationParameters wizardParams)
        {
            _wizardParams = wizardParams;
            // The form data object comes from the navigation parameters, so the caller that built
            // them sees every change made through this form.
            FormData = _wizardParams.FormData;           
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        public override void OnStart()
        {
            base.OnStart();

            // Runs on every start, not only the first, so each loader below decides whether to
            // reload.
            LoadData();
        }

        /// <summary>
        /// Loads the data.
        /// </summary>
        private async void LoadData()
        {

            // The type checks run in order and only the first match loads, so a form data that
            // matches several types is handled by the earliest branch.
            if (FormData != null)
            {
                //based on which dialog form is open we pass the correct parameters
                if (_wizardParams.FormData is ReportInFindKeepFormData reportInFindKeepFormData)
                {
                    // Clears the fragment's HasChanges flag and then reloads the task on every
                    // start, so earlier edits to this form are not kept.
                    HasChanges = false;
                    await reportInFindKeepFormData.LoadTask(_wizardParams.DialogParameters.WorkTask);
                }
                else if (_wizardParams.FormData is TransitionReasonFormData transitionFormData)
                {
                    // Reloading is skipped once the form data has changes, so the user's entries
                    // survive a restart of the fragment.
                    if (!_wizardParams.FormData.HasChanges)
                        await transitionFormData.LoadDataAsync((ExecutionInstanceTransitionOptions)_wizardParams.DialogParameters.Parameter);
                }
                else if (_wizardParams.FormData is MaterialsIssueFormData issueMaterialsFormData) //Material issue
                {
                    // A direct cast, so a Parameter of another type throws here instead of being
                    // skipped like the meter branches below.
                    issueMaterialsFormData.LoadMaterial((MobileMaterialReqLineRow)_wizardParams.DialogParameters.Parameter);
                }
                else if (_wizardParams.FormData is MaterialsUnissueFormData unissueMaterialsFormData) //Material unissue
                {
                    unissueMaterialsFormData.LoadMaterial((MobileMaterialReqLineRow)_wizardParams.DialogParameters.Parameter);
                }
                else if (_wizardParams.FormData is MeasurementMeterSetupChangeFormData measurementMeterSetupChangeFormData) //Report meter setup change
                {
                    // Pattern tests here do nothing when Parameter has a different type, and the
                    // form is left uninitialised.
                    if (_wizardParams.DialogParameters.Parameter is MeterSetupDialogArgs dialogArgs)
                        measurementMeterSetupChangeFormData.InitializeData(dialogArgs.MeasurementRow, dialogArgs.LatestMeasurement, dialogArgs.OldMeter);

                }
                else if (_wizardParams.FormData is MeasurementMeterRolloverFormData measurementMeterRolloverFormData) //Report meter rollover
                {
                    if (_wizardParams.DialogParameters.Parameter is EquipmentObjectParamRow equipmentObjectParamRow)
                        measurementMeterRolloverFormData.InitializeData(equipmentObjectParamRow);
                }
                else if (_wizardParams.FormData is EiFormData eiFormData) //CustomerSignature and ReportOutcome
                {
                    if (!eiFormData.HasChanges)
                        await eiFormData.LoadExecutionInstanceAsync(_wizardParams.DialogParameters.WorkTask.MobileWorkOrderSeq);
                }

            }
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            RetainInstance = true;

            // RetainInstance is set before the view is inflated, so the instance and its
            // _wizardParams survive configuration changes.
            return inflater.Inflate(Resource.Layout.DialogForm, container, false);
        }

        protected override void OnHasChangesChanged()
        {
        }
    }
}
