/*
 * Runs a multi-step dialog that shows one page per WizardNavigationParameters entry in a child
 * fragment tagged "FormData" inside containerDlgFrame. Survey steps use a SurveyFragment, and
 * every other step gets a new DialogForm built from its parameters. Next validates and saves the
 * current step through SaveFormChanges, which publishes a WizardNavigationEvent, and then moves
 * on, or ends the dialog with true after the last step. Back moves to the previous step and
 * dismisses the dialog once it passes the first. Services are injected through Initialize when the
 * constructor calls Resolver.BuildUp. A separate popup class asks for a measurement note as text
 * input.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoActions;
using Weltador.Mobile.MWorkOrder.Core.Forms.WoDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Screens.Surveys;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;
using Prism.Events;
using Unity;
using Weltador.Mobile.MWorkOrder.Services;
using Weltador.Mobile.MWorkOrder.Screens.Dialogs;
using resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Screens.Dialogs
{
    public class WizardDialog : AppDialogBase
    {
        private IDataHandler _dataHandler;
        private IUpdateHandler _updateHandler;
        private IUiController _uiController;
        private IAppLookupService _appLookupService;
        private INavigationService _navigationService;
        private IUser _userInfo;
        private IEventAggregator _eventAggregator;
        private IExecutionInstanceHandler _executionInstanceHandler;
        /// <summary>
        /// Index of the step being shown. It starts at 0 and drops to -1 only when Back is pressed
        /// on the first step.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// One slot per step, filled only when a non-survey step is shown; showing a step again
        /// replaces its slot with a fresh DialogForm.
        /// </summary>
        private DialogForm[] _formDataList;

        private List<WizardNavigationParameters> _parameters;

        public WizardDialog(List<WizardNavigationParameters> parameters)
        {
            _parameters = parameters;
            _formDataList = new DialogForm[parameters.Count];
  
            // The first step can only be added once the dialog's view exists, so loading waits for
            // this event.
            OnCreateViewCompleted += WizardDialog_OnCreateViewCompleted;
            // BuildUp calls the [InjectionMethod] Initialize below, so the services are set before
            // any step is shown.
            Resolver.BuildUp(this);
        }

        private async void WizardDialog_OnCreateViewCompleted(object sender, EventArgs e)
        {
            await AddChildFragment();
        }

        public static WizardDialog NewInstance(Bundle bundle, List<WizardNavigationParameters> parameters)
        {
            return new WizardDialog(parameters) { Arguments = bundle };
        }

        [InjectionMethod]
        public void Initialize(
            IDataHandler dataHandler,
            IUpdateHandler updateHandler,
            IUiController uiController,
            IAppLookupService appLookupService,
            IUser userInfo,
            IExecutionInstanceHandler executionInstanceHandler,
            INavigationService navigationService,
            IEventAggregator eventAggregator)
        {
            _dataHandler = dataHandler;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _appLookupService = appLookupService;
            _userInfo = userInfo;
            _executionInstanceHandler = executionInstanceHandler;
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
        }

        protected override async void ActionButtonBack_Click(object sender, EventArgs e)
        {
            await MoveBack();
        }

        

        private async Task MoveBack()
        {
            // Example: on step 0, Back makes the index -1, no fragment is added, Next stays
            // enabled, and the dialog is dismissed. On step 2 of 3, the index becomes 1 and step 1
            // is shown with Back enabled.
            if (_currentIndex >= 0)
            {
                _currentIndex--;
            }

            if (_currentIndex >= 0 && _parameters.Count > _currentIndex)
                await AddChildFragment();

            EnableBackButton = _parameters.Count > _currentIndex && _currentIndex >= 0;
            EnableNextButton = _parameters.Count > _currentIndex;

            if (_currentIndex < 0)
            {
                Dismiss();
            }
        }

        private async Task MoveForwards()
        {
            try
            {
                // Example with 3 steps: on index 1, 3 > 2 holds, so the step is saved and the
                // index moves to 2. On index 2 the else branch saves and ends the dialog with
                // true. A failed validation or save keeps the current page.
                if (_parameters.Count > _currentIndex + 1)
                {
                    if (await SaveFormChanges(_parameters[_currentIndex]))
                    {
                        _currentIndex++;
                        if (_parameters.Count > _currentIndex)
                            await AddChildFragment();
                    }

                    EnableBackButton = _currentIndex >= 0;
                }
                else
                {
                    if (await SaveFormChanges(_parameters[_currentIndex]))
                    {
                        EndDialog(true);
                    }
                }
            }
            catch (Exception)
            {
                EndDialog(false);
            }
        }

        protected override async void ActionButtonNext_Click(object sender, EventArgs e)
        {
            await MoveForwards();
        }

        protected override async void SignatureButton_Click(object sender, EventArgs e)
        {
            // Only the signature form types open the signature dialog; for other steps the button
            // does nothing.
            if (_formDataList[_currentIndex].FormData is CustomerSignatureFormData ||
                _formDataList[_currentIndex].FormData is EngineerSignatureFormData)
            {
                var signature = new SignatureDialog(_parameters[_currentIndex]);
                await signature.ShowAsync(ChildFragmentManager);
            }
        }

        public async Task AddChildFragment()
        {

            var trans = ChildFragmentManager.BeginTransaction();
            // The transaction goes onto the child back stack, and any existing step page is found
            // by the shared "FormData" tag.
            trans.AddToBackStack(null);

            var dialogFragment = ChildFragmentManager.FindFragmentByTag("FormData");

            SetNavigationButtons(_parameters[_currentIndex]);

            // Buttons and title are set from the step before its page is built; LoadView may later
            // change the step's Title.
            Title = _parameters[_currentIndex].Title;
            if (_parameters[_currentIndex].IsSurvey)
            {
                // A non-survey page is removed, while an existing SurveyFragment is reused rather
                // than created again.
                if (dialogFragment != null && !(dialogFragment is SurveyFragment))
                {
                    trans.Remove(dialogFragment);
                }
                SurveyFragment surveyFragment;
                if ((surveyFragment = dialogFragment as SurveyFragment) == null)
                {
                    surveyFragment = SurveyFragment.NewInstance(_parameters[_currentIndex].AdditionalData as SurveyNavParam);
                    surveyFragment.SurveyClosed += async  (sender, result) =>
                    {
                        // A cancelled or suspended survey ends the whole wizard with false.
                        // Otherwise it advances as if Next were pressed, since survey steps hide
                        // the Next button.
                        if (result.Cancelled || result.Suspended)
                        {
                            EndDialog(false);
                        }
                        else
                            await MoveForwards();
                    };
                }

                // If the reused survey fragment is already added, the transaction is left
                // uncommitted.
                if (!surveyFragment.IsAdded)
                {
                    trans.Add(Resource.Id.containerDlgFrame, surveyFragment, "FormData");
                    trans.Commit();
                }
            }
            else
            {
                if (dialogFragment != null)
                {
                    trans.Remove(dialogFragment);
                }

                await LoadView(_parameters[_currentIndex]);

                _formDataList[_currentIndex] = new DialogForm(_parameters[_currentIndex]);
                trans.Add(Resource.Id.containerDlgFrame, _formDataList[_currentIndex], "FormData");
                trans.Commit();
            }
        }

        private async Task LoadView(WizardNavigationParameters parameter)
        {
            // Only the cancel-reason form needs data loaded first; its DialogParameters.Parameter
            // must be a CancelTaskStepOptions or the cast throws.
            if (parameter.FormData is CancelTaskStepReasonFormData cancelTaskStepFormViewController)
            {
                await cancelTaskStepFormViewController.LoadDataAsync(
                    (CancelTaskStepOptions) parameter.DialogParameters.Parameter);
                parameter.Title = cancelTaskStepFormViewController.Title;
            }
        }

        private void SetNavigationButtons(WizardNavigationParameters parameter)
        {
            // Every control is reset to the default first, so settings from the previous step do
            // not carry over.
            BackButtonVisibility = ViewStates.Visible;
            NextButtonVisibility = ViewStates.Visible;
            NextButtonTitle = resources.Next;
            BackButtonTitle = resources.Back;
            SignatureViewVisibility = ViewStates.Gone;
            if (parameter.FormData is CustomerSignatureFormData ||
                parameter.FormData is EngineerSignatureFormData)
            {
                SignatureViewVisibility = ViewStates.Visible;                
            }

            // This title can be overridden by the form-type branches below; for example, a
            // materials step with CantStepBack shows Save, not OK.
            if (parameter.DialogParameters.CantStepBack)
            {
                BackButtonVisibility = ViewStates.Gone;
                NextButtonTitle = resources.OK;
            }

            if (parameter.IsSurvey)
            {
                // Survey steps advance through SurveyFragment.SurveyClosed instead of the Next
                // button.
                NextButtonVisibility = ViewStates.Gone;
            }
            else if (parameter.FormData is MaterialsFormData)
            {
                BackButtonVisibility = ViewStates.Gone;
                NextButtonTitle = resources.Save;
            }
            else if (parameter.FormData is MaterialsIssueFormData)
            {
                BackButtonVisibility = ViewStates.Gone;
                NextButtonTitle = resources.Issue;
            }
            else if (parameter.FormData is MaterialsUnissueFormData)
            {
                BackButtonVisibility = ViewStates.Gone;
                NextButtonTitle = resources.Unissue;
            }
            else if (parameter.FormData is CancelTaskStepReasonFormData)
            {
                BackButtonVisibility = ViewStates.Gone;
                NextButtonTitle = resources.Save;
            }
            else if (parameter.FormData is TransitionReasonFormData)
            {
                BackButtonVisibility = ViewStates.Gone;
                NextButtonTitle = resources.Save;
            }
        }

        private async Task<bool> SaveFormChanges(WizardNavigationParameters parameter)
        {
            var result = true;

            // A step without form data counts as saved. Otherwise the changes are saved only if
            // validation passes, and either failure returns false.
            if (parameter.FormData != null)
            {
                var validationResult = await parameter.FormData.ValidateAsync();
                if (validationResult)
                {
                    validationResult = await parameter.FormData.SaveChangesAsync();
                }

                result = validationResult;
            }

            if (result)
            {
                // The event is published only on success and carries the step's form data, which
                // may be null.
                _eventAggregator.GetEvent<WizardNavigationEvent>().Publish(new WizardNavigationEventArgs(
                    WizardState.Next, parameter.FormData));
            }

            return result;
        }

        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {

            // The back key goes through the navigation service when it can navigate back. The
            // method returns true for every key, back or not.
            if (keyCode == Keycode.Back)
            {
                if (_navigationService.CanNavigateBack())
                    _navigationService.NavigateBack();
                return true;
            }

            return true;
        }

    }

    /// <summary>
    /// Prompts for a measurement note; Initialize must supply a context before MeasurementNote is
    /// called.
    /// </summary>
    internal class
        MeasurementNoteDialog : Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions.IMeasurementNotePopup, IAndroidPopup
    {
        Context _context;

        public void Initialize(Context context)
        {
            _context = context;
        }

        public async Task<bool> MeasurementNote(Data.MobileObjectMeasurementRow measurement)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The task is already completed when ShowDialogAsync returns, so the second await
            // finishes at once with true.
            await ShowDialogAsync(measurement, tcs);
            return await tcs.Task;
        }

        async Task ShowDialogAsync(Data.MobileObjectMeasurementRow measurement, TaskCompletionSource<bool> tcs)
        {
            // Whatever text the input dialog returns is written back to the measurement row,
            // replacing the previous note.
            measurement.MeasurementNote =
                await WelriVio.UI.Dialogs.Dialogs.GetTextInputAsync(_context, Resources.MeasurementNote, Resources.PleaseEnterRemark,
                    measurement.MeasurementNote);

            tcs.SetResult(true);
        }

    }
}
