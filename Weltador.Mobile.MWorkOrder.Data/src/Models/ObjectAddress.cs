using WelriVio.Data;
using WelriVio.Database;
using System;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Object for Object Project Address. Contains equipment object row, object property object. This is needed to search the logical fetch value.
    /// </summary>
    public class ObjectAddress
    {
        /// <summary>
        /// The equipment object
        /// </summary>
        public EquipmentObjectRow EquipmentObject { get; set; }

        /// <summary>
        /// Object address
        /// </summary>
        public LocationPartyAddressRow ObjectAddr { get; set; }

        /// <summary>
        /// Logical Fetch ItemClassId. Used to search itemvalue. Only due whem equipment address is "Logical Fetch".
        /// </summary>
        public string LogicalFetchItemClassId { get; set; }

        /// <summary>
        /// Logical Fetch ItemClassSource. Used to search itemvalue. Only due whem equipment address is "Logical Fetch".
        /// </summary>
        public ItemClassSource LogicalFetchItemClassSource { get; set; }
    }
}
