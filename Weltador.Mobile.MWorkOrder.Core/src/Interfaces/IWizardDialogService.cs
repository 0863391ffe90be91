using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    /// <summary>
    /// Shows a multi-step dialog built from the ordered list of step parameters.
    /// </summary>
    public interface IWizardDialogService
    {
        /// <summary>
        /// Opens the dialog.
        /// </summary>
        /// <param name="steps">The steps.</param>
        /// <returns>
        /// Return result will tell us which button the user clicked to close the dialog, 
        /// If NO was selected then we return false.
        /// </returns>
        Task<bool> OpenDialog(List<DialogParam> steps);
    }
}
