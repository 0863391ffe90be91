/*
 * Pairs an editable form with a selectable list in one view model. The constructor routes list
 * selection changes and form property changes to overridable hooks. Arriving on the page clears
 * the list selection and activates the list, while leaving deactivates it only for one specific
 * URI. Save and cancel are passed to the form data, and adding a new record clears the list
 * selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using WelriVio.Framework.UI.Forms;
using WelriVio.Framework.UI.Lists;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    using WelriVio.UI.Forms;

    public class FormWithListViewModelBase<TFormData, TListData, TListDataItem> : FormDataViewModel<TFormData>
        where TFormData : FormData
        where TListData : ListData<TListDataItem>
        where TListDataItem : class
    {
        /// <summary>
        /// Set once in the constructor, which also attaches the handler for its selection changes.
        /// </summary>
        public TListData ListData { get; }

        public FormWithListViewModelBase (TFormData formData, TListData listData, IEventAggregator eventAggregator, string editingGroupName)
            : base (formData, eventAggregator)
        {
            this.EditingGroup = editingGroupName;
            this.ListData = listData;
            this.ListData.SelectedItemChanged += ListData_SelectedItemChanged;
            this.FormData.PropertyChanged += FormData_PropertyChanged;
        }

        /// <summary>
        /// Passes each form property change on by name to the OnFormDataPropertyChanged hook.
        /// </summary>
        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnFormDataPropertyChanged(e.PropertyName);
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // Resets the selection on each arrival, so the list starts with no row chosen.
            ListData.SelectedItem = null;
            ListData.IsActive = true;
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            if (e?.Uri?.ToString() == "app://external")
                ListData.IsActive = false;
        }

        protected override Task OnSaveChangesAsync()
        {
            return FormData.SaveChangesAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            await this.FormData.CancelChangesAsync();
        }

        protected override void OnAddNew()
        {
            base.OnAddNew();
            // Runs after the base prepares the new record, so no list row stays selected while it
            // is entered.
            ListData.SelectedItem = null;
        }

        private void ListData_SelectedItemChanged(object sender, EventArgs e)
        {
            // Changes raised while the list reports IsUpdating are ignored, so subclasses only see
            // selections made outside a list update.
            if (!this.ListData.IsUpdating)
                ListData_OnItemSelected(this.ListData.SelectedItem);
        }

        /// <summary>
        /// Empty override point, given the list's current selection, which can be null because the
        /// selection is cleared on navigation and add-new.
        /// </summary>
        protected virtual void ListData_OnItemSelected(TListDataItem item)
        {
        }
    }
}
