using System;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls
{
    public sealed partial class QuestionnaireUserControl : UserControl
    {
        public QuestionnaireUserControl()
        {
            this.InitializeComponent();
            // Shown in place of the question once the last one is answered.
            final.Text = Localisation.Properties.Resources.Completed;
        }


        private void QuestionnaireUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is attached on each Loaded and detached on Unloaded, so a control loaded again
            // keeps a single handler.
            Window.Current.SizeChanged -= Window_SizeChanged;
            Window.Current.SizeChanged += Window_SizeChanged;
            Unloaded -= QuestionnaireUserControl_Unloaded;
            Unloaded += QuestionnaireUserControl_Unloaded;
        }

        private void QuestionnaireUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Window.Current.SizeChanged -= Window_SizeChanged;
        }

        private void Window_SizeChanged(object sender, Windows.UI.Core.WindowSizeChangedEventArgs e)
        {
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            ApplicationView view = ApplicationView.GetForCurrentView();

            // Query the visible region of the screen, in view coordinates.
            var bounds = Window.Current.Bounds;
            Windows.Foundation.Size newSize = new Windows.Foundation.Size(bounds.Width, bounds.Height);

            // Resize the Grid for the visible portion of the screen.
            holder.Width = Math.Max(0, bounds.Width - 140);
            // Window bounds minus fixed margins; a 1280x800 window gives a 1140x460 grid. Below
            // 340 pixels of height this is held at zero.
            holder.Height = Math.Max(0, bounds.Height - 340);

            // Update UI elements based on the view orientation.
            if (view.Orientation == ApplicationViewOrientation.Landscape)
            {
                // Orientations other than landscape and portrait leave the placement unchanged.
                SetLandscape(newSize);
            }
            else if (view.Orientation == ApplicationViewOrientation.Portrait)
            {
                SetPortrait(newSize);
            }
        }

        private void SetLandscape(Windows.Foundation.Size sz)
        {
            // Landscape layout
            var answer = answered;
            Grid.SetRow(answer, 0);
            Grid.SetColumn(answer, 0);
            Grid.SetRowSpan(answer, 2);
            Grid.SetColumnSpan(answer, 1);

            var current = question;
            Grid.SetRow(current, 0);
            Grid.SetColumn(current, 1);
            Grid.SetRowSpan(current, 2);
            Grid.SetColumnSpan(current, 1);

            // Shares the cell of the current question, so the two overlap and the later child in
            // the markup draws on top.
            var text = final;
            Grid.SetRow(text, 0);
            Grid.SetColumn(text, 1);
            Grid.SetRowSpan(text, 2);
            Grid.SetColumnSpan(text, 1);
        }

        private void SetPortrait(Windows.Foundation.Size sz)
        {
            //Portrait layout
            var answer = answered;
            // Portrait stacks the current question in row 0 over the answered list in row 1, each
            // spanning both columns.
            Grid.SetRow(answer, 1);
            Grid.SetColumn(answer, 0);
            Grid.SetRowSpan(answer, 1);
            Grid.SetColumnSpan(answer, 2);

            var current = question;
            Grid.SetRow(current, 0);
            Grid.SetColumn(current, 0);
            Grid.SetRowSpan(current, 1);
            Grid.SetColumnSpan(current, 2);

            var text = final;
            Grid.SetRow(text, 0);
            Grid.SetColumn(text, 0);
            Grid.SetRowSpan(text, 1);
            Grid.SetColumnSpan(text, 2);
        }

    }
}
