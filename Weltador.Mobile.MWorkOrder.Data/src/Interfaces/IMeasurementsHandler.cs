using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Services;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Reads and writes meter measurements on the client; the methods return false when the update
  /// does not succeed instead of throwing.
  /// </summary>
  public interface IMeasurementsHandler
  {
    /// <summary>
    /// Updating client-side reading requires updating of three fields:
    ///   - MeasuredValueClient
    ///   - MeterLastReadingClient
    ///   - MeterMeasuredValueClient
    /// Also MeasurementSyncStatus will be set to "UPDATED".
    /// </summary>
    /// <param name="measurementRow">measurement</param>
    /// <param name="preliminaryMeasuredValue">new measured value</param>
    Task<bool> UpdateClientPreliminaryReading(MobileObjectMeasurementRow measurementRow, double? preliminaryMeasuredValue);

    /// <summary>
    /// Method does the setup to be able to record reading on a new meter.
    /// Method updates below entities:
    /// 
    /// MobileObjectMeasurement
    ///   - MeterId
    ///   - MeasuredValueClient
    ///   - MeterLastReadingClient
    ///   - MeterMeasuredValueClient 
    ///   - MeasurementSyncStatus 
    ///
    /// MobileMeterChannel
    ///   - last_reported_value
    ///   - flip_value
    /// </summary>
    /// <param name="measurement">measurement</param>
    /// <param name="meterId">new meter id</param>
    /// <returns>True for successful operation</returns>
    Task<bool> SetupNewMeter(MobileObjectMeasurementRow measurement, string meterId);
    
    /// <summary>
    /// Change meter transaction will fail if:
    ///   - Not possible to mark old meter channel as changed
    ///   - Meter with new meter id is already present
    ///   - Not possible to insert new meter channel
    ///   - Not possible to update measurement rows (MOM) (NOT USED YET)
    /// </summary>
    Task<bool> ChangeMeter(MobileObjectMeasurementRow measurement, string oldMeterId, double? oldMeterFlipValue, double? oldMeterLastReading, double? newMeterReading, double? calculatedMeasuredValue);

    /// <summary>
    /// Get updated copy of measurement items.
    /// </summary>
    /// <param name="contract">contract</param>
    /// <param name="mchCode">mch code</param>
    /// <param name="defaultTestPointId">default test point</param>
    /// <param name="defaultValueSeq">default value</param>
    Task<IEnumerable<MeasurementItem>> GetUpdatedMeasurementItems(string contract, string mchCode, string defaultTestPointId, double? defaultValueSeq);
  }
}
