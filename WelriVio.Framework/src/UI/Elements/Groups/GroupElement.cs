/*
 * Builds a form from a metadata group and keeps it in step with the bound record in both
 * directions. Initialization resolves the group and its entity's table, then creates one field per
 * group entry that names an attribute: a typed field when the table has a matching member,
 * otherwise a text field. Each field is linked to its metadata entry. On every data change the
 * fields' visible, read-only and required states are re-evaluated and their values are copied from
 * the record while write-back is suppressed. Later edits by the user go through Field_ValueChanged
 * into the record.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.Database;
using WelriVio.Framework.Extensions;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Elements.Groups
{
    /// <summary>
    /// A group of fields (a form) showing attributes of the bound record. Each field shows the
    /// record's value, and a value the user enters is written back into the record; visibility,
    /// editability and required state follow the field's expressions.
    /// </summary>
    public class GroupElement : ElementBase
    {
        private readonly IMetadata _metadata;
        /// <summary>
        /// Links each created field to its metadata entry. OnInitialize fills it; OnDataChanged,
        /// the value-change handler and GetSelectAttributes read it.
        /// </summary>
        private readonly Dictionary<Field, CpiField> _fields = new Dictionary<Field, CpiField>();
        private CpiGroup _group;
        /// <summary>
        /// Stays true while OnDataChanged copies record values into the fields. Without it, each
        /// copied value would raise ValueChanged and be written straight back into the record.
        /// </summary>
        private bool _updatingFields;

        public Form Form { get; } = new Form();

        public GroupElement(IMetadata metadata)
        {
            _metadata = metadata;
        }

        protected override bool OnInitialize()
        {
            // When the group cannot be found, initialization returns false and no fields are
            // created.
            _group = _metadata.FindGroup(ProjectionName, Content?.Group);
            if (_group == null)
            {
                return false;
            }

            // A label given in the content override takes precedence over the group's own label.
            Label = Content.Override?.Label ?? _group.Label;
            var table = _metadata.GetTableForEntityName(_group.Entity);
            // Entries without a field or without an attribute are skipped. A group with null
            // content produces an empty form.
            foreach (var cpiField in _group.Content?.Select(x => x.Field).Where(x => x?.Attribute != null) ?? Enumerable.Empty<CpiField>())
            {
                var member = table?.FindMemberByPropertyName(cpiField.Attribute);
                // When the table is unknown or has no member for the attribute, a plain text field
                // is used.
                var field = member == null ? new TextField() : WelriVio.Framework.UI.Forms.FormBuilder.CreateFieldForMetaDataMember(member);
                field.Id = cpiField.Attribute;
                // The label falls back to the attribute name, and the label is shown unless the
                // metadata says otherwise.
                field.Name = cpiField.Label ?? cpiField.Attribute;
                field.ShowLabel = cpiField.ShowLabel ?? true;
                field.SizeHint = cpiField.ControlSize.ToSizeHint();
                field.ValueChanged += Field_ValueChanged;
                _fields.Add(field, cpiField);
                Form.AllFields.Add(field);
            }

            return true;
        }

        protected override bool OnLoad() => true;

        protected override bool CalculateIsVisible()
        {
            // The offline visibility expression takes precedence over the general one, and true is
            // passed to RunCheck as its default.
            return base.CalculateIsVisible() && RunCheck(_group?.OfflineVisible ?? _group?.Visible, true);
        }

        public Field FindField(string attribute) => Form.FindField(attribute);

        protected override void OnDataChanged()
        {
            base.OnDataChanged();

            // The flag is reset in finally, so an exception part-way through cannot leave
            // write-back switched off.
            _updatingFields = true;
            try
            {
                var canEdit = ViewData?.CanEdit ?? false;
                foreach (var entry in _fields)
                {
                    var field = entry.Key;
                    var cpiField = entry.Value;
                    field.IsVisible = RunCheck(cpiField.OfflineVisible ?? cpiField.Visible, true);
                    // A field is read-only when the view data cannot edit (null view data counts
                    // as cannot edit), when the record has no remote row, or when the editable
                    // check fails. For example, with canEdit true, a remote row present and
                    // Editable evaluating false, the field is read-only.
                    field.IsReadOnly = !canEdit || Record?.GetRemoteRow() == null || !RunCheck(cpiField.OfflineEditable ?? cpiField.Editable, true);
                    // Unlike visibility and editability, the required state passes false as
                    // RunCheck's default.
                    field.IsRequired = RunCheck(cpiField.OfflineRequired ?? cpiField.Required, false);
                    field.Value = Record?[cpiField.Attribute];
                }
            }
            finally
            {
                _updatingFields = false;
            }
        }

        private void Field_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The change is ignored while fields are being filled from the record, when there is
            // no record, or when the sender is not a field created by this group.
            if (!_updatingFields && Record != null && _fields.TryGetValue((Field)sender, out var cpiField))
            {
                Record.Assign(cpiField.Attribute, ((Field)sender).Value);
            }
        }

        /// <summary>
        /// Requests each field's attribute plus the group's extra select attributes. How duplicates
        /// are handled depends on the collection passed in.
        /// </summary>
        public override void GetSelectAttributes(ICollection<string> attributes)
        {
            foreach (var cpiField in _fields.Values)
            {
                attributes.Add(cpiField.Attribute);
            }

            foreach (var attribute in _group?.SelectAttributes ?? Enumerable.Empty<string>())
            {
                attributes.Add(attribute);
            }
        }
    }
}
