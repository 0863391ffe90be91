using System.Collections.Generic;
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Technical data
    /// </summary>
    public class ObjectTechnicalData
    {
        /// <summary>
        /// Equipment object
        /// </summary>
        public EquipmentObjectRow EquipmentObject { get; set; }

        /// <summary>
        /// Technical object
        /// </summary>
        public TechnicalObjectReferenceRow TechnicalObject { get; set; }

        /// <summary>
        /// Technical specs alphanums
        /// </summary>
        public IEnumerable<TechnicalSpecAlphanumRow> TechnicalSpecAlphanums
        {
            // Null when not loaded; readers must allow for it.
            get;
            set;
        }

        /// <summary>
        /// Technical specs numerics
        /// </summary>
        public IEnumerable<TechnicalSpecNumericRow> TechnicalSpecNumerics
        {
            // Null when not loaded.
            get;
            set;
        }

        /// <summary>
        /// Technical attribute standards
        /// </summary>
        public IEnumerable<TechnicalAttribStdRow> TechnicalAttribStd
        {
            // Null when not loaded.
            get;
            set;
        }

        /// <summary>
        /// Technical attribute texts
        /// </summary>
        public IEnumerable<TechnicalAttribTextRow> TechnicalAttribText
        {
            // Null when not loaded.
            get;
            set;
        }
    }
}
