using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A stored survey answer with the work order data it was given for and its pictures.
    /// </summary>
    public class MobileSurveyAnswer
    {
        public SurveyAnswerRow SurveyAnswer { get; set; }
        public MobileWoSurveyAnswerRow MobileWoSurveyAnswer { get; set; }
        public IEnumerable<MobileWorkOrderPictureRow> Pictures { get; set; }
    }
}
