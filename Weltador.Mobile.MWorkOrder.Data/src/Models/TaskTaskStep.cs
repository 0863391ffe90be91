/*
 * Groups a task step row with its equipment object, documents, pictures and a flag telling whether
 * it has a test point.
 */
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class TaskTaskStep
    {
        public JtTaskStepRow JtTaskStep { get; set; }
        public EquipmentObjectRow EquipmentObject { get; set; }
        public IEnumerable<MobileDocumentRevisionRow> Documents { get; set; }
        public IEnumerable<MobileWorkOrderPictureRow> Pictures { get; set; }

        public bool HasTestPoint { get; set; }
    }
}
