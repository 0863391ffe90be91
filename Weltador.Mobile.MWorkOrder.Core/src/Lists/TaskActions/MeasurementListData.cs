/*
 * Loads the measurements recorded for one equipment object, for a given work task key, into the
 * Measurements list. LoadAsync stores the key and object, and UpdateAsync then runs OnUpdateAsync,
 * which passes the stored object to SetupMeasurements. SetupMeasurements can also be called
 * directly with another object. It rebuilds Measurements from the data handler's rows for the
 * object's Contract and MchCode.
 */
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    public sealed class MeasurementListData : ListData<MeasurementSummary>
    {
        public MeasurementFormData RelatedFormData { get; set; }
        /// <summary>
        /// Rows go into this list, not into the base Items collection.
        /// </summary>
        public List<MeasurementSummary> Measurements { get; private set; }

        private readonly IDataHandler _dataHandler;
        private WorkTaskKey _wtKey;
        private EquipmentObjectRow _equipmentObject;

        public Task LoadAsync(WorkTaskKey wtKey, EquipmentObjectRow equipmentObject)
        {
            _wtKey = wtKey;
            _equipmentObject = equipmentObject;
            return UpdateAsync();
        }

        protected async override Task OnUpdateAsync()
        {
            await SetupMeasurements(_equipmentObject);
        }

        public async Task SetupMeasurements(EquipmentObjectRow equipmentObject)
        {
            // With a null object, or a null fetch result, Measurements keeps its previous
            // contents.
            if (equipmentObject != null)
            {
                var measurementResult = await _dataHandler.GetMobileObjectMeasurementsAsync(equipmentObject.Contract,equipmentObject.MchCode);
                if (measurementResult != null)
                {
                    Measurements.Clear();
                    foreach (var measurement in measurementResult)
                    {
                        // Exact, case-sensitive comparison: rows whose Remark is "MC" are skipped,
                        // while a null Remark is kept.
                        if (measurement.Remark != "MC")
                        {
                            // Each summary holds both the measurement row and the equipment object
                            // it was loaded for.
                            Measurements.Add(new MeasurementSummary(measurement, equipmentObject));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares by RegDate ascending; Comparer&lt;DateTime?&gt; puts a null date before any set
        /// date.
        /// </summary>
        protected override int OnSortItem(MeasurementSummary x, MeasurementSummary y)
        {
            return Comparer<DateTime?>.Default.Compare(x.Measurement.RegDate, y.Measurement.RegDate);
        }
    }
}
