/*
 * Dialog versions of the summary list activities. The one-parameter class wires an
 * ISummaryDefController to a SummaryListAdapter in Initialize and forwards variant updates and
 * designer opening to it. The two-parameter class adds typed ListData over a shared
 * ListImplementation. Unlike SummaryListActivity, ListData here passes straight through, with no
 * property change handling.
 */
using System;
using System.Threading.Tasks;
using Android.Views;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Filters;
using WelriVio.UI.Lists;
using WelriVio.Utility;
using Orientation = WelriVio.Utility.Orientation;

namespace WelriVio.UI.Summaries
{
    public abstract class SummaryListDialog<TListData, TSummary> : SummaryListDialog<TSummary> where TListData : ListDataBase<TSummary> where TSummary : class
    {
        /// <summary>
        /// Casts the base's implementation back to the two-parameter type that these constructors
        /// pass in.
        /// </summary>
        internal ListImplementation<TListData, TSummary> ListImplementation => (ListImplementation<TListData, TSummary>)base.ListImplementation;

        internal SummaryListDialog(ListImplementation<TListData, TSummary> listImplementation) : base(listImplementation)
        {
        }

        protected SummaryListDialog() : this(new ListImplementation<TListData, TSummary>())
        {
        }

        public TListData ListData
        {
            get { return ListImplementation.ListData; }
            set { ListImplementation.ListData = value; }
        }
    }
    public abstract class SummaryListDialog<T> : ListDialog<T> where T : class
    {
        internal SummaryListDialog(ListImplementation<T> listImplementation) : base(listImplementation)
        {
        }

        protected SummaryListDialog() : this(new ListImplementation<T>())
        {
        }

        #region Protected Methods

        /// <summary>
        /// Throws on a null controller. The variant is updated with no orientation before the
        /// definition is fetched and given to a new adapter, which UpdateLayout and
        /// OpenSummaryDefDesigner require.
        /// </summary>
        protected void Initialize(ISummaryDefController summaryDefController, string layoutName = null)
        {
            if (summaryDefController == null)
                throw new ArgumentNullException("summaryDefController");

            _summaryDefController = summaryDefController;
            IsDesignAllowed = _summaryDefController.IsDesignerAllowed;

            summaryDefController.UpdateSummaryDefVariant(typeof(T), layoutName, null);
            SummaryDef = summaryDefController.GetSummaryDef(typeof(T), layoutName);
            _layoutName = layoutName;

            IsDesignAllowed = _summaryDefController.IsDesignerAllowed;

            _adapter = new SummaryListAdapter<T> { SummaryDef = SummaryDef };
            Adapter = _adapter;
        }

        /// <summary>
        /// Awaits the designer and ignores its result.
        /// </summary>
        protected override async void OnDesignClicked()
        {
            await OpenSummaryDefDesigner();
        }

        private ISummaryDefController _summaryDefController;
        private SummaryListAdapter<T> _adapter;
        private string _layoutName;

        #endregion

        /// <summary>
        /// Does nothing until Initialize has created an adapter with a definition.
        /// </summary>
        protected virtual void UpdateLayout(Orientation? desiredOrientation = null)
        {
            if (_adapter?.SummaryDef != null)
                _summaryDefController.UpdateSummaryDefVariant(typeof(T), _layoutName, desiredOrientation);
        }

        /// <summary>
        /// Returns false when no definition is set; otherwise returns the controller's result for
        /// this type and layout name.
        /// </summary>
        protected virtual async Task<bool> OpenSummaryDefDesigner()
        {
            if (_adapter?.SummaryDef != null)
                return await _summaryDefController.OpenSummaryDefDesigner(typeof(T), _layoutName);
            return false;
        }

        public SummaryDef SummaryDef { get; private set; }
        /// <summary>
        /// A Filter whose predicate type is fixed to T.
        /// </summary>
        public class Filter : Filter<T>
        {
            public Filter(string label, Predicate<T> predicate) : base(label, predicate)
            {
            }
        }
    }
}
