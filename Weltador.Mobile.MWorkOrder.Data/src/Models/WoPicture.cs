/*
 * Pairs a work order picture with an optional task step; HasTaskStep is true when that step is
 * set.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class WoPicture
    {
        public MobileWorkOrderPictureRow Picture { get; set; }
        public JtTaskStepRow TaskStep { get; set; }
        public bool HasTaskStep
        {
            get { return TaskStep != null; }
        }
    }
}
