/*
 * Popups for editing meter setup and for changing a meter rollover.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IMeasurementPopup
    {
        /// <summary>
        /// oldMeter is optional and defaults to null.
        /// </summary>
        Task<string> ShowMeterSetupEdit(ObjectParameterSummary objectParameter,
            MeasurementSummary lastestMeasurement,
            MobileObjectMeasurementRow oldMeter = null);

        Task<bool> ShowChangeMeterRollover(MeasurementSummary lastMeasurement,
            EquipmentObjectParamRow equipmentObjectParam);
    }
}
