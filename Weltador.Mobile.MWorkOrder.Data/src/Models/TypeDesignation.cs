using System.Collections.Generic;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// The type designation rows of an object's type with the technical specification values
    /// connected to them.
    /// </summary>
    public class TypeDesignation
    {
        public TypeDesignationRow[] TypeDesignations { get; set; } = new TypeDesignationRow[0];
        public IEnumerable<TechnicalSpecAlphnumeric> TechnicalSpecAlphanums { get; set; } = Enumerable.Empty<TechnicalSpecAlphnumeric>();
        public IEnumerable<TechnicalSpecNumeric> TechnicalSpecNumerics { get; set; } = Enumerable.Empty<TechnicalSpecNumeric>();
    }
}
