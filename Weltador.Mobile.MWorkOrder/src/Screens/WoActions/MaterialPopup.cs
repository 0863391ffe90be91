/*
 * Opens one-step wizard dialogs that issue or unissue a material requisition line without
 * authentication. Injection runs in the constructor and supplies the wizard dialog service. Both
 * methods build a single step that carries the material as its parameter and no work task, and
 * they return whatever the dialog returns. If no dialog service was injected, they return false
 * without opening anything.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework;
using Weltador.Mobile.MWorkOrder.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    public class MaterialPopup : IMaterialPopup
    {
        private IWizardDialogService _wizardDialogService;

        public MaterialPopup()
        {
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IWizardDialogService wizardDialogService)
        {
            _wizardDialogService = wizardDialogService;
        }

        public async Task<bool> IssueMaterial(MobileMaterialReqLineRow material)
        {
            if(_wizardDialogService != null)
            {
                var steps = new List<DialogParam>
                {
                     new DialogParam
                     {
                         StepType = WizardStepType.UnAuthenticatedIssue,
                         WorkTask = null,
                         Parameter = material
                     }
                };
                return await _wizardDialogService.OpenDialog(steps);
            }
            return false;
        }

        public async Task<bool> UnIssueMaterial(MobileMaterialReqLineRow material)
        {
            if (_wizardDialogService != null)
            {
                var steps = new List<DialogParam>
                {
                     new DialogParam
                     {
                         // This step type is the only difference from IssueMaterial.
                         StepType = WizardStepType.UnAuthenticatedUnIssue,
                         WorkTask = null,
                         Parameter = material
                     }
                };
                return await _wizardDialogService.OpenDialog(steps);
            }
            return false;
        }


    }
}
