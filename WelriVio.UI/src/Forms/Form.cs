/*
 * Keeps every field of a form in AllFields and derives Fields, the shown ones with their row and
 * column, from a layout. Adding a field gives it an id when it has none, the form's edit state and
 * its profile flags, and subscribes to its property changes. UpdateFields re-places the fields
 * after changes to the field list, the layout variant, the profile or a layout definition, then
 * raises LayoutChanged. Layout definitions are made lazily by GetLayout and cached by name.
 * SaveToProfile writes the cached layouts and the field flags under fixed keys, and ReadLayout and
 * LoadFieldProfile read the same keys back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using WelriVio.UI.Properties;
using WelriVio.Utility;

namespace WelriVio.UI.Forms
{
    /// <summary>
    /// The fields of a form. AllFields holds every field made for it; Fields holds those its
    /// current layout variant shows, each with its row and column. The edit state is passed to
    /// every field, and the profile keeps the user's layouts and read-only/required choices.
    /// </summary>
    public class Form : ObservableBase
    {
        public const string DefaultLayoutVariant = "Regular";

        /// <summary>
        /// The profile tree is Layouts/&lt;layout name&gt; with Rows holding the row count and
        /// Row0, Row1, ... holding each row's field ids, and Fields/&lt;field id&gt; holding
        /// IsReadOnly and IsRequired.
        /// </summary>
        private const string LayoutsKey = "Layouts";
        private const string FieldsKey = "Fields";
        private const string RowCountKey = "Rows";
        private const string RowKey = "Row";
        private const string IsReadOnlyKey = "IsReadOnly";
        private const string IsRequiredKey = "IsRequired";

        /// <summary>
        /// Filled only by GetLayout; only layouts cached here are saved by SaveToProfile or
        /// reloaded by LoadFromProfile.
        /// </summary>
        private readonly Dictionary<string, FormLayoutDef> _layouts = new Dictionary<string, FormLayoutDef>();
        private FieldEditState _editState = FieldEditState.Update;
        private string _layoutVariant = DefaultLayoutVariant;
        private bool _isDesignerAllowed;
        private ISettings _profile;

        public Form()
        {
            // Subscribed in the constructor, so every field added to AllFields, even the first,
            // goes through AllFields_CollectionChanged.
            AllFields.CollectionChanged += AllFields_CollectionChanged;
        }

        public event EventHandler LayoutChanged;

        public event EventHandler<FieldFocusRequestEventArgs> FieldFocusRequested;

        public ObservableCollection<Field> AllFields { get; } = new ObservableCollection<Field>();

        /// <summary>
        /// The fields of the current layout, in row and column order.
        /// </summary>
        public ObservableCollection<Field> Fields { get; } = new ObservableCollection<Field>();

        public FieldEditState EditState
        {
            get => _editState;
            set
            {
                // Passed on only when the value really changes; fields added later take it when
                // they are added.
                if (SetProperty(ref _editState, value))
                {
                    foreach (var item in AllFields)
                    {
                        item.EditState = value;
                    }
                }
            }
        }

        public string LayoutVariant
        {
            get => _layoutVariant;
            set
            {
                if (SetProperty(ref _layoutVariant, value))
                {
                    // A variant that has no rows falls back to the regular layout inside
                    // UpdateFields.
                    UpdateFields();
                }
            }
        }

        public bool IsDesignerAllowed
        {
            get => _isDesignerAllowed;
            set => SetProperty(ref _isDesignerAllowed, value);
        }

        /// <summary>
        /// Where the user's layouts and field choices for this form are kept.
        /// </summary>
        public ISettings Profile
        {
            get => _profile;
            set
            {
                // Setting null leaves the loaded layouts and field flags as they are.
                if (SetProperty(ref _profile, value) && value != null)
                {
                    LoadFromProfile(value);
                }
            }
        }

        public Field FindField(string id)
        {
            // When several fields share an id, the first one in AllFields wins.
            return id == null ? null : AllFields.FirstOrDefault(x => x.Id == id);
        }

        public FormLayoutDef GetLayout(string name)
        {
            // A null or empty name maps to "Regular", so GetLayout(null) and GetLayout("Regular")
            // return the same cached definition.
            name = string.IsNullOrEmpty(name) ? DefaultLayoutVariant : name;
            if (!_layouts.TryGetValue(name, out var layout))
            {
                layout = new FormLayoutDef(this, name);
                // A new definition reads its rows from the current profile, or gets null when
                // there is none; later profiles reach it through LoadFromProfile.
                layout.LoadProfileLayout(ReadLayout(_profile, name));
                _layouts.Add(name, layout);
            }

            return layout;
        }

        public void FocusOnField(Field field)
        {
            if (field == null)
            {
                return;
            }

            // The field is asked first, then FieldFocusRequested listeners get the same field.
            field.RequestFocus();
            FieldFocusRequested?.Invoke(this, new FieldFocusRequestEventArgs(field));
        }

        /// <summary>
        /// Marks the field invalid with the message shown for it.
        /// </summary>
        public static void SetFieldInvalid(Field field, string message)
        {
            SetFieldInvalid(field, new[] { message });
        }

        public static void SetFieldInvalid(Field field, IEnumerable<string> messages)
        {
            if (field == null)
            {
                throw new ArgumentNullException(nameof(field));
            }

            // The field is marked invalid even when messages is null or holds only empty strings.
            field.IsValid = false;
            foreach (var message in messages ?? Enumerable.Empty<string>())
            {
                // Empty and repeated messages are skipped, so running validation twice does not
                // list the same text twice.
                if (!string.IsNullOrEmpty(message) && !field.ValidationMessages.Contains(message))
                {
                    field.ValidationMessages.Add(message);
                }
            }
        }

        /// <summary>
        /// Marks the field with the id invalid; throws when the form has no such field.
        /// </summary>
        public void SetFieldInvalid(string fieldId, string message)
        {
            SetFieldInvalid(fieldId, new[] { message });
        }

        public void SetFieldInvalid(string fieldId, IEnumerable<string> messages)
        {
            // FindField returns null for a null id as well, so a null id also throws
            // ArgumentException here.
            var field = FindField(fieldId) ?? throw new ArgumentException("The form has no field '" + fieldId + "'", nameof(fieldId));
            SetFieldInvalid(field, messages);
        }

        public void ClearValidation()
        {
            foreach (var field in AllFields)
            {
                field.ValidationMessages.Clear();
                // Resets every field in AllFields, shown or not.
                field.IsValid = true;
            }
        }

        /// <summary>
        /// Marks every shown, editable, required field without a value as invalid, and focuses the
        /// first such field if asked to.
        /// </summary>
        /// <returns>true when no required value is missing.</returns>
        public bool ValidateRequiredFields(bool focusOnFirstInvalidField = true)
        {
            Field firstInvalid = null;
            // Only placed fields are checked, so a required field the layout does not show is
            // never reported as missing.
            foreach (var field in Fields.Where(x => x.IsVisible && x.ActualIsRequired && !x.ActualIsReadOnly && !x.HasValue))
            {
                // The field's name is passed as the first argument of the resource format.
                SetFieldInvalid(field, string.Format(CultureInfo.CurrentCulture, Resources.FieldIsRequired, field.Name));
                // Keeps the first missing field in layout order while the loop still marks every
                // other one.
                firstInvalid = firstInvalid ?? field;
            }

            if (firstInvalid != null && focusOnFirstInvalidField)
            {
                FocusOnField(firstInvalid);
            }

            return firstInvalid == null;
        }

        /// <summary>
        /// Writes the designed layouts and the fields' profile choices to the settings.
        /// </summary>
        public void SaveToProfile(ISettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            foreach (var layout in _layouts.Values)
            {
                var layoutSettings = settings.GetSubGroup(LayoutsKey).GetSubGroup(layout.Name);
                var rows = layout.ProfileRows;
                // The old count is read before it is overwritten so that stale rows get cleared:
                // with 5 rows saved before and 3 now, the loop runs for i from 0 to 4 and Row3 and
                // Row4 are cleared and left empty.
                var oldCount = layoutSettings.GetInt32(RowCountKey, 0);
                // A null ProfileRows writes a null count; ReadLayout returns no layout for a null
                // or empty count.
                layoutSettings.Set(RowCountKey, rows?.Length.ToString(CultureInfo.InvariantCulture));
                for (int i = 0; i < Math.Max(oldCount, rows?.Length ?? 0); i++)
                {
                    var rowKey = RowKey + i.ToString(CultureInfo.InvariantCulture);
                    // Rows are stored as lists, so each one is cleared before its ids are added
                    // again.
                    layoutSettings.Clear(rowKey);
                    foreach (var id in rows != null && i < rows.Length ? rows[i] : new string[0])
                    {
                        layoutSettings.AddToList(rowKey, id);
                    }
                }
            }

            // Fields whose id is null have no key to be stored under and are skipped.
            foreach (var field in AllFields.Where(x => x.Id != null))
            {
                var fieldSettings = settings.GetSubGroup(FieldsKey).GetSubGroup(field.Id);
                fieldSettings.Set(IsReadOnlyKey, field.ProfileIsReadOnly);
                fieldSettings.Set(IsRequiredKey, field.ProfileIsRequired);
            }
        }

        /// <summary>
        /// Takes the designed layouts and the fields' profile choices from the settings.
        /// </summary>
        public void LoadFromProfile(ISettings settings)
        {
            // Layouts not cached yet are not touched here; GetLayout reads them from the profile
            // on first use.
            foreach (var layout in _layouts.Values)
            {
                layout.LoadProfileLayout(ReadLayout(settings, layout.Name));
            }

            foreach (var field in AllFields)
            {
                LoadFieldProfile(settings, field);
            }

            // Re-places the fields so that loaded layouts show at once.
            UpdateFields();
        }

        /// <summary>
        /// Keeps the layouts and choices made in the designer: stores them in the profile and
        /// shows them.
        /// </summary>
        public void NotifyProfileAccepted()
        {
            if (_profile != null)
            {
                // Without a profile the designer's choices still show but are kept only in memory.
                SaveToProfile(_profile);
            }

            UpdateFields();
        }

        internal void OnLayoutDefChanged(FormLayoutDef layout)
        {
            UpdateFields();
        }

        private static string[][] ReadLayout(ISettings settings, string name)
        {
            if (settings == null)
            {
                return null;
            }

            var layoutSettings = settings.GetSubGroup(LayoutsKey).GetSubGroup(name);
            // The raw count tells a layout never saved from one with zero rows: a missing count
            // gives null, so the regular layout is used, while "0" gives an empty array, a layout
            // with no fields.
            var count = layoutSettings.Get(RowCountKey);
            if (string.IsNullOrEmpty(count))
            {
                return null;
            }

            // Empty ids are dropped from each row, and a row with no stored list becomes an empty
            // row.
            return Enumerable.Range(0, layoutSettings.GetInt32(RowCountKey, 0))
                .Select(i => layoutSettings.GetList(RowKey + i.ToString(CultureInfo.InvariantCulture))?.Where(x => x.Length > 0).ToArray() ?? new string[0])
                .ToArray();
        }

        private static void LoadFieldProfile(ISettings settings, Field field)
        {
            if (settings == null || field.Id == null)
            {
                return;
            }

            var fieldSettings = settings.GetSubGroup(FieldsKey).GetSubGroup(field.Id);
            field.ProfileIsReadOnly = ReadFlag(fieldSettings, IsReadOnlyKey);
            field.ProfileIsRequired = ReadFlag(fieldSettings, IsRequiredKey);
        }

        private static bool? ReadFlag(ISettings settings, string name)
        {
            // A missing or empty value gives null, meaning no profile choice; any other value goes
            // through GetBoolean with false as its default.
            return string.IsNullOrEmpty(settings.Get(name)) ? (bool?)null : settings.GetBoolean(name, false);
        }

        private void AllFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // A field inserted at index 3 without an id becomes "Field3"; IndexOf runs after
                // insertion, so the number is the field's position in AllFields.
                foreach (Field field in e.NewItems)
                {
                    // Layout rows name fields by id, so a field added without one gets its place.
                    field.Id ??= "Field" + AllFields.IndexOf(field);
                    field.EditState = EditState;
                    // The profile is read at once, so fields added after Profile was set still get
                    // their saved choices.
                    LoadFieldProfile(_profile, field);
                    field.PropertyChanged += Field_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (Field field in e.OldItems)
                {
                    // Unsubscribed so removed fields no longer raise LayoutChanged.
                    field.PropertyChanged -= Field_PropertyChanged;
                }
            }

            UpdateFields();
        }

        /// <summary>
        /// A shown field that appears or goes changes the layout (the Android form layout makes
        /// controls for the visible fields only).
        /// </summary>
        private void Field_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only visibility of placed fields matters; Fields stays as it is and only the event
            // is raised.
            if (e.PropertyName == nameof(Field.IsVisible) && Fields.Contains((Field)sender))
            {
                LayoutChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Places the fields of the current layout variant; without one, the regular layout is
        /// used, and without any layout every field is shown on its own row.
        /// </summary>
        private void UpdateFields()
        {
            // GetLayout makes and caches a definition for both names if they are not cached yet.
            var rows = GetLayout(_layoutVariant).Rows ?? GetLayout(DefaultLayoutVariant).Rows;
            var placed = new List<Field>();
            if (rows == null)
            {
                // Without any layout each field's row is its index in AllFields and its column is
                // 0.
                placed.AddRange(AllFields);
                for (int row = 0; row < placed.Count; row++)
                {
                    placed[row].Row = row;
                    placed[row].Column = 0;
                }
            }

            for (int row = 0; row < (rows?.Length ?? 0); row++)
            {
                for (int column = 0; column < rows[row].Length; column++)
                {
                    // Unknown ids are skipped but still use up their column: a row ["A", "X", "B"]
                    // with no field X puts A in column 0 and B in column 2. A field named twice
                    // keeps its first place.
                    var field = FindField(rows[row][column]);
                    if (field != null && !placed.Contains(field))
                    {
                        field.Row = row;
                        field.Column = column;
                        placed.Add(field);
                    }
                }
            }

            foreach (var field in AllFields.Except(placed))
            {
                // Row and column -1 mark fields that the layout does not show.
                field.Row = -1;
                field.Column = -1;
            }

            // Fields is rebuilt only when its order or members differ, yet LayoutChanged is raised
            // every time because rows and columns may have moved.
            if (!placed.SequenceEqual(Fields))
            {
                Fields.Clear();
                foreach (var field in placed)
                {
                    Fields.Add(field);
                }
            }

            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Carries the field that FocusOnField was asked to focus.
        /// </summary>
        public class FieldFocusRequestEventArgs : EventArgs
        {
            public FieldFocusRequestEventArgs(Field fieldToFocusOn)
            {
                FieldToFocusOn = fieldToFocusOn;
            }

            public Field FieldToFocusOn { get; }
        }
    }
}
