/*
 * Static helper that reports whether a work task is editable; the private constructor allows only
 * static use.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    public class SeparateFormDataHelper
    {
        private SeparateFormDataHelper()
        {

        }

        /// <summary>
        /// Returns true for any work task and permissions, because neither argument is read.
        /// </summary>
        public static bool GetEditability(WorkTask wt, IAppPermissions permissions)
        {
            return true;
        }
    }
}
