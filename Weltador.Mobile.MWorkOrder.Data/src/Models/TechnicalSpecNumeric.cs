namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A numeric technical specification value with its attribute definition.
    /// </summary>
    public class TechnicalSpecNumeric
    {
        public TechnicalSpecNumericRow TechnicalSpecNumericRow { get; set; }
        public TechnicalAttribStdRow TechnicalAttribStd { get; set; }
    }
}
