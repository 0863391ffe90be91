/*
 * Hosts a task step action view whose view model comes from the resolver. Each toggle switch takes
 * its on state from the bound step's state.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions;
using WelriVio.Framework;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class TaskStep : UILogic.Win.BaseClasses.TaskActionView
    {
        public TaskStep()
        {
            // The data context is assigned before InitializeComponent, so the markup's bindings
            // see the view model.
            DataContext = Resolver.Resolve<TaskStepViewModel>();
            this.InitializeComponent();
        }
        
        private void ToggleSwitch_DataContextChanged(FrameworkElement sender, Windows.UI.Xaml.DataContextChangedEventArgs args)
        {
            // The switch is on only when the step's state is Done, and any other data context
            // leaves it unchanged.
            if (sender.DataContext is TaskStepSummary dataContext)
            {
                (sender as ToggleSwitch).IsOn = dataContext.TaskStep.Objstate == JtTaskStepStates.Done;
            }
        }
    }
}
