/*
 * Keeps an Android list tab's progress bar in step with its list data's IsUpdating flag. The
 * constructor gives the base class a new ListImplementation and keeps a typed reference to it. The
 * ListData setter stores the new data there, moves the PropertyChanged subscription from the old
 * object to the new one, and refreshes the bar. The bar is refreshed again after the base creates
 * the tab view, so data set earlier is shown.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using WelriVio.UI.Lists;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Base contorller for the lists tabs
    /// </summary>
    /// <typeparam name="TListData">List data</typeparam>
    /// <typeparam name="T">Type of list</typeparam>
    public class ListTab<TListData, T> : ListTab<T> where TListData : ListDataBase<T> where T : class
    {
        /// <summary>
        /// Typed reference to the same object the base class holds as ListImplementation.
        /// </summary>
        private readonly ListImplementation<TListData, T> _impl;

        /// <summary>
        /// List data
        /// </summary>
        public TListData ListData
        {
            get => _impl.ListData;
            set
            {
                var oldValue = ListData;
                // Assigning the same object again does nothing, so the handler is never subscribed
                // twice.
                if (oldValue != value)
                {
                    _impl.ListData = value;

                    OnListDataChanged(oldValue, value);
                }
            }
        }        

        /// <summary>
        /// Constructor
        /// </summary>
        protected ListTab() : base(new ListImplementation<TListData, T>())
        {
            // The cast matches because the base received exactly this type from the constructor
            // call above.
            _impl = (ListImplementation<TListData, T>)ListImplementation;
        }

        /// <inheritdoc/>
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateTabView(inflater, container, savedInstanceState);

            //Init progress bar
            UpdateProgressBarVisibility();

            return view;
        }

        private void OnListDataChanged(TListData oldValue, TListData newValue)
        {
            if (oldValue != null)
            {
                // Detaching keeps data that is no longer shown from changing the bar.
                oldValue.PropertyChanged -= ListData_PropertyChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += ListData_PropertyChanged;
            }

            UpdateProgressBarVisibility();
        }

        private void ListData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsUpdating affects the bar, so other property changes are ignored.
            if (e.PropertyName == nameof(ListDataBase<T>.IsUpdating))
            {
                UpdateProgressBarVisibility();
            }
        }

        private void UpdateProgressBarVisibility()
        {
            if (ProgressBar != null)
            {
                // Null data counts as not updating, and the bar is hidden.
                ProgressBar.Visibility = ListData?.IsUpdating == true ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
