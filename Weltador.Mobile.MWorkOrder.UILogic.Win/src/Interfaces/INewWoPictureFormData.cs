/*
 * Form data for a new work order picture: the work order row plus read-only previous pictures.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface INewWoPictureFormData
    {
        ActiveWorkOrderRow MobileSeparateWorkOrderLine { get; set; }

        ViewableCollection<PictureSummary> PreviousPictures { get; }
    }
}
