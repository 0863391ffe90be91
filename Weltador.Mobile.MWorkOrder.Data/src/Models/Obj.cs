/*
 * Groups the rows describing one equipment object: the object itself, its criticality, address,
 * parameter, test point, spare parts, technical data and type designation fields; it holds no
 * logic.
 */
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class Obj
    {
        public EquipmentCriticalityRow EquipmentCriticality { get; set; }
        public LocationPartyAddressRow EquipmentObjectAddress { get; set; }
        public EquipmentObjectParamRow EquipmentObjectParam { get; set; }
        public IEnumerable<EquipmentObjectSpareRow> EquipmentObjectSpares { get; set; }
        public EquipmentObjectTestPntRow EquipmentObjectTestPnt { get; set; }
        public EquipmentObjectRow EquipmentObject { get; set; }
        public ObjTechnicalData TechnicalData { get; set; }
        public TypeDesignation TypeDesignationFields { get; set; }
    }
}
