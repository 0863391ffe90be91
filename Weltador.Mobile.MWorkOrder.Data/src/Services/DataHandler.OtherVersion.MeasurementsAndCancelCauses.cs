/*
 * Reads work-order data through the data handler. It covers measurements for a task's connected
 * object, technical data for an equipment object, cancel causes narrowed by where they apply, and
 * whether an issued material line matches given part details. Each method runs its query inside
 * GetDataContext, which supplies an AppsDataContext. Every result is built from that context
 * before the method returns.
 */
using System;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Models.Operations;
using Weltador.Mobile.MWorkOrder.Model;
using Weltador.Mobile.MWorkOrder.Model.Utility;
using WelriVio.Data;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    ///     The Data Handler
    /// </summary>
#pragma warning disable 1591
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        public ObjectMeasurement[] GetObjectMeasurements(long taskSeq)
        {
            return GetDataContext((AppsDataContext ctx) =>

            {
                // If no task has this sequence, an empty array is returned.
                var task = ctx.JtTasks.FirstOrDefault(p => p.JtTaskSeq == taskSeq);
                if (task == null) return new ObjectMeasurement[0];
                // Measurements join to equipment objects on the pair Contract and MchCode. Only
                // rows whose equipment object row key equals the task's ActualObjConnRowkey are
                // kept, and each matching pair becomes one ObjectMeasurement.
                return ((from mom in ctx.MobileObjectMeasurements
                    join eo in ctx.EquipmentObjects on new { mom.Contract, mom.MchCode } equals
                        new { eo.Contract, eo.MchCode }
                    where eo.ObjectRowKey == task.ActualObjConnRowkey
                    select new { mom, eo })).Select(itm => new ObjectMeasurement(itm.mom, itm.eo)).ToArray();
            });
        }

        public ObjectTechnicalData FindObjectTechnicalData(string objectNumber, string contract)
            => GetDataContext((AppsDataContext ctx) =>
            {
                // Only the first equipment object with both the given MchCode and contract is
                // used.
                var data = new ObjectTechnicalData
                {
                    EquipmentObject = ctx.EquipmentObjects.FirstOrDefault(x =>
                        x.MchCode == objectNumber && x.Contract == contract)
                };
                // Without an equipment object the method returns null at once, and no technical
                // reference or attribute queries are built.
                if (data.EquipmentObject == null) return null;

                // A reference matches on either KeyRef or the object's TypeKeyValue, and the first
                // match found is taken.
                data.TechnicalObject = ctx.TechnicalObjectReferences.FirstOrDefault(x =>
                    x.KeyRef == data.EquipmentObject.KeyRef || x.KeyValue == data.EquipmentObject.TypeKeyValue);
                // The attribute collections start empty so they are not null when no technical
                // object is found.
                data.TechnicalAttribStd = Enumerable.Empty<TechnicalAttribStdRow>();
                data.TechnicalAttribText = Enumerable.Empty<TechnicalAttribTextRow>();

                if (data.TechnicalObject != null)
                {
                    // These spec queries are assigned but not run here, since no ToArray or
                    // similar call is made on them.
                    data.TechnicalSpecAlphanums = ctx.TechnicalSpecAlphanums.Where(x =>
                        x.TechnicalSpecNo == data.TechnicalObject.TechnicalSpecNo);
                    data.TechnicalSpecNumerics = ctx.TechnicalSpecNumerics.Where(x =>
                        x.TechnicalSpecNo == data.TechnicalObject.TechnicalSpecNo);
                    data.TechnicalAttribStd = ctx.TechnicalAttribStds
                        .GroupJoin(
                            data.TechnicalSpecAlphanums,
                            itm => itm.Attribute,
                            alpha => alpha.Attribute,
                            (itm, tmp) => itm)
                        .Union(ctx.TechnicalAttribStds.GroupJoin(
                            data.TechnicalSpecNumerics,
                            itm => itm.Attribute,
                            alpha => alpha.Attribute,
                            (itm, tmp) => itm));
                }

                return data.EquipmentObject == null ? null : data;
            });

        public Reason[] GetCancelTaskCauses(CancelCauseFilter filter) => GetDataContext((AppsDataContext ctx) =>
        {
            // AsQueryable lets the Where calls below narrow one query step by step.
            var causes = ctx.CancelTaskCauses.AsQueryable();
            // Filter values other than the two cases leave every cancel cause in the result.
            switch (filter)
            {
                case CancelCauseFilter.WorkAssignment:
                    causes = causes.Where(ct => ct.JtExecutionInstance == FndBoolean.True);
                    break;
                case CancelCauseFilter.TaskStep:
                    causes = causes.Where(ct => ct.JtTaskStep == FndBoolean.True);
                    break;
            }

            // Each remaining cause becomes a Reason carrying its row and object identifiers and
            // its cause code and description.
            return causes.Select(ct => new Reason(
                    ct.RowId,
                    ct.HandlerMethod,
                    ct.ObjId,
                    ct.ObjVersion,
                    ct.CancelTaskCause,
                    ct.CancelTaskCauseDesc))
                .ToArray();
        });

        public bool IsMatchingIssueLineExist(long? taskSeq, string partNo
            , bool lotBatchTracking, string lotBatchNo, bool ccUsage, string conditionCode)
            => GetDataContext((AppsDataContext ctx) =>
            {
                // The lines must belong to the task, have the given part number and show an issued
                // quantity above zero.
                var filteredissueLines = ctx
                    .MobileMaterialReqLines.Where(x => x.TaskSeq == taskSeq)
                    .Where(x => x.PartNo == partNo).Where(x => x.QtyIssued > (double) 0);

                // The lot batch number is compared only when lot tracking is on. With tracking
                // off, a line for lot A still matches a request for lot B.
                if (lotBatchTracking)
                    filteredissueLines = filteredissueLines
                        .Where(x => x.LotBatchNo == lotBatchNo);

                // The condition code filter applies only when ccUsage is true.
                if (ccUsage)
                    filteredissueLines = filteredissueLines
                        .Where(x => x.ConditionCode == conditionCode);

                // Returns true as soon as one line passes every filter that was applied.
                return filteredissueLines.Any();
            });
    }
#pragma warning restore 1591
}
