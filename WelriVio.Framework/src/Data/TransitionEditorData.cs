/*
 * TransitionEditorData turns one TransitionData into a Form for the transition editor. The form
 * holds a read-only name field with any stored error, a header, read-only primary-key fields, and
 * then one field per transition change, sorted by label. Change fields are bound to the Value of
 * their TransitionChange objects, so edits in the form update the same list that Send later passes
 * to Resend. The form is editable only when the transition row's operation is an insert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Forms;
using WelriVio.Localization;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// Represents the visual content of a transition to be presented in the  TransitionEditor. 
    /// </summary>
    public sealed class TransitionEditorData : ObservableBase
    {
        // ***
        // *** Fields
        // ***
        #region Fields
        private readonly TransitionData _transition;
        private readonly IMetaModel _metaModel;
        private readonly List<TransitionChange> _changes;
        private readonly Form _form;
        #endregion

        // ***
        // *** Properties
        // ***
        public Form Form
        {
            get { return _form; }
        }

        // ***
        // *** Constructors
        // ***
        #region Constructors
        /// <summary>
        /// Creates an instance of the  TransitionEditorData class.
        /// </summary>
        public TransitionEditorData(TransitionData transition, IMetaModel metaModel)
        {
            _transition = transition;
            _metaModel = metaModel;
            // The changes are materialised once so that the bound fields and Send work on the same
            // objects.
            _changes = transition.GetTransitionChanges().ToList();

            _form = new Form();
            _form.EditState = _transition.TransitionRow.Operation == OperationType.Insert ? FieldEditState.Update : FieldEditState.ReadOnly;
            SetupForm(metaModel);
        }
        #endregion

        /// <summary>
        /// Adds the necessary fields to present the transition.
        /// </summary>
        private void SetupForm(IMetaModel metaModel)
        {
            // *** Add transaction type
            var transactionField = new TextField { Name = Strings.Transaction, Value = _transition.GetTransitionName(metaModel), IsReadOnly = true };
            _form.AllFields.Add(transactionField);
            _form.Fields.Add(transactionField);

            // When an error message is present, iOS shows it as a separate read-only Error field,
            // while other platforms mark the transaction field invalid and attach the message as
            // its validation text.
            if (!string.IsNullOrEmpty(_transition.TransitionRow.ErrorMessage))
            {
                if (DeviceInfo.OperatingSystem == OperatingSystem.iOS)
                {
                    var transactionErrorTextField = new TextField { Name = Strings.Error, Value = _transition.TransitionRow.ErrorMessage, IsReadOnly = true };
                    _form.AllFields.Add(transactionErrorTextField);
                    _form.Fields.Add(transactionErrorTextField);
                }
                else
                {
                    transactionField.IsValid = false;
                    transactionField.ValidationMessages.Add(_transition.TransitionRow.ErrorMessage);
                }
            }

            // *** Add heading
            var transactionDataField = new HeaderField { Name = Strings.TransactionData, Value = Strings.TransactionData };
            _form.AllFields.Add(transactionDataField);
            _form.Fields.Add(transactionDataField);

            // *** Fill in the transaction data
            SetupTransitionValues();
        }

        /// <summary>
        /// Load all table data to be sent in the transition
        /// </summary>
        private void SetupTransitionValues()
        {
            // The row's primary-key string is parsed against the metadata into property name and
            // value pairs; ToDictionary throws if two key parts share a property name.
            foreach (var member in ObjPrimaryKey.FromKeyRef(_metaModel, _transition.TransitionRow.TableName, _transition.TransitionRow.PrimaryKeyString).Values.ToDictionary(v => v.Item1.PropertyName, v => v.Item2.ToString()))
            {
                // Single quotes are trimmed from the two ends only, so a key value written as
                // 'A12' is shown as A12 while any inner quotes stay.
                var field = new TextField { Name = member.Key, Value = member.Value.Trim(new[]{'\'' }), IsReadOnly = true };
                _form.AllFields.Add(field);
                _form.Fields.Add(field);
            }

            var fields = new List<Field>();
            foreach (var change in _changes)
            {
                Field field;

                // A change with a metadata member gets a field built from that member; a change
                // without one falls back to a plain text field named after its FieldName.
                if (change.Member != null)
                {
                    field = UI.Forms.FormBuilder.CreateFieldForMetaDataMember(change.Member);
                }
                else
                {
                    field = new TextField { Name = change.FieldName };
                }

                field.Id = change.FieldName;
                field.SetBinding(change, nameof(TransitionChange.Value));
                fields.Add(field);
            }

            // Key fields keep their key order ahead of all change fields, and only the change
            // fields are sorted by label.
            foreach (var f in fields.OrderBy(x=>x.Label))
            {
                _form.AllFields.Add(f);
                _form.Fields.Add(f);
            }
        }

        /// <summary>
        /// Sends the transaction with possible updates to the values.
        /// </summary>
        public async Task Send()
        {
            if (_changes == null)
            {
                await _transition.Resend();
            }
            else
            {
                // The bound changes are passed so that any values edited in the form are resent.
                await _transition.Resend(_changes);
            }
        }
    }
}
