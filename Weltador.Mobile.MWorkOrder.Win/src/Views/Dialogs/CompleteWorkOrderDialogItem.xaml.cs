/*
 * Presents the completion choices for a work order and hands the chosen outcome back to the caller
 * through Close as a CompleteEIDialogResult. The constructor resolves the view model as
 * DataContext, builds the controls, fills in their text, then shows the return-travel button and
 * the PoolKeep checkbox only when its two flags ask for them. Each button handler builds its own
 * result. The checkbox is read only while it is visible.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Services;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class CompleteWorkOrderDialogItem : Dialog
    {

        public CompleteWorkOrderDialogItem(bool autoReturnTravelTimeReport, bool isPoolKeep)
        {
            this.DataContext = Resolver.Resolve<CompleteWorkOrderDialogItemViewModel>();

            InitializeComponent();
            // This must follow InitializeComponent, since it writes to the named controls that
            // InitializeComponent creates.
            InitializeLanguage();
            btnReturnTravel.Visibility = autoReturnTravelTimeReport ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
            chxRemovePoolKeep.Visibility = isPoolKeep ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
        }

        private void InitializeLanguage()
        {
            // Text comes from localised resources, except the checkbox label, which is a fixed
            // string.
            txbTitle.Text = Localisation.Properties.Resources.CompleteWorkOrder;
            btnKeep.Content = Localisation.Properties.Resources.Keep;
            btnReturnTravel.Content = Localisation.Properties.Resources.StartReturnTravel;
            btnReturn.Content = Localisation.Properties.Resources.Return;
            chxRemovePoolKeep.Content = "Remove PoolKeep Task";
        }

        /// <summary>
        /// Handler for when the button is clicked.
        /// </summary>
        /// <param name="sender">Event raising source</param>
        /// <param name="e">RoutedEventArgs</param>
        private void BtnReturn_Click(object sender, RoutedEventArgs e)
        {
            CompleteEIDialogResult result = new CompleteEIDialogResult()
            {
                Action = CompleteEIDialogResult.ActionType.Close
            };

            // A hidden checkbox is ignored, so RemovePoolKeepTask keeps its default, and a null
            // IsChecked counts as unchecked.
            if (chxRemovePoolKeep.Visibility == Visibility.Visible)
            {
                result.RemovePoolKeepTask = chxRemovePoolKeep.IsChecked.HasValue && chxRemovePoolKeep.IsChecked.Value;
            }
            
            // Only this button closes with a Complete transition; BtnKeep dismisses without
            // setting any transition.
            result.Transition = ExecutionInstanceTransition.Complete;
            Close(result);
        }

        private void BtnKeep_Click(object sender, RoutedEventArgs e)
        {
            CompleteEIDialogResult result = new CompleteEIDialogResult()
            {
                Action = CompleteEIDialogResult.ActionType.Dismiss
            };

            if (chxRemovePoolKeep.Visibility == Visibility.Visible)
            {
                result.RemovePoolKeepTask = chxRemovePoolKeep.IsChecked.HasValue && chxRemovePoolKeep.IsChecked.Value;
            }
            
            Close(result);
        }

        private void BtnReturnTravel_Click(object sender, RoutedEventArgs e)
        {
            // Return travel sets no RemovePoolKeepTask, even when the checkbox is shown and
            // checked.
            CompleteEIDialogResult result = new CompleteEIDialogResult()
            {
                Action = CompleteEIDialogResult.ActionType.Close,
                Transition = ExecutionInstanceTransition.StartReturnTravel
            };

            Close(result);
        }

        private void chxRemovePoolKeep_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
