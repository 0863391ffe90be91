using System;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Lists;
using WelriVio.Utility;
using WelriVio.UI;
using WelriVio.UI.Forms;
using System.Diagnostics.CodeAnalysis;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    /// <summary>
    /// Represents a viewmodel for a side by side list and form data pages.
    /// </summary>
    /// <typeparam name="TFormData">The type of the form data.</typeparam>
    /// <typeparam name="TListData">The type of the list data.</typeparam>

    public class FormWithTwoListViewModel<TFormData, TListData, TListDataItem, TListData2, TListDataItem2> : FormWithListViewModel<TFormData, TListData, TListDataItem>
        where TListData : ListData<TListDataItem>
        where TFormData : FormData
        where TListData2 : ListData<TListDataItem2>
        where TListDataItem : class
         where TListDataItem2 : class
    {
        /// <summary>
        /// Gets the list data.
        /// </summary>
        /// <value>The list data.</value>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Appropriate"), SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Appropriate")]
        public TListData2 ListData2 { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormWithTwoListViewModel{TFormData,TListData,TListDataItem,TListData2,TListDataItem2}"/> class.
        /// </summary>
        /// <param name="formData">The form data.</param>
        /// <param name="listData">The list data.</param>
        /// <param name="workTaskContext">The current work task context.</param>
        /// <param name="eventAggregator">The EventAggregator.</param>
        public FormWithTwoListViewModel(TFormData formData, TListData listData, TListData2 listData2, IWorkTaskContext workTaskContext, IEventAggregator eventAggregator)
            : base(formData, listData, workTaskContext, eventAggregator)
        {
            // Adds a second list next to the first one, which the base constructor has already
            // wired with the form.
            ListData2 = listData2;
            ListData2.SelectedItemChanged += ListData2_SelectedItemChanged;
        }

        /// <summary>
        /// Called when the view navigates to this viewmodel.
        /// </summary>
        /// <param name="e">Describes how the current frame navigation was initialized.</param>
        public override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e, System.Collections.Generic.IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // The base clears and activates the first list first, then the second list is cleared
            // and activated the same way.
            ListData2.SelectedItem = default(TListDataItem2);
            ListData2.IsActive = true;
        }

        /// <summary>
        /// Called when the view navigates away from this viewmodel.
        /// </summary>
        /// <param name="e">The event data.</param>
        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e, System.Collections.Generic.IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // As in the base class, only this URI deactivates the second list.
            if (e?.Uri?.ToString() == "app://external")
            {
                ListData2.IsActive = false;
            }

        }

        /// <summary>
        /// The update guard tests the first list's IsUpdating and IsUpdatingItems, not those of
        /// ListData2, so the second list's selection is filtered by the first list's reload state.
        /// </summary>
        private void ListData2_SelectedItemChanged(object sender, EventArgs e)
        {
            if (!ListData.IsUpdating)
            {
                ListData2_OnItemSelected(ListData2.SelectedItem);
            }
            else if (!ListData.IsUpdatingItems)
            {
                ListData2_OnItemSelected(ListData2.SelectedItem);
            }
        }

        /// <summary>
        /// Hook for subclasses. The item is null when the second list's selection is cleared.
        /// </summary>
        protected virtual void ListData2_OnItemSelected(TListDataItem2 item)
        {
        }
    }
}
