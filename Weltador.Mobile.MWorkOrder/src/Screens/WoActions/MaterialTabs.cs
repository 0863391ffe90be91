/*
 * Tab activity for a work order's materials. SetupTabs reads the materials parameter from the
 * intent and adds up to three tabs in a fixed order: the planned list, the new-material form and
 * the reported list, each shown only if the parameter permits it. With no parameter, just the two
 * lists are added. Each start loads a new material into the injected form data for the work order.
 * An optional Quick Issue action button submits that form data. Depending on the result, it then
 * opens a wizard step or shows a success toast.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Unity;
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    [Activity]
    public class MaterialTabs : UmaTabActivity
    {
        private MaterialsFormData _materialsFormData;
        private IToastService _toast;
        private IWizardDialogService _wizardDialogService;
        private MaterialsNavParam _navParam;

        /// <summary>
        /// Initialize creates this button, so injection must have run before the menu is built or
        /// an item is selected.
        /// </summary>
        private ActionMenuItem _quickIssueBtn;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.MyWork;
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IToastService toast, IWizardDialogService wizardDialogService, MaterialsFormData formData)
        {
            _toast = toast;
            _wizardDialogService = wizardDialogService;
            _materialsFormData = formData;
            _quickIssueBtn = new ActionMenuItem(Localisation.Properties.Resources.QuickIssue, null)
            {
                ShowAsAction = ShowAsAction.Always,
                Order = 1,
                TintColor = Resource.Color.textColorPrimary
            };

        }

        public override void SetupTabs()
        {
            var navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Intent);
            // A missing parameter counts as permission, so the planned list is always shown in
            // that case.
            if (navParam == null || (navParam != null && navParam.CanShowPlanned))
            {
                // planPar is the same object as navParam, so setting PlannedOrReported changes the
                // object that is written back to the intent. The intent is rewritten just before
                // each AddTab call with the value that tab needs.
                var planPar = navParam;
                if (navParam != null)
                    navParam.PlannedOrReported = MaterialsDetailsTypes.Planned;
                NavigationHelper.SetNavigationParameter(Intent, planPar);
                AddTab<MaterialList, MaterialsNavParam>(Localisation.Properties.Resources.Planned, 0);
            }
            if (navParam != null && navParam.CanShowNewMaterial)
            {
                NavigationHelper.SetNavigationParameter(Intent, navParam);
                AddTab<Material, MaterialsNavParam>(Localisation.Properties.Resources.AddNew, 0);
            }
            if (navParam == null || (navParam != null && navParam.CanShowReported))
            {
                // When this block runs, the intent is left holding Reported, and LoadData and
                // OnCreateOptionsMenu read that same object later.
                var repPar = navParam;
                if (navParam != null)
                    navParam.PlannedOrReported = MaterialsDetailsTypes.Reported;
                NavigationHelper.SetNavigationParameter(Intent, repPar);
                AddTab<MaterialList, MaterialsNavParam>(Localisation.Properties.Resources.Reported, 0);
            }
        }
         
        protected override void OnStart()
        {
            base.OnStart();
            LoadData();
        }

        /// <summary>
        /// Unlike Material, there is no HasChanges test here: each start loads a new material into
        /// the form data that Quick Issue submits. A missing parameter or sequence skips the load.
        /// </summary>
        private async void LoadData()
        {
            _navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Intent);
            if (_navParam != null)
                if (_navParam.MobileWorkOrderSeq.HasValue)
                {
                    await _materialsFormData.LoadNewMaterialAsync(_navParam.MobileWorkOrderSeq.Value);
                }
        }

        /// <summary>
        /// Add Icon to action bar.
        /// </summary>
        /// <param name="menu">Instance containing the event data.</param>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var navParam = NavigationHelper.GetNavigationParameter<MaterialsNavParam>(Intent);
            // The button is added only when the parameter allows quick issue. The return value
            // always comes from the base call.
            if (navParam != null && navParam.CanShowQuickIssue)
            {
                menu.Add(_quickIssueBtn);
            }
            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// Occurs when a menu item is selected.
        /// </summary>
        /// <returns>Indicates whether event handling was successful or not.</returns>
        /// <param name="item">Selected menu item.</param>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // QuickIssue is async void, so the base handler runs without waiting for the issue to
            // finish.
            if (item.ItemId.Equals(_quickIssueBtn.Id))
            {
                QuickIssue();
            }
            return base.OnOptionsItemSelected(item);
        }
        /// <summary>
        /// Quick Issue
        /// </summary>
        public async void QuickIssue()
        {
            var response = await _materialsFormData.QuickIssueAsync();
            // OperationOutsideLocalOrganization opens a one-step QuickIssue wizard that receives
            // the whole form data. Saved shows a toast, and any other result does nothing here.
            if (response == MaterialsFormData.ActionResult.OperationOutsideLocalOrganization)
            {
                var steps = new List<DialogParam>
                {
                     new DialogParam
                     {
                         StepType = WizardStepType.QuickIssue,
                         WorkTask = null,
                         Parameter = _materialsFormData
                     }
                };
                await _wizardDialogService.OpenDialog(steps);
            }
            else if (response == MaterialsFormData.ActionResult.Saved)
            {
                _toast.Show(Localisation.Properties.Resources.MaterialSuccessfullyReported);
            }
        }
    }
}
