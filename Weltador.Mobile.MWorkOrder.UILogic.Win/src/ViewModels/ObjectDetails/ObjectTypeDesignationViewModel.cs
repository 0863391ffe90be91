/*
 * Backs a page that shows one object's type designation. On navigation it loads the object by
 * contract and code, wraps each alphanumeric and numeric technical spec row in a summary, and
 * fills two lists. One list is bound to the view, sorted by attribute number then description, and
 * narrowed by a swappable filter predicate. The other list is an unfiltered copy that the two
 * format commands read to build the list sent to the detail designer. OnNavigatedTo must create
 * that copy before either format command runs, and OnNavigatedFrom empties both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Windows.UI.Xaml.Navigation;
using System.Collections.ObjectModel;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Summaries;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    internal class Grouping
    {
        public double? AttributeNumber { get; set; }
        public string Attribute { get; set; }
        public object Data { get; set; }
    }

    public class ObjectTypeDesignationViewModel : ViewModelBase, IObjectTypeDesignationViewModel, INavigationAware
    {
        /// <summary>
        /// Choices offered in Filters. Any value other than Alphanumeric or Numeric is treated like
        /// All when the filter is applied.
        /// </summary>
        public enum TypeDesignationFilter
        {
            All,
            Alphanumeric,
            Numeric
        }

        /// <summary>
        /// Summary definitions for each spec type are fetched once in the constructor from the
        /// detail controller. They are not reloaded on navigation.
        /// </summary>
        private WelriVio.UI.Summaries.SummaryDef _alphanumdetail;
        private WelriVio.UI.Summaries.SummaryDef _numericdetail;
        private bool _isDesignerAllowed;
        private ViewableCollection<Object> _objectTypeDesignations;
        private Obj _object;
        private ObservableCollection<SelectableItem<TypeDesignationFilter>> _filters;
        private SelectableItem<TypeDesignationFilter> _selectedFilter;
        private String _typeDescription;

        private readonly IDataHandler _dataHandler;
        private readonly IDetailController _detailController;
        /// <summary>
        /// Holds separate summary instances built from the same rows as the displayed list. It is
        /// never filtered and is the only source for the format commands. It stays null until
        /// OnNavigatedTo receives a usable parameter.
        /// </summary>
        private ViewableCollection<Object> _initialObjectTypeDesignations;

        public SummaryDef AlphanumDetail
        {
            get { return _alphanumdetail; }
            set { if (_alphanumdetail != value) { _alphanumdetail = value; OnPropertyChanged(() => AlphanumDetail); } }
        }

        public SummaryDef NumericDetail
        {
            get { return _numericdetail; }
            set { if (_numericdetail != value) { _numericdetail = value; OnPropertyChanged(() => NumericDetail); } }
        }

        public Boolean IsDesignerAllowed
        {
            get { return _isDesignerAllowed; }
            set { if (_isDesignerAllowed != value) { _isDesignerAllowed = value; OnPropertyChanged(() => IsDesignerAllowed); } }
        }

        public ViewableCollection<Object> ObjectTypeDesignations
        {
            get { return _objectTypeDesignations; }
            set { if (_objectTypeDesignations != value) { _objectTypeDesignations = value; OnPropertyChanged(() => ObjectTypeDesignations); } }
        }

        public Obj Object
        {
            get { return _object; }
            set { if (_object != value) { _object = value; OnPropertyChanged(() => Object); } }
        }

        public ObservableCollection<SelectableItem<TypeDesignationFilter>> Filters
        {
            get { return _filters; }
            set { if (_filters != value) { _filters = value; OnPropertyChanged(() => Filters); } }
        }

        public SelectableItem<TypeDesignationFilter> SelectedFilter
        {
            get { return _selectedFilter; }
            set { if (_selectedFilter != value) { _selectedFilter = value; OnPropertyChanged(() => SelectedFilter); } }
        }

        public String TypeDescription
        {
            get { return _typeDescription; }
            set { if (_typeDescription != value) { _typeDescription = value; OnPropertyChanged(() => TypeDescription); } }
        }

        public ICommand TypeDesignationFilterSelectionChangedCommand { get; private set; }
        public ICommand ChangeNumericFormatCommand { get; private set; }
        public ICommand ChangeAlphaFormatCommand { get; private set; }


        public ObjectTypeDesignationViewModel(IDataHandler dataHandler, IDetailController detailController, IAppPermissions permissions)
        {
            _dataHandler = dataHandler;
            _detailController = detailController;

            AlphanumDetail = _detailController.GetDetail(typeof(TechnicalSpecAlphanumSummary), null);
            NumericDetail = _detailController.GetDetail(typeof(TechnicalSpecNumericSummary), null);

            IsDesignerAllowed = permissions.CanUseDesigner();
            ObjectTypeDesignations = new ViewableCollection<object>();
            // Sort is assigned before any item is added, so every summary added later is ordered
            // by the Sort comparison rather than by insertion order.
            ObjectTypeDesignations.Sort = Sort;
            TypeDesignationFilterSelectionChangedCommand = Command.FromMethod(OnTypeDesignationFilterSelectionChangedCommand);
            ChangeNumericFormatCommand = Command.FromMethod(OnChangeNumericFormatCommand);
            ChangeAlphaFormatCommand = Command.FromMethod(OnChangeAlphaFormatCommand);
        }

        /// <summary>
        /// Runs as async void, so the page can show before the await finishes. If the parameter
        /// does not yield an ObjectNavParam, nothing is reset: the old lists, description and
        /// filters remain.
        /// </summary>
        public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<String, object> state)
        {
            var navParam = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
            if (navParam != null)
            {
                Object = await _dataHandler.GetObjectDetailsWithTypeDesignationAsync(navParam.MchContract, navParam.MchCode);

                // The lists are cleared only after the fetch completes, so the previous object's
                // items stay visible while loading.
                ObjectTypeDesignations.Clear();
                _initialObjectTypeDesignations = new ViewableCollection<object>();

                if (Object != null)
                {
                    // The description comes from the first type designation only. When there is
                    // none, TypeDescription keeps the value from the previous navigation.
                    if (Object.TypeDesignationFields.TypeDesignations.Any())
                    {
                        TypeDescription = Object.TypeDesignationFields.TypeDesignations.FirstOrDefault().Description;
                    }

                    if (Object.TypeDesignationFields.TechnicalSpecAlphanums.IsAny())
                    {
                        // Alphanumeric rows are added before numeric ones, but the collection's
                        // Sort decides the displayed order, so alphanumeric and numeric summaries
                        // end up interleaved by attribute number.
                        foreach (var technicalSpecAlphnumeric in Object.TypeDesignationFields.TechnicalSpecAlphanums)
                        {
                            ObjectTypeDesignations.Add(new TechnicalSpecAlphanumSummary(technicalSpecAlphnumeric));
                            // A second summary is built instead of reusing the displayed one, so
                            // the two lists hold different instances for the same row.
                            _initialObjectTypeDesignations.Add(new TechnicalSpecAlphanumSummary(technicalSpecAlphnumeric));
                        }
                    }
                    
                    if (Object.TypeDesignationFields.TechnicalSpecNumerics.IsAny())
                    {
                        foreach (var technicalSpecNumeric in Object.TypeDesignationFields.TechnicalSpecNumerics)
                        {
                            ObjectTypeDesignations.Add(new TechnicalSpecNumericSummary(technicalSpecNumeric));
                            _initialObjectTypeDesignations.Add(new TechnicalSpecNumericSummary(technicalSpecNumeric));
                        }
                    }
                }
                
                // Runs even when no object was found, so the filter list is always rebuilt after a
                // successful parameter read.
                LoadFilters();
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<String, Object> state)
        {
            if (ObjectTypeDesignations.Any())
            {
                ObjectTypeDesignations.Clear();
            }

            // The null check covers leaving the page when OnNavigatedTo never created the copy,
            // for example when the parameter could not be read.
            if (_initialObjectTypeDesignations != null && _initialObjectTypeDesignations.Any())
            {
                _initialObjectTypeDesignations.Clear();
            }
        }

        private void OnTypeDesignationFilterSelectionChangedCommand()
        {
            // With no selection the full list is shown, the same as choosing All.
            if (SelectedFilter == null)
            {
                ObjectTypeDesignations.Filter = FilterAll;
                return;
            }

            switch(SelectedFilter.Value)
            {
                case TypeDesignationFilter.Alphanumeric:
                    ObjectTypeDesignations.Filter = FilterAlphanumeric;
                    break;
                case TypeDesignationFilter.Numeric:
                    ObjectTypeDesignations.Filter = FilterNumeric;
                    break;
                default:
                    ObjectTypeDesignations.Filter = FilterAll;
                    break;
            }
        }

        private bool FilterAlphanumeric(object parameter)
        {
            if (parameter != null)
            {
                // Only alphanumeric summaries pass. Null and every other type are hidden.
                return parameter is TechnicalSpecAlphanumSummary ? true : false;
            }

            return false;
        }

        private bool FilterNumeric(object parameter)
        {
            // Only numeric summaries pass. Alphanumeric summaries, null and any other type are
            // hidden.
            if (parameter != null)
            {
                if (parameter is TechnicalSpecAlphanumSummary)
                {
                    return false;
                }
                if (parameter is TechnicalSpecNumericSummary)
                {
                    return true;
                }
            }
            return false;
        }

        private bool FilterAll(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Builds a new filter list on each navigation and selects All. Setting SelectedFilter here
        /// only raises a change notification; the collection's Filter changes only when
        /// TypeDesignationFilterSelectionChangedCommand runs.
        /// </summary>
        private void LoadFilters()
        {
            var filters = new ObservableCollection<SelectableItem<TypeDesignationFilter>>();
            filters.Add(new SelectableItem<TypeDesignationFilter>(Resources.ShowAllTypeDesignations, TypeDesignationFilter.All));
            filters.Add(new SelectableItem<TypeDesignationFilter>(Resources.ShowAlphanumericTypeDesignations, TypeDesignationFilter.Alphanumeric));
            filters.Add(new SelectableItem<TypeDesignationFilter>(Resources.ShowNumericTypeDesignations, TypeDesignationFilter.Numeric));
            Filters = filters;

            SelectedFilter = Filters.FirstOrDefault();
        }

        /// <summary>
        /// Orders first by attribute number and then by description.
        /// Comparer&lt;double?&gt;.Default puts null before any number, so numbers 2, null, 1 come
        /// out as null, 1, 2. Two items both numbered 3 with descriptions "Width" and "Length" are
        /// ordered "Length", "Width".
        /// </summary>
        private int Sort(object a, object b)
        {
            var xAttribNum = GetAttribNum(a);
            var yAttribNum = GetAttribNum(b);

            int attribNumResult = Comparer<double?>.Default.Compare(xAttribNum, yAttribNum);
            if (attribNumResult != 0)
                return attribNumResult;

            var xAttribDesc = GetAttribDesc(a);
            var yAttribDesc = GetAttribDesc(b);
            return Comparer<string>.Default.Compare(xAttribDesc, yAttribDesc);
        }

        private double? GetAttribNum(Object obj)
        {
            // Each spec type keeps its attribute number on a different row property, so the type
            // must be checked before reading it.
            if (obj is TechnicalSpecNumericSummary)
            {
                var technicalSpecSummary = obj as TechnicalSpecNumericSummary;
                return technicalSpecSummary.TechnicalSpecNumericRow.AttribNumber == null ? (double?)null : technicalSpecSummary.TechnicalSpecNumericRow.AttribNumber;
            }

            if (obj is TechnicalSpecAlphanumSummary)
            {
                var technicalSpecAlphaSummary = obj as TechnicalSpecAlphanumSummary;
                return technicalSpecAlphaSummary.TechnicalSpecAlphanumRow.AttribNumber == null ? (double?)null : technicalSpecAlphaSummary.TechnicalSpecAlphanumRow.AttribNumber;
            }

            // Objects of any other type get no number and therefore sort together with
            // null-numbered summaries.
            return null;
        }

        private string GetAttribDesc(Object obj)
        {
            if (obj is TechnicalSpecNumericSummary)
            {
                var technicalSpecSummary = obj as TechnicalSpecNumericSummary;
                // The description comes from the standard attribute row, not the spec row, for
                // both summary types.
                return technicalSpecSummary.TechnicalAttribStdRow.AttribDesc;
            }

            if (obj is TechnicalSpecAlphanumSummary)
            {
                var technicalSpecAlphaSummary = obj as TechnicalSpecAlphanumSummary;
                return technicalSpecAlphaSummary.TechnicalAttribStdRow.AttribDesc;
            }

            // A null description sorts before any text when attribute numbers tie.
            return null;
        }

        private void OnChangeAlphaFormatCommand()
        {
            // The list is built from the unfiltered copy, so the current view filter does not
            // limit what the designer receives.
            var summaries = new ViewableCollection<TechnicalSpecAlphanumSummary>();

            // Uses the same order as Sort: attribute number with null first, then description. The
            // designer therefore sees the rows in the same sequence as the page.
            foreach (var summary in _initialObjectTypeDesignations.OfType<TechnicalSpecAlphanumSummary>().OrderBy(x => x.TechnicalSpecAlphanumRow.AttribNumber).ThenBy(x => x.TechnicalAttribStdRow.AttribDesc))
            {
                summaries.Add(summary);
            }

            _detailController.OpenDetailDesigner(typeof(TechnicalSpecAlphanumSummary), null, summaries);
        }

        private void OnChangeNumericFormatCommand()
        {
            var summaries = new ViewableCollection<TechnicalSpecNumericSummary>();

            // Same ordering as the alphanumeric command, applied to numeric summaries only. It
            // reads the numeric spec row's attribute number.
            foreach (var summary in _initialObjectTypeDesignations.OfType<TechnicalSpecNumericSummary>().OrderBy(x => x.TechnicalSpecNumericRow.AttribNumber).ThenBy(x => x.TechnicalAttribStdRow.AttribDesc))
            {
                summaries.Add(summary);
            }

            // Passes the numeric summary type so the designer works on the same definition that
            // the constructor loaded into NumericDetail.
            _detailController.OpenDetailDesigner(typeof(TechnicalSpecNumericSummary), null, summaries);
        }
    }
}
