/*
 * Wizard-style activity that steps through the new-work forms in a view pager, with Back or Cancel
 * on the left button and Next or Done on the right. OnCreate either takes the NewWorkForms kept
 * across a configuration change or resolves a fresh one and loads it from whichever navigation
 * parameter the intent carries. It then builds the adapter and wires the buttons. UpdateButtons
 * sets the button texts from the current page, and those texts decide what each click does.
 * ViewPagerWithoutSwiping is a pager that ignores touch, so its pages change only from code.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Unity;
using Weltador.Mobile.MWorkOrder.Core.Forms.NewWork;
using Weltador.Mobile.MWorkOrder.Core.Forms;
using WelriVio.UI.Helpers;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using AppResources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Screens.NewWork
{
    [Activity]
    public class NewWorkPager : UmaActivity
    {
        private IDialogService _dialogService;
        private IAppNavigationService _navigationService;
        private ViewPager _viewPager;

        /// <summary>
        /// Shared form set, which NewWorkFragment also reads to recover its form by name.
        /// </summary>
        public NewWorkForms NewWorkForms;
        private NewWorkFormAdapter _adapter;
        private Button _rightButton;
        private Button _leftButton;
        /// <summary>
        /// Set true when NewWorkForms came from a retained container.
        /// </summary>
        private bool _restoredFormData;

        /// <summary>
        /// The form of the page now shown, read through the adapter, so it is valid only once
        /// _adapter exists.
        /// </summary>
        private NewWoFormData _currentFormData { get => _adapter.FormDataInPosition(_viewPager.CurrentItem); }
        /// <summary>
        /// Parent execution instance state, set only from a NewWorkNavParam; after Done it decides
        /// whether to go to the execution instance list.
        /// </summary>
        private JtExecutionInstanceStates? _parentWoState;
        private WelriVio.Utility.ISettings _settings;


        /// <summary>
        /// Carries the form set and the page index across a configuration change; it derives from
        /// Java.Lang.Object because the retain API passes Java objects.
        /// </summary>
        class RetainDataContainer : Java.Lang.Object
        {
            public NewWorkForms NewWorkForms { get; set; }
            public int FormIndex { get; set; }
        }

        /// <summary>
        /// Because this is async void, the adapter and buttons are set up only after LoadAsync
        /// completes.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = AppResources.NewWork;

            Resolver.BuildUp(this);

            SetContentView(Resource.Layout.activity_pager_newwork);

            _viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            // Non-null only when the activity is recreated after a configuration change and the
            // previous instance returned a container.
            var container = LastCustomNonConfigurationInstance as RetainDataContainer;
            if (container != null)
            {
                NewWorkForms = container.NewWorkForms;
                _restoredFormData = true;
            }
            else if (!_restoredFormData)
            {
                NewWorkForms = Resolver.Resolve<NewWorkForms>();
                var navParameter = NavigationHelper.GetNavigationParameter<NewWorkNavParam>(Intent);
                var objectParameter = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
                // There are three ways in: a new-work parameter with a work task key, an object
                // with its code and contract, or the feature menu with nothing preset.
                if (navParameter != null)
                {
                    _parentWoState = navParameter.State;
                    await NewWorkForms.LoadAsync(navParameter.WorkTaskKey, navParameter.TaskStepSeq, navParameter.Type);
                }
                else if (objectParameter != null)
                {
                    await NewWorkForms.LoadAsync(null, null, null, objectParameter.MchCode,
                        objectParameter.MchContract, NewWorkNavParam.NewWorkType.FromFeatureMenu);
                }
                else
                {
                    await NewWorkForms.LoadAsync(null, null, null, null, null,
                        NewWorkNavParam.NewWorkType.FromFeatureMenu);
                }
            }
            _adapter = new NewWorkFormAdapter(SupportFragmentManager, NewWorkForms);
            _viewPager.Adapter = _adapter;
            // The page index is restored after the adapter is set, since the pager needs the
            // adapter to hold that index.
            if (container != null)
            {
                _viewPager.CurrentItem = container.FormIndex;
            }

            _leftButton = FindViewById<Button>(Resource.Id.left_btn);
            _rightButton = FindViewById<Button>(Resource.Id.right_btn);
            _leftButton.Click += LeftButton_Click;
            _rightButton.Click += RightButton_Click;
            UpdateButtons();
        }

        [InjectionMethod]
        public void Initialise(IDialogService dialogService, IAppNavigationService navigationService, WelriVio.Utility.ISettings settings)
        {
            _dialogService = dialogService;
            _navigationService = navigationService;
            _settings = settings;
        }

        private void ToggleButtons(bool enabled)
        {
            _rightButton.Enabled = enabled;
            _leftButton.Enabled = enabled;
        }

        private async void RightButton_Click(object sender, EventArgs e)
        {
            // The button text doubles as its mode, so it must match the resource strings that
            // UpdateButtons sets.
            if (_rightButton.Text == AppResources.Next)
            {
                // Both buttons stay disabled across the await, so a second tap cannot start
                // another validation or creation.
                ToggleButtons(false);
                if (await _currentFormData.ValidateAsync())
                {
                    // Moves one page forward only when the current form validates; on failure the
                    // page stays where it is.
                    _viewPager.SetCurrentItem(_viewPager.CurrentItem + 1, true);
                    UpdateButtons();
                }
                ToggleButtons(true);
            }
            else if (_rightButton.Text == AppResources.Done)
            {
                ToggleButtons(false);
                if (await NewWorkForms.CreateNewWorkAsync())
                {
                    var boolKeepReturn = _settings.GetBoolean("KeepReturn", true);
                    // Goes to the execution instance list only when the parent state was Released
                    // or OnHold and the KeepReturn setting, which defaults to true, is on.
                    // Otherwise no navigation happens here.
                    if (_parentWoState.HasValue
                        && (_parentWoState == JtExecutionInstanceStates.Released
                        || _parentWoState == JtExecutionInstanceStates.OnHold)
                        && boolKeepReturn)
                    {
                        _navigationService.NavigateToExecutionInstanceList();
                    }
                }
                ToggleButtons(true);
            }
        }

        private async void LeftButton_Click(object sender, EventArgs e)
        {
            // Guards against OnBackPressed calls made before the buttons have been looked up.
            if (_leftButton == null)
            {
                return;
            }
            if (_leftButton.Text == AppResources.Back)
            {
                _viewPager.SetCurrentItem(_viewPager.CurrentItem - 1, true);
                UpdateButtons();
            }
            else if (_leftButton.Text == AppResources.Cancel)
            {
                ToggleButtons(false);
                if (NewWorkForms.HasChanges)
                {
                    // Only a result of 0, the first button (Discard changes), goes on to leave.
                    // Any other result restores the buttons and stays on the form.
                    if (await _dialogService.ShowAsync(content: AppResources.ChangesMadeToNewWo,
                       buttons: new[] { AppResources.DiscardChanges, AppResources.ContinueEditing },
                       cancellable: false) != 0)
                    {
                        ToggleButtons(true);
                        return;
                    }
                }
                // Returns to the previous screen when there is one, and otherwise opens the
                // Operations feature.
                if(_navigationService.CanGoBack())
                {
                    _navigationService.GoBack();
                }
                else
                {
                    _navigationService.NavigateToFeature(Data.Enumerations.AppFeatureType.Operations);
                }
                ToggleButtons(true);
            }
        }

        /// <summary>
        /// Example: with the four standard pages and no allocation form, page 0 shows Cancel/Next,
        /// pages 1 and 2 show Back/Next, and page 3 shows Back/Done. When TaskDetailFormData is
        /// null and the allocation form is shown, the buttons read Cancel/Done.
        /// </summary>
        private void UpdateButtons()
        {
            if (_currentFormData == NewWorkForms.TaskDetailFormData
                || (NewWorkForms.TaskDetailFormData == null && _currentFormData == NewWorkForms.EiAllocationFormData))
            {
                _leftButton.Text = AppResources.Cancel;
            }
            else
            {
                _leftButton.Text = AppResources.Back;
            }

            if ((_currentFormData == NewWorkForms.PlanningFormData && NewWorkForms.EiAllocationFormData == null)
                || _currentFormData == NewWorkForms.EiAllocationFormData)
            {
                _rightButton.Text = AppResources.Done;
            }
            else
            {
                _rightButton.Text = AppResources.Next;
            }
        }

        /// <summary>
        /// Called on a configuration change; what it returns comes back as
        /// LastCustomNonConfigurationInstance in the next OnCreate.
        /// </summary>
        public override Java.Lang.Object OnRetainCustomNonConfigurationInstance()
        {
            return new RetainDataContainer()
            {
                NewWorkForms = this.NewWorkForms,
                FormIndex = _viewPager.CurrentItem
            };
        }

        public override void OnBackPressed()
        {
            // System back behaves like the left button: it moves back one page, or cancels with a
            // prompt when there are changes.
            LeftButton_Click(null, null);
        }

    }

    public class ViewPagerWithoutSwiping : ViewPager
    {
        public ViewPagerWithoutSwiping(Android.Content.Context context) : base(context) { }
        public ViewPagerWithoutSwiping(Android.Content.Context context, IAttributeSet attr) : base(context, attr) { }

        /// <summary>
        /// Returning false from both handlers leaves touches unhandled, so the pages cannot be
        /// swiped.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return false;
        }
    }
}
