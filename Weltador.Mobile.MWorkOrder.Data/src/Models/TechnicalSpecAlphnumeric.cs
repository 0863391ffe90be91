namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// An alphanumeric technical specification value with its attribute definition.
    /// </summary>
    public class TechnicalSpecAlphnumeric
    {
        public TechnicalSpecAlphanumRow TechnicalSpecAlphanumRow { get; set; }
        public TechnicalAttribStdRow TechnicalAttribStd { get; set; }
    }
}
