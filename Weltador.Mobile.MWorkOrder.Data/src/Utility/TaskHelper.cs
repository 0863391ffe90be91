using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// Helpers for the steps of a task.
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        /// The given steps of the task (only the one step when a step sequence is given), in step
        /// order, each with its object, its current documents, its pictures and whether the object
        /// has test points.
        /// </summary>
        public static TaskTaskStep[] GetTaskStepQuery(AppsDataContext ctx, IQueryable<JtTaskStepRow> steps, long taskSeq, long? taskStepSeq)
        {
            var stepRows = steps.ToArray().Where(x => taskStepSeq == null || x.TaskStepSeq == taskStepSeq).OrderBy(x => x.TaskStepSeq).ToArray();
            var documents = ctx.MobileDocumentRevisions.Where(x => x.OldDocRevRec == null || x.OldDocRevRec == "FALSE" || x.OldDocRevRec == "NULL").ToArray();
            var pictures = ctx.MobileWorkOrderPictures.Where(x => x.TaskSeq == taskSeq).ToArray();

            return stepRows.Select(step =>
            {
                var keyRef = string.Format("JtTaskStep:TASK_SEQ={0}^TASK_STEP_SEQ={1}^", taskSeq, step.TaskStepSeq);
                var equipmentObject = step.ObjectConnectionLuName == "EquipmentObject" && step.ObjectConnectionRowkey != null
                    ? ctx.EquipmentObjects.FirstOrDefault(x => x.ObjectRowKey == step.ObjectConnectionRowkey)
                    : ctx.EquipmentObjects.FirstOrDefault(x => x.Contract == step.ObjectSite && x.MchCode == step.ObjectId);
                return new TaskTaskStep
                {
                    JtTaskStep = step,
                    EquipmentObject = equipmentObject,
                    Documents = documents.Where(x => x.F1KeyRef == keyRef).ToArray(),
                    Pictures = pictures.Where(x => x.TaskStepSeq == step.TaskStepSeq).ToArray(),
                    HasTestPoint = equipmentObject != null && ctx.EquipmentObjectTestPnts.Any(x => x.Contract == equipmentObject.Contract && x.MchCode == equipmentObject.MchCode)
                };
            }).ToArray();
        }
    }
}
