using WelriVio.UI.Controls;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class PictureUserControl : UserControl
    {
        public PictureUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The picked or taken picture is already in PictureOnDisplay (bound); its path on the
        /// picture row marks the answer as changed, so it is saved.
        /// </summary>
        private void MediaControl_SelectedMediaFileChanged(object sender, MediaControl.MediaEventArgs e)
        {
            if (DataContext is PictureUserControlViewModel viewModel && viewModel.Picture != null)
            {
                viewModel.Picture.FilePath = e.Path;
            }
        }
    }
}
