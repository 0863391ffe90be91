using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Holds values to filter the material locations.
    /// </summary>
    public class MaterialLocationFilter
    {
        /// <summary>
        /// The  Activity Id to get the material locations.
        /// </summary>
        public long? ActivitySeq { get; set; }

        /// <summary>
        ///  Holds the object configuration information.
        /// </summary>
        public SelectedFilterInQuickIssue SelectedPartFilter { get; set; }

        /// <summary>
        /// The organization id to get the material locations.
        /// </summary>
        public string Contract { get; set; }

        /// <summary>
        /// Valid part number of the part to filter the material locations.
        /// </summary>
        public string PartNo { get; set; }

        /// <summary>
        /// Valid location number of the part to filter the material locations.
        /// </summary>
        public string LocationNo { get; set; }

        /// <summary>
        /// Valid lot batch number of the part to filter the material locations.
        /// </summary>
        public string LotBatchNo { get; set; }

        /// <summary>
        /// Valid serial number of the part to filter the material locations.
        /// </summary>
        public string SerialNo { get; set; }

        /// <summary>
        /// Valid condition number of the part to filter the material locations.
        /// </summary>
        public string ConditionCode { get; set; }

        /// <summary>
        /// Assigned configuration ID of the part to filter the material locations.
        /// </summary>
        public string ConfigurationId { get; set; }

        /// <summary>
        /// Valid EC of the part to filter the material locations. If part has not been updated with EC,
        /// it should be set to default value "*".
        /// </summary>
        public string EcLevel { get; set; }

        /// <summary>
        /// Indicates whether the reserved quantity should be excluded or included in the calculation
        /// for the quantity available in stock.
        /// </summary>
        public bool ExcludeReserved { get; set; }

        /// <summary>
        /// The value is TRUE if the part is a new part for the current requisition.
        /// </summary>
        public bool IsNewPart { get; set; }

        /// <summary>
        /// The project number to get the material locations.
        /// </summary>
        public string ProjectNo { get; set; }

        /// <summary>
        /// Constructs a new instance from the given instance of <see cref="MobileMaterialReqLineRow"/>
        /// </summary>
        /// <param name="reqLine">Request line row</param>
        /// <returns>Material location filter</returns>
        public static MaterialLocationFilter FromReqLine(MobileMaterialReqLineRow reqLine)
        {
            // Reserved quantity is excluded by default.
            return FromReqLine(reqLine, true);
        }

        /// <summary>
        /// Constructs a new instance from the given instance of <see cref="MobileMaterialReqLineRow"/>
        /// with selected filter
        /// </summary>
        /// <param name="reqLine">Request line row</param>
        /// <param name="selectedPartFilter">Selected Filter</param>
        /// <returns>Material location filter</returns>
        public static MaterialLocationFilter FromReqLineWithFilter(MobileMaterialReqLineRow reqLine, SelectedFilterInQuickIssue selectedPartFilter)
        {
            // Also excludes reserved quantity by default; the selected filter is set after the
            // copy from the line.
            var locationFilter = FromReqLine(reqLine, true);
            locationFilter.SelectedPartFilter = selectedPartFilter;
            return locationFilter;
        }

        /// <summary>
        /// Constructs a new instance from the given instance of <see cref="MobileMaterialReqLineRow"/>
        /// with selected filter and exclude reserved
        /// </summary>
        /// <param name="reqLine">Request line row</param>
        /// <param name="selectedPartFilter">Selected filter</param>
        /// <param name="excludeReserved">Exclude reserved</param>
        /// <returns></returns>
        public static MaterialLocationFilter FromReqLineWithFilterAndExcludeReserved(MobileMaterialReqLineRow reqLine, SelectedFilterInQuickIssue selectedPartFilter, bool excludeReserved)
        {
            // Lets the caller include reserved quantity, unlike the other overloads.
            var locationFilter = FromReqLine(reqLine, excludeReserved);
            locationFilter.SelectedPartFilter = selectedPartFilter;
            return locationFilter;
        } 

        /// <summary>
        /// Constructs a new instance from the given instance of <see cref="MobileMaterialReqLineRow"/>
        /// and exclude reserved
        /// </summary>
        /// <param name="reqLine">Request line row</param>
        /// <param name="excludeReserved">Exclude reserved</param>
        /// <returns>Material location filter</returns>
        public static MaterialLocationFilter FromReqLine(MobileMaterialReqLineRow reqLine, bool excludeReserved)
        {
            // A null line gives an empty filter rather than an exception, with ExcludeReserved
            // false whatever was asked.
            var f = new MaterialLocationFilter();

            if(reqLine == null)
            {
                return f;
            }

            f.ActivitySeq = reqLine.ActivitySeq;
            // The spare contract of the line is used as the organisation to search.
            f.Contract = reqLine.SpareContract;
            f.PartNo = reqLine.PartNo;
            f.LocationNo = reqLine.LocationNo;
            f.LotBatchNo = reqLine.LotBatchNo;
            f.SerialNo = reqLine.SerialNo;
            f.ConditionCode = reqLine.ConditionCode;
            f.ConfigurationId = reqLine.ConfigurationId;
            // EcLevel and ProjectNo are not set from the line and stay null.
            f.ExcludeReserved = excludeReserved;
            
            return f;
        }

        /// <summary>
        /// Constructs a new instance from the given instance of <see cref="OutgoingTransportTaskLineRow"/>
        /// </summary>
        /// <param name="taskLine">Request line row</param>
        /// <returns>Material location filter</returns>
        public static MaterialLocationFilter FromOutgoingTaskLine(OutgoingTransportTaskLineRow taskLine)
        {
            // A null task line gives an empty filter.
            var f = new MaterialLocationFilter();

            if(taskLine == null)
            {
                return f;
            }

            f.ActivitySeq = taskLine.ActivitySeq;
            // Stock is searched at the source location, the From fields, not the destination.
            f.Contract = taskLine.FromContract;
            f.PartNo = taskLine.PartNo;
            f.LocationNo = taskLine.FromLocationNo;
            f.LotBatchNo = taskLine.LotBatchNo;
            f.SerialNo = taskLine.SerialNo;
            // ConfigurationId is not copied here, unlike the offline move overload.
            f.ConditionCode = taskLine.ConditionCode;

            return f;
        }

        /// <summary>
        /// Constructs a new instance from the given instance of <see cref="MobileInvPartOfflineMoveRow"/>
        /// </summary>
        /// <param name="inventoryPartOfflineMove">Inventory part offline move</param>
        /// <returns>Material location filter</returns>
        public static MaterialLocationFilter FromOutgoingTaskLine(MobileInvPartOfflineMoveRow inventoryPartOfflineMove)
        {
            // A null move gives an empty filter.
            var f = new MaterialLocationFilter();

            if(inventoryPartOfflineMove == null)
            {
                return f;
            }

            f.ActivitySeq = inventoryPartOfflineMove.ActivitySeq;
            f.Contract = inventoryPartOfflineMove.FromContract;
            f.PartNo = inventoryPartOfflineMove.PartNo;
            f.LocationNo = inventoryPartOfflineMove.FromLocationNo;
            f.LotBatchNo = inventoryPartOfflineMove.LotBatchNo;
            f.SerialNo = inventoryPartOfflineMove.SerialNo;
            // ConditionCode is not copied here, unlike the task line overload.
            f.ConfigurationId = inventoryPartOfflineMove.ConfigurationId;
            
            return f;
        }
    }
}
