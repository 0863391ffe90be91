/*
 * Passes a material requisition line and a set of visibility flags to a materials screen. The two
 * FromObject overloads point at one line, either through a loaded row or through its key numbers;
 * the two FromWorkTask overloads address a whole work order and choose which actions show.
 * PlannedOrReported, CanShowNewMaterial and CanShowUnIssueMaterial have public setters, so a
 * caller can change them after a factory returns, while the other properties are fixed once built.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class MaterialsNavParam : NavigationParameter<MaterialsNavParam>
    {
        /// <summary>
        /// Nullable because the row-based FromObject never sets it and leaves it null.
        /// </summary>
        [DataMember]
        public long? MobileWorkOrderSeq { get; private set; }
        [DataMember]
        public long LineItemNo { get; private set; }
        [DataMember]
        public long LineItemNoDetail { get; private set; }
        /// <summary>
        /// Filled from the row's MaintMaterialOrderNo in the row-based overload.
        /// </summary>
        [DataMember]
        public long MainMaterialOrderNo { get; private set; }
        [DataMember]
        public MaterialsDetailsTypes PlannedOrReported { get; set; }
        [DataMember]
        public MobileMaterialReqLineRow Material { get; private set; }
        [DataMember]
        public bool CanShowNewMaterial { get; set; }
        [DataMember]
        public bool CanShowUnIssueMaterial { get; set; }
        [DataMember]
        public bool CanShowQuickIssue { get; private set; }
        [DataMember]
        public bool CanShowPlanned { get; private set; }
        [DataMember]
        public bool CanShowReported { get; private set; }

        public MaterialsNavParam()
        {
        }

        /// <summary>
        /// Reads members of mtr directly, so mtr must not be null; CanShowNewMaterial and
        /// CanShowQuickIssue stay false, while un-issue, planned and reported are all set true.
        /// </summary>
        public static MaterialsNavParam FromObject(
            MobileMaterialReqLineRow mtr,
            MaterialsDetailsTypes plannedOrReported)
        {
            return new MaterialsNavParam()
            {
                Material = mtr,
                LineItemNo = mtr.LineItemNo,
                LineItemNoDetail = mtr.LineItemNoDetail,
                MainMaterialOrderNo = mtr.MaintMaterialOrderNo,
                PlannedOrReported = plannedOrReported,
                CanShowUnIssueMaterial = true,
                CanShowPlanned = true,
                CanShowReported = true
            };
        }

        /// <summary>
        /// The caller decides only the un-issue flag; Material stays null and new material and
        /// quick issue stay false.
        /// </summary>
        public static MaterialsNavParam FromObject(
            long mobileWorkOrderSeq,
            long lineItemNo,
            long lineItemNoDetail,
            long mainMaterialOrderNo,
            bool canShowUnIssueMaterial,
            MaterialsDetailsTypes plannedOrReported)
        {
            return new MaterialsNavParam()
            {
                MobileWorkOrderSeq = mobileWorkOrderSeq,
                LineItemNo = lineItemNo,
                LineItemNoDetail = lineItemNoDetail,
                MainMaterialOrderNo = mainMaterialOrderNo,
                PlannedOrReported = plannedOrReported,
                CanShowUnIssueMaterial = canShowUnIssueMaterial,
                CanShowPlanned = true,
                CanShowReported = true
            };
        }

        /// <summary>
        /// The argument order here is quick issue before new material, the reverse of the six-flag
        /// overload; line item numbers stay 0 and un-issue, planned and reported are forced true.
        /// </summary>
        public static MaterialsNavParam FromWorkTask(
            long mobileWorkOrderSeq,
            bool canShowQuickIssue,
            bool canShowNewMaterial)
        {
            return new MaterialsNavParam()
            {
                MobileWorkOrderSeq = mobileWorkOrderSeq,
                CanShowNewMaterial = canShowNewMaterial,
                CanShowUnIssueMaterial = true,
                CanShowQuickIssue = canShowQuickIssue,
                CanShowPlanned = true,
                CanShowReported = true
            };
        }

        /// <summary>
        /// Gives the caller control over all five flags; the line item fields stay 0 and Material
        /// stays null.
        /// </summary>
        public static MaterialsNavParam FromWorkTask(
            long mobileWorkOrderSeq,
            bool canShowNewMaterial,
            bool canShowUnIssueMaterial,
            bool canShowQuickIssue,
            bool canShowPlanned,
            bool canShowReported)
        {
            return new MaterialsNavParam()
            {
                MobileWorkOrderSeq = mobileWorkOrderSeq,
                CanShowNewMaterial = canShowNewMaterial,
                CanShowUnIssueMaterial = canShowUnIssueMaterial,
                CanShowQuickIssue = canShowQuickIssue,
                CanShowPlanned = canShowPlanned,
                CanShowReported = canShowReported
            };
        }
    }
}
