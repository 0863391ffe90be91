/*
 * Builds a form for browsing the rows of a database table. The user picks a table from a combo and
 * then one or more columns, and rows are read into two lists: one holds only the selected columns
 * for display, the other holds every column for detail lookup. Picking a table resets all state
 * and preselects key and name-like columns. Column-selection and keyword changes are forwarded to
 * handlers supplied by the caller. A version counter discards row loads that finish after a newer
 * load or a table change, and GetRowAtPosition maps a position in the filtered display back to a
 * full row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Threading.Tasks;
using WelriVio.AppData.Database;
using WelriVio.AppData.Model;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Model;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.Data
{
    public class DatabaseTablesFormData : FormData
    {
        public const string FormName = "Database Tables";

        //Reference fields
        private readonly IDatabaseController _dbController;
        private TextField _noDataTextField;
        private ComboField _tableComboField;
        private ComboMultiSelectField _columnsComboMultiSelectField;
        private TextField _filterByColumn;
        
        //parameter fields
        private WelriVio.Data.ITable _selectedTable;
        private List<IMetaDataMember> _selectedTableDataMembers;
        private IEnumerable<SelectableItem<IMetaDataMember>> _selectableColumnMeta;
        private IEnumerable<SelectableItem<IMetaTable>> _selectableTableMeta;
        private List<SortedDictionary<string, string>> _columnsToDisplay;
        private List<Dictionary<string, string>> _allColumns;
        private readonly EventHandler<ValueChangedEventArgs> _columnsSelectionChangedEventHandler;
        private readonly EventHandler<ValueChangedEventArgs> _filterByColumnChangedEventHandler;
        /// <summary>
        /// The last filter text; GetRowAtPosition applies it to ColumnsToDisplay so row positions
        /// match the filtered list shown to the user.
        /// </summary>
        private string _filterQuery;
        /// <summary>
        /// Incremented by each LoadRowData and by ResetForm; a load compares its captured value
        /// after the await and drops its rows if the two differ.
        /// </summary>
        private int _loadVersion;
        
        //Implemented fields
        public IEnumerable<SelectableItem<IMetaDataMember>> SelectableColumnMeta
        {
            get => _selectableColumnMeta;
            // Unlike the other properties, this setter raises the change notification on every
            // assignment, even when the same instance is assigned again.
            set
            {
                _selectableColumnMeta = value;
                OnPropertyChanged(() => SelectableColumnMeta);
            }
        }

        public IEnumerable<SelectableItem<IMetaTable>> SelectableTableMeta
        {
            get => _selectableTableMeta;
            set
            {
                if (_selectableTableMeta != value)
                {
                    _selectableTableMeta = value;
                    OnPropertyChanged(() => SelectableTableMeta);
                }
            }
        }

        public List<SortedDictionary<string, string>> ColumnsToDisplay
        {
            get => _columnsToDisplay;
            set
            {
                if (_columnsToDisplay != value)
                {
                    _columnsToDisplay = value;
                    OnPropertyChanged(() => ColumnsToDisplay);
                }
            }
        }

        public List<Dictionary<string, string>> AllColumns
        {
            get => _allColumns;
            set
            {
                if (_allColumns != value)
                {
                    _allColumns = value;
                    OnPropertyChanged(() => AllColumns);
                }
            }
        }

        public string FilterQuery
        {
            get => _filterQuery;
            set
            {
                if (_filterQuery != value)
                {
                    _filterQuery = value;
                    OnPropertyChanged(() => FilterQuery);
                }
            }
        }
        /// <summary>
        /// Number of columns used by the last load that completed without being superseded;
        /// ResetForm sets it back to 0 when the table changes.
        /// </summary>
        public int ColumnsSelectedCount { get; private set; }


        public DatabaseTablesFormData(IDatabaseController dbController, EventHandler<ValueChangedEventArgs> columnsSelectionChangedEventHandler, EventHandler<ValueChangedEventArgs> filterByColumnChangedEventHandler)
        {
            _dbController = dbController;
            AllColumns = new List<Dictionary<string, string>>();
            ColumnsToDisplay = new List<SortedDictionary<string, string>>();
            _columnsSelectionChangedEventHandler = columnsSelectionChangedEventHandler;
            _filterByColumnChangedEventHandler = filterByColumnChangedEventHandler;
            
            //Combo field options
            var tableList = _dbController.GetMetaModel().GetTables();
            // Only tables whose TableImplementation is nonzero are offered, sorted by their label,
            // which is the table name.
            SelectableTableMeta = tableList
                .Where(x => x.TableImplementation != 0) 
                .Select(t => SelectableItem<IMetaTable>.Create(t.TableName, t)).OrderBy(x => x.Label).ToArray();

            // The table combo built in OnSetupForm takes SelectableTableMeta as its items, so the
            // list is filled before the form is set up.
            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var form = new Form();

            // The combo starts with the localized prompt text as its value rather than with a
            // table.
            _tableComboField = new ComboField {Name = Strings.Tables, ItemsSource = SelectableTableMeta, Value = Strings.SelectTable};

            _tableComboField.ValueChanged += TableComboField_OnValueChanged;
            
            // The columns combo, the keyword field and the no-data text start hidden; the table
            // and column handlers below reveal them.
            _columnsComboMultiSelectField = new ComboMultiSelectField {Name = Strings.Columns, IsVisible = false};
            _columnsComboMultiSelectField.ValueChanged += ColumnsComboMultiSelectField_OnValueChanged;
            
            _filterByColumn = new TextField {Name = Strings.KeywordSearch, ContentType = ContentType.Text, MaxLength = 100, IsReadOnly = false, IsVisible = false};
            // Keyword changes go straight to the caller's handler; this class stores the query
            // only when FilterDataByKey is called.
            _filterByColumn.ValueChanged += _filterByColumnChangedEventHandler;

            _noDataTextField = new TextField {Value = Strings.NoDataAvailable, IsReadOnly = true, IsVisible = false };

            form.AllFields.Add(_tableComboField);
            form.AllFields.Add(_columnsComboMultiSelectField);
            form.AllFields.Add(_filterByColumn);
            form.AllFields.Add(_noDataTextField);
            
            // Compact stacks every field on its own row, while Regular puts the table and column
            // combos side by side; Compact is the starting variant.
            form.GetLayout("Compact").SetDefaultLayout(new[]
            {
                new[] { _tableComboField.Id },
                new[] { _columnsComboMultiSelectField.Id },
                new[] { _filterByColumn.Id },
                new[] { _noDataTextField.Id },
            });
            
            form.GetLayout("Regular").SetDefaultLayout(new[]
            {
                new[] { _tableComboField.Id, _columnsComboMultiSelectField.Id },
                new[] { _filterByColumn.Id },
                new[] { _noDataTextField.Id },
            });
            
            form.LayoutVariant = "Compact";

            return form;
        }

        private void ColumnsComboMultiSelectField_OnValueChanged(object sender, ValueChangedEventArgs valueChangedEventArgs)
        {

            // The value may be null or any IEnumerable; Cast throws InvalidCastException if an
            // element is not an ISelectableItem<IMetaDataMember>.
            var selectedColumns = (sender as ComboMultiSelectField)?.Value as IEnumerable;
            
            IEnumerable<ISelectableItem<IMetaDataMember>> selectedItems = (selectedColumns == null) ? null : selectedColumns.Cast<ISelectableItem<IMetaDataMember>>();
            
            // Keyword search is shown only while at least one column is selected; a null selection
            // counts as none.
            if (selectedItems?.Count() > 0)
            {
                InitFilterByColumnField(isVisible: true);
            }
            else
            {
                InitFilterByColumnField(isVisible: false);
            }
            
            // Forwarded after the visibility update, so the caller's handler sees the keyword
            // field already in its new state.
            _columnsSelectionChangedEventHandler?.Invoke(sender, valueChangedEventArgs);
           
        }

        private void TableComboField_OnValueChanged(object sender, ValueChangedEventArgs valueChangedEventArgs)
        {
            // Reset first so that rows, the count, the filter and field visibility from the
            // previous table never carry over, and any load still running is discarded.
            ResetForm();
            
            var table = valueChangedEventArgs.NewValue as IMetaTable;
 
            _selectedTable = _dbController.CreateDataContext().GetTable(table);

            // A table with no rows shows the no-data message and stops before column choices are
            // built. If GetTable returns null, the ?. makes this comparison false and the null is
            // caught by the check below.
            if (_selectedTable?.GetEnumerator().MoveNext() == false)
            {
                DisplayNoDataMessage(true);
                return;
            }
            
            _selectedTableDataMembers = _selectedTable?.Entity.DataMembers.ToList();
            
            
            // Column choices are labelled and sorted by PropertyName; the result is null only when
            // no table was obtained.
            SelectableColumnMeta = _selectedTableDataMembers?.Select(dm => SelectableItem<IMetaDataMember>.Create(dm.PropertyName, dm)).ToArray().OrderBy(x => x.Value.PropertyName);

            if (SelectableColumnMeta == null)
            {
                DisplayNoDataMessage(true);
            }
            else
            {
                InitColumnComboField(isVisible: true);
            
                InitFilterByColumnField(isVisible: false);
            }

            // Runs after both branches of the check above; with no column choices,
            // GetDefaultSelectedColumns returns an empty array.
            _columnsComboMultiSelectField.Value = GetDefaultSelectedColumns();
        }

        /// <summary>
        /// Defaults are the server primary keys, or the primary keys if there are none, followed by
        /// every column whose ColumnName is exactly "description" or "name" and is not already
        /// chosen. For example, columns Id (primary key), name and qty give [Id, name], with order
        /// inside each group following PropertyName.
        /// </summary>
        private SelectableItem<IMetaDataMember>[] GetDefaultSelectedColumns()
        {
            var defaultColumnList = new List<SelectableItem<IMetaDataMember>>();
            
            if (SelectableColumnMeta != null)
            {
                foreach (var x in SelectableColumnMeta.Where(x => x.Value.ServerPrimaryKey))
                {
                    defaultColumnList.Add(x);
                }

                if (defaultColumnList.Count == 0)
                {
                    foreach (var x in SelectableColumnMeta.Where(x => x.Value.PrimaryKey))
                    {
                        defaultColumnList.Add(x);
                    }
                }

                foreach (var x in SelectableColumnMeta)
                {
                    if ((x.Value.ColumnName == "description" || x.Value.ColumnName == "name") &&
                        !defaultColumnList.Contains(x))
                    {
                        defaultColumnList.Add(x);
                    }
                }
            }
            
            return defaultColumnList.ToArray();
        }

        /// <summary>
        /// Records the query for GetRowAtPosition, then keeps the rows where any shown value
        /// contains the query, ignoring case through ToLower. For example, "ab" matches a row
        /// holding "CAB". A null or empty query returns ColumnsToDisplay itself; otherwise a new
        /// list is returned.
        /// </summary>
        public List<SortedDictionary<string, string>> FilterDataByKey(string queryText)
        {
            FilterQuery = queryText;
            if(!string.IsNullOrEmpty(queryText))
            {
                var columns=ColumnsToDisplay.Where(item => item.Any(i => i.Value.ToLower().Contains(queryText.ToLower())))
                        .ToList();
                return columns;
            }
            return ColumnsToDisplay;
        }
 
        public async Task LoadRowData(ComboMultiSelectField comboMultiSelectField)
        {
            // A null argument falls back to this form's own column field.
            comboMultiSelectField = comboMultiSelectField ?? _columnsComboMultiSelectField;
            
            ClearPreviousData();
            // Old rows are cleared before the version is taken, so the lists stay empty while
            // loading and any earlier load still running will see a newer version and not append.
            var loadVersion = ++_loadVersion;
            
            var selectedColumns = comboMultiSelectField?.Value as IEnumerable;
            
            WelriVio.Database.IMetaDataMember[] selectedColumnDataMembers =
                    (selectedColumns == null) ? null : selectedColumns.Cast<ISelectableItem<IMetaDataMember>>().Select(x => x.Value).OrderBy(x => x.PropertyName).ToArray();
            
            //Guard clause if no selected column can be found, return
            if (selectedColumnDataMembers == null || selectedColumnDataMembers.Length == 0)
            {
                // With no columns selected, both lists stay empty and ColumnsSelectedCount keeps
                // its previous value.
                return;
            }
            
            // The rows are read on a worker thread into local lists, which are copied into
            // ColumnsToDisplay and AllColumns after the await.
            var table = _selectedTable;
            // Copied to locals so the worker keeps reading the table that was current when the
            // load began, even if the user picks another table meanwhile.
            var dataMembers = _selectedTableDataMembers;
            var displayRows = new List<SortedDictionary<string, string>>();
            var allRows = new List<Dictionary<string, string>>();
            // Each non-null item yields a full row keyed by PropertyName, plus a display row for
            // the selected members; null values become the text "null". Dictionary.Add throws if
            // two members share a PropertyName, which faults the task.
            var loadColumnDataTask = Task.Run(() =>
            {
                foreach (var item in table)
                {
                    if (item != null)
                    {
                        var selectedColumnSortedDict = new SortedDictionary<string, string>();
                        var allColumnDict = new Dictionary<string, string>();
                        foreach (var x in dataMembers)
                        {
                            var value = x.GetValue(item) ?? "null";
                            allColumnDict.Add(x.PropertyName, value.ToString());
                            
                            if (selectedColumnDataMembers.Contains(x))
                            {
                                selectedColumnSortedDict.Add(x.PropertyName, value.ToString());
                            }
                        }

                        // A row with any selected value goes into both lists; a row with none
                        // still goes into AllColumns.
                        if (selectedColumnSortedDict.Any())
                        {
                            displayRows.Add(selectedColumnSortedDict);
                            allRows.Add(allColumnDict);
                        }
                        else if (allColumnDict.Any())
                        {
                            allRows.Add(allColumnDict);
                        }
                    }
                }
            });
            
            await loadColumnDataTask;
            
            // For example, a load takes version 3, the user picks another table and ResetForm
            // makes it 4, so when this load resumes 3 != 4 and its rows are dropped.
            if (loadVersion != _loadVersion)
            {
                return;
            }
            
            // Appended to the existing list instances rather than assigned, so the property
            // setters raise no change notification here.
            ColumnsToDisplay.AddRange(displayRows);
            AllColumns.AddRange(allRows);
            
            if (loadColumnDataTask.IsCompleted && !loadColumnDataTask.IsFaulted)
            {
                ColumnsSelectedCount = selectedColumnDataMembers.Length;
            }
        }

        private void ResetForm()
        {
            ColumnsSelectedCount = 0;
            // Bumping the version makes any in-flight LoadRowData drop its results.
            _loadVersion++;
            AllColumns.Clear();
            ColumnsToDisplay.Clear();
            DisplayNoDataMessage(false);
            InitColumnComboField(isVisible: false);
            InitFilterByColumnField(isVisible: false);
            ClearFilterQuery();
        }

        private void ClearPreviousData()
        {
            AllColumns.Clear();
            ColumnsToDisplay.Clear();
        }

        private void InitColumnComboField(bool isVisible)
        {
            if (isVisible)
            {
                _columnsComboMultiSelectField.ItemsSource = SelectableColumnMeta;
            }
            else
            {
                // Hiding the column combo also clears its selection and its items.
                _columnsComboMultiSelectField.Value = null;
                _columnsComboMultiSelectField.ItemsSource = new List<ISelectableItem>();
            }

            _columnsComboMultiSelectField.IsVisible = isVisible;
        }

        private void InitFilterByColumnField(bool isVisible)
        {
            _filterByColumn.IsVisible = isVisible;
        }

        private void DisplayNoDataMessage(bool displayMessage)
        {
            _noDataTextField.IsVisible = displayMessage;
        }

        /// <summary>
        /// With a filter, matching rows of ColumnsToDisplay are found by the same test as
        /// FilterDataByKey, and the AllColumns row at each match's index is picked by position. For
        /// example, if the filter matches display rows 0 and 2, position 1 returns AllColumns[2].
        /// Without a filter, this returns AllColumns[position], or null when position is at or past
        /// the end.
        /// </summary>
        public Dictionary<string, string> GetRowAtPosition(int position)
        {
            Dictionary<string, string> rowData = null;
            if (!string.IsNullOrEmpty(FilterQuery))
            {
                return ColumnsToDisplay.Select((item, index) => new { item, index })
                    .Where(x => x.item.Any(i => i.Value.ToLower().Contains(FilterQuery.ToLower())))
                    .Select(x => AllColumns[x.index])
                    .ToList()[position];
            }
            if (position < AllColumns.Count)
            {
                rowData = AllColumns[position];
            }
            
            return rowData;
        }
        
        public void ClearFilterQuery()
        {
            // Clears both the field text and the stored query, so GetRowAtPosition goes back to
            // unfiltered positions.
            _filterByColumn.Value = string.Empty;
            FilterQuery = string.Empty;
        }
    }
}
