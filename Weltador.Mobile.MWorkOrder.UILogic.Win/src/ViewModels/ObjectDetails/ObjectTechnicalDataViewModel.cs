/*
 * Presents one object's technical data, both alphanumeric and numeric attribute values, as a
 * single sorted list that can be filtered by type, and lets the user select a row, toggle
 * approval, and save or cancel attribute edits. Navigation stores the object key in _view, and
 * setting the first type filter then starts the load, which fetches the data, wraps each value in
 * a summary and fills TechnicalData. Selection and approval changes are published through the
 * event aggregator. A TechnicalDataAttributeChangedEvent switches the view into edit mode, and
 * save or cancel hands off to the alpha and numeric handlers before returning to view mode. The
 * shared _loadingData flag keeps approval values assigned during a load from being written back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Forms;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    public class ObjectTechnicalDataViewModel : EditingViewModel, IObjectTechnicalDataViewModel, INavigationAware
    {
        private const string ObjectTechnicalDataUserControlViewModelFormName = "ObjectTechnicalDetail";

        private SummaryDef _alphaDetail;
        private bool _isDesignerAllowed;
        private Visibility _isSaveVisible;
        private Visibility _isCancelVisible;
        /// <summary>
        /// Starts true, and goes false while edits are pending, when no data is returned, or when
        /// the loaded data has no TechnicalObject.
        /// </summary>
        private bool _isEnabled = true;
        private SummaryDef _numericDetail;
        private Form _form;
        private object _selectedTechnicalData;
        private ObservableCollection<object> _technicalData;
        private ObjectTechnicalData _object;
        private bool _approved;
        private SelectableItem<string> _selectedTypeFilter;
        private ObservableCollection<SelectableItem<string>> _typeFilters;

        private readonly IDataHandler _dataHandler;
        private readonly IDetailController _detailController;
        private readonly ITechnicalDataAlpha _technicalDataAlpha;
        private readonly ITechnicalDataNumeric _technicalDataNumeric;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUser _userInfo;
        private readonly IObjectHandler _objectHandler;
        /// <summary>
        /// True only while LoadDataAsync runs, so that assigning Approved from loaded data does not
        /// call ToggleTechnicalDataApproved.
        /// </summary>
        private bool _loadingData = false;
        /// <summary>
        /// Set in OnNavigatedTo, and LoadDataAsync reads MchContract and MchCode from it, so it
        /// must be assigned before any load starts.
        /// </summary>
        private ObjectNavParam _view;

        public SummaryDef AlphaDetail
        {
            get { return _alphaDetail; }
            set
            {
                if (_alphaDetail != value)
                {
                    _alphaDetail = value;
                    OnPropertyChanged(() => AlphaDetail);
                }
            }
        }

        public bool IsDesignerAllowed
        {
            get { return _isDesignerAllowed; }
            set
            {
                if (_isDesignerAllowed != value)
                {
                    _isDesignerAllowed = value;
                    OnPropertyChanged(() => IsDesignerAllowed);
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged(() => IsEnabled);
                }
            }
        }

        public Visibility IsSaveVisible
        {
            get { return _isSaveVisible; }
            set
            {
                if (_isSaveVisible != value)
                {
                    _isSaveVisible = value;
                    OnPropertyChanged(() => IsSaveVisible);
                }
            }
        }

        public Visibility IsCancelVisible
        {
            get { return _isCancelVisible; }
            set
            {
                if (_isCancelVisible != value)
                {
                    _isCancelVisible = value;
                    OnPropertyChanged(() => IsCancelVisible);
                }
            }
        }

        public SummaryDef NumericDetail
        {
            get { return _numericDetail; }
            set
            {
                if (_numericDetail != value)
                {
                    _numericDetail = value;
                    OnPropertyChanged(() => NumericDetail);
                }
            }
        }

        public Form Form
        {
            get { return _form; }
            set
            {
                if (_form != value)
                {
                    _form = value;
                    OnPropertyChanged(() => Form);
                }
            }
        }

        public object SelectedTechnicalData
        {
            get { return _selectedTechnicalData; }
                set
            {
                if (_selectedTechnicalData != value)
                {
                    _selectedTechnicalData = value;
                    // Only numeric and alpha summaries publish a selection event, carrying the
                    // row's concrete type, its attribute, class and spec number, its description
                    // and the current approval state; null or any other object only raises
                    // PropertyChanged.
                    switch (value)
                    {
                        case ObjectTechnicalNumericSummary a:
                            EventAggregator.GetEvent<TechnicalDataSelectionChangedEvent>().Publish(new TechnicalDataSelectionChangedEventArgs(
                                _selectedTechnicalData.GetType(),
                                a.ObjectTechnical.Attribute,
                                a.ObjectTechnical.TechnicalClass,
                                a.ObjectTechnical.TechnicalSpecNo,
                                a.Description,
                                Approved));
                            break;
                        case ObjectTechnicalAlphaSummary b:
                            EventAggregator.GetEvent<TechnicalDataSelectionChangedEvent>().Publish(new TechnicalDataSelectionChangedEventArgs(
                                _selectedTechnicalData.GetType(),
                                b.ObjectTechnical.Attribute,
                                b.ObjectTechnical.TechnicalClass,
                                b.ObjectTechnical.TechnicalSpecNo,
                                b.Description,
                                Approved));
                            break;
                    }
                    OnPropertyChanged(() => SelectedTechnicalData);
                }
            }
        }

        public ObservableCollection<object> TechnicalData
        {
            get { return _technicalData; }
            set
            {
                if (_technicalData != value)
                {
                    _technicalData = value;
                    OnPropertyChanged(() => TechnicalData);
                }
            }
        }

        public ObjectTechnicalData Object
        {
            get { return _object; }
            set
            {
                if (_object != value)
                {
                    _object = value;
                    OnPropertyChanged(() => Object);
                }
            }
        }

        public bool Approved
        {
            get { return _approved; }
            set
            {
                if (_approved != value)
                {
                    _approved = value;
                    // Runs before PropertyChanged, and because OnApproveChanged is async void the
                    // setter does not wait for the persisting call to finish.
                    OnApproveChanged(value);
                    OnPropertyChanged(() => Approved);
                }
            }
        }

        /// <summary>
        /// Outside a load, stores the new approval state for the technical object's spec number and
        /// then tells other views about it; during a load the value only mirrors stored data, so
        /// nothing is written.
        /// </summary>
        private async void OnApproveChanged(bool state)
        {
            if (_loadingData)
                return;

            await _objectHandler.ToggleTechnicalDataApproved(Object.TechnicalObject.TechnicalSpecNo, state);
            EventAggregator.GetEvent<TechnicalDataApprovalChangedEvent>().Publish(new TechnicalDataApprovalChangedEventArgs(state));
        }



        public SelectableItem<string> SelectedTypeFilter
        {
            get { return _selectedTypeFilter; }

            set
            {
                if (_selectedTypeFilter != value)
                {
                    _selectedTypeFilter = value;
                    OnPropertyChanged(() => SelectedTypeFilter);

                    // Every change of filter reloads with the item's Value ("All", "Alpha" or
                    // "Numeric"), which is why the value must not be null; re-assigning the
                    // already selected item does not reload.
                    LoadData(value.Value);
                }
            }
        }

        public ObservableCollection<SelectableItem<string>> TypeFilters
        {
            get { return _typeFilters; }

            set
            {
                if (_typeFilters != value)
                {
                    _typeFilters = value;
                    OnPropertyChanged(() => TypeFilters);
                }
            }
        }


        /// <summary>
        /// Both commands open the detail designer for one summary type, passing only the rows of
        /// that type.
        /// </summary>
        public ICommand ChangeNumericFormatCommand { get; set; }
        public ICommand ChangeAlphaFormatCommand { get; set; }

        public ObjectTechnicalDataViewModel(IDataHandler dataHandler, IDetailController detailController,
            IEventAggregator eventAggregator, ITechnicalDataNumeric technicalDataNumeric,
            ITechnicalDataAlpha technicalDataAlpha, IUpdateHandler updateHandler, IUser userInfo, IAppPermissions permissions, IObjectHandler objectHandler)
            : base(eventAggregator)
        {
            _dataHandler = dataHandler;
            _detailController = detailController;
            _technicalDataAlpha = technicalDataAlpha;
            _technicalDataNumeric = technicalDataNumeric;
            _updateHandler = updateHandler;
            _userInfo = userInfo;
            _objectHandler = objectHandler;

            // Decided once at construction, so permission changes made later are not picked up by
            // this instance.
            IsDesignerAllowed = permissions.CanUseDesigner();

            NumericDetail = _detailController.GetDetail(typeof(ObjectTechnicalNumericSummary));
            AlphaDetail = _detailController.GetDetail(typeof(ObjectTechnicalAlphaSummary));

            // Created here so the designer commands and the key lookup have a collection before
            // the first load replaces it.
            TechnicalData = new ObservableCollection<object>();
            ChangeNumericFormatCommand = Command.FromMethod(OnChangeNumericFormatCommand);
            ChangeAlphaFormatCommand = Command.FromMethod(OnChangeAlphaFormatCommand);

            TypeFilters = new ObservableCollection<SelectableItem<string>>();
            // Insertion order matters: OnNavigatedTo selects First(), so "All" is the default
            // filter.
            TypeFilters.Add(new SelectableItem<string>(Resources.ShowAllTypeDesignations, "All"));
            TypeFilters.Add(new SelectableItem<string>(Resources.ShowAlphanumericTypeDesignations, "Alpha"));
            TypeFilters.Add(new SelectableItem<string>(Resources.ShowNumericTypeDesignations, "Numeric"));

            // Subscribed for the view model's lifetime until OnNavigatedFrom unsubscribes it.
            EventAggregator.GetEvent<TechnicalDataAttributeChangedEvent>().Subscribe(OnTechnicalDataAttributeChangedEvent);

            SetupForm();
        }

        /// <summary>
        /// Enters edit mode: shows save and cancel, disables the rest of the view and marks pending
        /// changes.
        /// </summary>
        private void OnTechnicalDataAttributeChangedEvent(TechnicalDataAttributeChangedEventArgs obj)
        {
            IsSaveVisible = Visibility.Visible;
            IsCancelVisible = Visibility.Visible;
            IsEnabled = false;
            HasChanges = true;
        }

        /// <summary>
        /// Discards pending alpha edits and then numeric edits, then returns to view mode; the list
        /// is not reloaded.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await _technicalDataAlpha.Cancel();
            await _technicalDataNumeric.Cancel();

            IsSaveVisible = Visibility.Collapsed;
            IsCancelVisible = Visibility.Collapsed;
            HasChanges = false;
            IsEnabled = true;
        }

        /// <summary>
        /// Saves numeric edits before alpha edits, then leaves edit mode and reloads so the list
        /// reflects stored values.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            await _technicalDataNumeric.SaveChanges();
            await _technicalDataAlpha.SaveChanges();

            IsSaveVisible = Visibility.Collapsed;
            IsCancelVisible = Visibility.Collapsed;
            IsEnabled = true;
            HasChanges = false;

            // The key is taken before the reload because LoadDataAsync replaces TechnicalData with
            // new summary objects, so the old selected instance can no longer be matched by
            // reference.
            var key = GetSelectedTechnicalDataKey();

            // Awaited here, unlike the property-setter path, so the reselection below sees the
            // rebuilt list.
            await LoadDataAsync(SelectedTypeFilter.Value);

            if (key != null)
            {
                SelectTechnicalDataFromKey(key);
            }
        }

        private Tuple<long, string, string> GetSelectedTechnicalDataKey()
        {
            // Returns null when nothing is selected or the selection does not implement
            // ITechnicalDataDetail, and then no reselection is tried.
            if (!(SelectedTechnicalData is ITechnicalDataDetail detail))
                return null;

            return detail.GetKey();
        }

        /// <summary>
        /// Finds the first row whose key equals the saved one; Tuple equality compares the three
        /// parts by value, so a new summary with the same key matches. With no match the selection
        /// is left as it was.
        /// </summary>
        private void SelectTechnicalDataFromKey(Tuple<long, string, string> key)
        {
            foreach (var vData in TechnicalData)
            {
                if (vData is ITechnicalDataDetail d)
                {
                    if (d.GetKey().Equals(key))
                    {
                        // Going through the property publishes a new selection event for the
                        // matched row.
                        SelectedTechnicalData = vData;
                        return;
                    }
                }
            }
        }

        private void OnChangeAlphaFormatCommand()
        {
            // Exact type comparison, so only rows whose runtime type is exactly
            // ObjectTechnicalAlphaSummary are passed to the designer.
            _detailController.OpenDetailDesigner(typeof(ObjectTechnicalAlphaSummary), null, TechnicalData.Where(a => a.GetType() == typeof(ObjectTechnicalAlphaSummary)));
        }

        private void OnChangeNumericFormatCommand()
        {
            _detailController.OpenDetailDesigner(typeof(ObjectTechnicalNumericSummary), null, TechnicalData.Where(a => a.GetType() == typeof(ObjectTechnicalNumericSummary)));
        }

        /// <summary>
        /// Initial view-mode state: save and cancel stay hidden until an attribute change arrives.
        /// </summary>
        private void SetupForm()
        {
            IsSaveVisible = Visibility.Collapsed;
            IsCancelVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Wrapper for the SelectedTypeFilter setter, which cannot await; callers return before the
        /// data has loaded.
        /// </summary>
        private async void LoadData(string type)
        {
            await LoadDataAsync(type);
        }

        /// <summary>
        /// Rebuilds TechnicalData for the given filter. When no data comes back the view is
        /// disabled and the previous list is left in place. When the data has no TechnicalObject,
        /// approval is forced to false and the view is disabled, but the list is still built.
        /// </summary>
        private async Task LoadDataAsync(string type)
        {
            _loadingData = true;

            Object = await _dataHandler.GetObjectTechnicalData(_view.MchContract, _view.MchCode);

            if (Object != null)
            {
                IsEnabled = true;
                if (Object.TechnicalObject != null)
                {
                    Approved = Object.TechnicalObject.OkYesNo == TechnicalObjRefApproved.Approved;
                }
                else
                {
                    Approved = false;
                    IsEnabled = false;
                }

                var group = new List<Grouping>();
                // A new collection, not a cleared one, so any selected instance from the old list
                // is no longer in the list.
                TechnicalData = new ObservableCollection<object>();

                if (Object.TechnicalSpecAlphanums != null)
                {
                    // The compared strings are the Values given to TypeFilters in the constructor.
                    if (type == "All" || type == "Alpha")
                    {
                        foreach (var alphanum in Object.TechnicalSpecAlphanums.OrderBy(a => a.AttribNumber))
                        {
                            group.Add(new Grouping
                            {
                                AttributeNumber = alphanum.AttribNumber == null ? new double?() : alphanum.AttribNumber.GetValueOrDefault(),
                                Data = new ObjectTechnicalAlphaSummary(alphanum,
                                    Object.TechnicalAttribStd.Where(a => a.Attribute == alphanum.Attribute).FirstOrDefault()?.AttribDesc),
                                Attribute = alphanum.Attribute
                            });
                        }
                    }
                }

                if (Object.TechnicalSpecNumerics != null)
                {
                    if (type == "All" || type == "Numeric")
                    {
                        foreach (var num in Object.TechnicalSpecNumerics.OrderBy(a => a.AttribNumber))
                        {
                            group.Add(new Grouping
                            {
                                AttributeNumber = num.AttribNumber == null ? new double?() : num.AttribNumber.GetValueOrDefault(),
                                Data = new ObjectTechnicalNumericSummary(num,
                                    Object.TechnicalAttribStd.Where(a => a.Attribute == num.Attribute).FirstOrDefault()?.AttribDesc),
                                Attribute = num.Attribute
                            });
                        }
                    }
                }

                // Alpha and numeric rows are merged into one order: by attribute number, with
                // nulls first, then by Attribute. For example, numbers 2, null and 1 come out as
                // null, 1, 2.
                foreach (var data in group.OrderBy(a => a.AttributeNumber).ThenBy(a=>a.Attribute))
                {
                    TechnicalData.Add(data.Data);
                }
            }
            else
            {
                IsEnabled = false;
            }

            _loadingData = false;
        }

        /// <summary>
        /// The base handler runs first, then the navigation parameter is stored before the filter
        /// is set, because setting the filter starts the load that reads _view.
        /// </summary>
        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            _view = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);

            // On a later navigation where "All" is still selected the setter sees no change, so no
            // reload happens.
            SelectedTypeFilter = TypeFilters.First();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);

            // Matches the subscription made in the constructor, so attribute changes are no longer
            // handled after leaving the page.
            EventAggregator.GetEvent<TechnicalDataAttributeChangedEvent>().Unsubscribe(OnTechnicalDataAttributeChangedEvent);

            // Clearing the selection raises PropertyChanged but publishes no selection event,
            // since null matches no case in the setter.
            SelectedTechnicalData = null;
        }
    }
}
