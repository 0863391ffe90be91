using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Forms;
using System.Diagnostics.CodeAnalysis;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    /// <summary>
    /// Represents a viewmodel for a side by side list and form data pages.
    /// </summary>
    /// <typeparam name="TFormData">The type of the form data.</typeparam>
    /// <typeparam name="TListData">The type of the list data.</typeparam>
    public class FormWithListViewModel<TFormData, TListData, TListDataItem> : WorkTaskContextViewModel<TFormData>
        where TListData : ListData<TListDataItem>
        where TFormData : FormData
        where TListDataItem : class
    {
        /// <summary>
        /// Gets the list data.
        /// </summary>
        /// <value>The list data.</value>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Appropriate"), SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Appropriate")]
        public TListData ListData { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormWithListViewModel{TFormData,TListData,TListDataItem}"/> class.
        /// </summary>
        /// <param name="formData">The form data.</param>
        /// <param name="listData">The list data.</param>
        /// <param name="workTaskContext">The current work task context.</param>
        /// <param name="eventAggregator">The EventAggregator.</param>
        public FormWithListViewModel(TFormData formData, TListData listData, IWorkTaskContext workTaskContext, IEventAggregator eventAggregator)
            : base(workTaskContext, formData, eventAggregator)
        {
            // The list and form handlers are wired once here and never unhooked in the shown code,
            // so the view model stays subscribed as long as both objects live.
            ListData = listData;
            ListData.SelectedItemChanged += ListData_SelectedItemChanged;
            this.FormData.PropertyChanged += FormData_PropertyChanged;
        }
        
        /// <summary>
        /// Forwards only the property name, so subclasses react to form changes without handling
        /// the event themselves.
        /// </summary>
        void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnFormDataPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Called when the view navigates to this viewmodel.
        /// </summary>
        /// <param name="e">Describes how the current frame navigation was initialized.</param>
        public override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e, System.Collections.Generic.IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // The selection is cleared before the list is activated, so every visit starts with no
            // item selected. The clear may also raise SelectedItemChanged with null.
            ListData.SelectedItem = default(TListDataItem);
            ListData.IsActive = true;
        }

        /// <summary>
        /// Called when the view navigates away from this viewmodel.
        /// </summary>
        /// <param name="e">The event data.</param>
        public override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e, System.Collections.Generic.IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Only a navigation to this URI deactivates the list. Other navigations away leave
            // IsActive true.
            if (e?.Uri?.ToString() == "app://external")
            {
                ListData.IsActive = false;
            }
        }

        /// <summary>
        /// Called when saving changes on the form.
        /// </summary>
        /// <returns>An awaitable task that to save the form data.</returns>
        protected override Task OnSaveChangesAsync()
        {
            return FormData.SaveChangesAsync();
        }

        /// <summary>
        /// Called when canceling changes on the form.
        /// </summary>
        /// <returns>An awaitable task to cancel the form data.</returns>
        protected override async Task OnCancelChangesAsync()
        {
            await this.FormData.CancelChangesAsync();
        }

        /// <summary>
        /// Adding a new item clears the list selection, so the form no longer matches a selected
        /// row.
        /// </summary>
        protected override void OnAddNew()
        {
            base.OnAddNew();
            ListData.SelectedItem = default(TListDataItem);
        }

        /// <summary>
        /// Selection changes are forwarded when the list is not updating. During an update, they
        /// are forwarded only while the items themselves are not being replaced, so selection
        /// changes caused by reloading items are dropped.
        /// </summary>
        private void ListData_SelectedItemChanged(object sender, EventArgs e)
        {
            if (!ListData.IsUpdating)
            {
                ListData_OnItemSelected(ListData.SelectedItem);
            }
            else if (!ListData.IsUpdatingItems)
            {
                ListData_OnItemSelected(ListData.SelectedItem);
            }
        }

        /// <summary>
        /// Hook for subclasses. The item can be null when the selection is cleared.
        /// </summary>
        protected virtual void ListData_OnItemSelected(TListDataItem item)
        {
        }
    }
}
