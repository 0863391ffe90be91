using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails;
using WelriVio.Framework.UI.Forms;
using WelriVio.Framework.UI.Lists;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    using WelriVio.UI.Forms;

    public class FormWithTwoListViewModelBase<TFormData, TListData, TListDataItem, TListData2, TListDataItem2> : FormWithListViewModelBase<
        TFormData, TListData, TListDataItem>
        where TFormData : FormData
        where TListData : ListData<TListDataItem> where TListDataItem : class
        where TListData2 : ListData<TListDataItem2> where TListDataItem2 : class
    {
        /// <summary>
        /// Second list, kept beside the inherited first one; it is set once in the constructor,
        /// which attaches its selection handler.
        /// </summary>
        public TListData2 ListData2 { get; }
   

        public FormWithTwoListViewModelBase(TFormData formData, TListData listData, TListData2 listData2, IEventAggregator eventAggregator,string editingGroupName) : base(
            formData, listData, eventAggregator,editingGroupName)
        {
            this.ListData2 = listData2;
            this.ListData2.SelectedItemChanged += ListData2_SelectedItemChanged;
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Runs after the base has reset and activated the first list, so both lists start
            // unselected and active.
            base.OnNavigatedTo(e, state);
            ListData2.SelectedItem = null;
            ListData2.IsActive = true;
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Same rule as the first list: null args or any other URI leave the second list
            // active.
            if (e?.Uri?.ToString() == "app://external")
                ListData2.IsActive = false;
        }

        private void ListData2_SelectedItemChanged(object sender, EventArgs e)
        {
            if (!this.ListData.IsUpdating)
                ListData2_OnItemSelected(this.ListData2.SelectedItem);
        }

        /// <summary>
        /// Empty override point for the second list; it can receive null once the selection has
        /// been cleared.
        /// </summary>
        protected virtual void ListData2_OnItemSelected(TListDataItem2 item)
        {
        }
    }
}
