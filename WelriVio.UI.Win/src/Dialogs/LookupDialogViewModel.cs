namespace WelriVio.UI.Dialogs
{
    using System;
    using System.Linq;
    using WelriVio.UI.Lists;
    using WelriVio.UI.Services;
    using WelriVio.UI.Summaries;
    using WelriVio.UI.Observables;

    /// <summary>
    /// The viewmodel for the lookup dialog.
    /// </summary>
    public class LookupDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// An event handler that propagates a selection accepted by the user.
        /// </summary>
        public event EventHandler Accepted;

        /// <summary>
        /// The list data holding the lookup items.
        /// </summary>
        public LookupListData ListData { get; }

        /// <summary>
        /// Boolean value indicating if accept is possible (any item is selected)
        /// </summary>
        public bool CanAccept { get { return ListData.SelectedItem != null; } }

        /// <summary>
        /// Contains the Width of every Lookup item displayed. Default value 200.
        /// </summary>
        public double ItemWidth { get { return _itemWidth; } private set { if (_itemWidth != value) { _itemWidth = value; OnPropertyChanged(); } } }

        /// <summary>
        /// Contains the Height of every Lookup item displayed. Default value 90.
        /// </summary>
        public double ItemHeight { get { return _itemHeight; } private set { if (_itemHeight != value) { _itemHeight = value; OnPropertyChanged(); } } }
        
        /// <summary>
        /// Backing field for ItemWidth. Default value set to 200.
        /// </summary>
        private double _itemWidth = 200; 

        /// <summary>
        /// Backing field for ItemHeight. Default value set to 90.
        /// </summary>
        private double _itemHeight = 90;  

        
        /// <summary>
        /// Creates the lookup dialog viewmodel.
        /// </summary>
        /// <param name="summaryDefController">The summary definition controller</param>
        public LookupDialogViewModel(ISummaryDefController summaryDefController):base()
        {
            ListData = new LookupListData(summaryDefController);
            // CanAccept is derived from the selected item, so its change notice has to follow
            // every selection change.
            ListData.SelectedItemChanged += ListData_SelectedItemChanged;
            AddChild(ListData);

        }

        private void ListData_SelectedItemChanged(object sender, EventArgs e)
        {   // Notify that the accept state may have changed.
            OnPropertyChanged(nameof(CanAccept));
        }

        /// <summary>
        /// Loads the request into the dialog viewmodel.
        /// </summary>
        /// <param name="request">The LookupDialogRequest to be loaded.</param>
        public void LoadRequest(LookupRequest request)
        {
            // The request must be loaded first, because the item summary definition used below
            // comes from it.
            ListData.LoadRequest(request);

            // Any summary line whose MaxLines is not exactly 1 switches every tile to multi-line.
            // An empty list of summary items keeps the single-line size.
            var multiLine = ListData.ItemSummaryDef.Items.Any(x => x.MaxLines != 1);
            // Tiles are 250 x 120 for multi-line summaries and 200 x 90 for single-line ones.
            ItemWidth = multiLine ? 250 : 200;
            ItemHeight = multiLine ? 120 : 90;
        }

        /// <summary>
        /// Handles item selection by forwarding interpretation to user.
        /// </summary>
        /// <param name="item">Lookup Item</param>
        public void SelectItem(LookupItem item)
        {   // Forward selected item interpretation to the user.
            // The selection is stored before the check, so a null item clears it and raises no
            // Accepted.
            ListData.SelectedItem = item;
            if (CanAccept)
            {
                // Subscribers close the dialog here, so this runs only with a non-null selection.
                Accepted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
