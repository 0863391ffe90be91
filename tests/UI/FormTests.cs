/*
 * Tests the form layer: fields bound to an observable row, required-field checks on save,
 * editability against the form's edit state, and the date picker and masked input helpers. PartRow
 * is the observable row; PartFormData builds its form in OnSetupForm, reached from its constructor
 * through SetupForm, and counts saves. The tests reach fields by their binding path through
 * FindField and drive them from either the row or the field side.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.UI.Controls;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.UI
{
    public class FormTests
    {
        /// <summary>
        /// Setters go through SetProperty so bound fields see changes; Display has no setter and is
        /// used to show that writing a computed property fails.
        /// </summary>
        private sealed class PartRow : ObservableBase
        {
            private string _partNo;
            private int? _quantity;

            public string PartNo { get => _partNo; set => SetProperty(ref _partNo, value); }

            public int? Quantity { get => _quantity; set => SetProperty(ref _quantity, value); }

            public string Display => PartNo;
        }

        private sealed class PartFormData : FormData
        {
            private PartRow _row;

            public PartFormData(PartRow row)
            {
                _row = row;
                // The row must be stored first, since the builder binds every field through Row.
                SetupForm();
            }

            public PartRow Row { get => _row; set => SetProperty(ref _row, value); }

            public int SaveCount { get; private set; }

            protected override Form OnSetupForm()
            {
                var builder = new FormBuilder<PartFormData>(null, null, this);
                // PartNo is required, so an empty part number blocks saving.
                builder.AddField(x => x.Row.PartNo).IsRequired = true;
                builder.AddField(x => x.Row.Quantity);
                builder.AddField(x => x.Row.Display);
                // One layout row with PartNo in column 0 and Quantity in column 1; Display is not
                // in the layout, and Form.Fields is asserted to hold only these two.
                builder.SetLayout(new[] { new[] { builder.Path(x => x.Row.PartNo), builder.Path(x => x.Row.Quantity) } });
                return builder.Form;
            }

            protected override void OnSaveChanges()
            {
                // Reached only when a save gets past validation, so the count shows whether a save
                // went through.
                SaveCount++;
            }
        }

        [Fact]
        public void ADatePickerSelectsOneValueForEachOfItsColumns()
        {
            var columns = SyncFusionPickerHelper.PopulateDateTimeCollections(SyncFusionPickerType.Date).Count;

            // A date selection gives the month abbreviation in the current culture, a two-digit
            // day and the year; the time of day is dropped.
            Assert.Equal(new object[] { new DateTime(2026, 12, 5).ToString("MMM"), "05", "2026" }, SyncFusionPickerHelper.SetSelectedDate(new DateTime(2026, 12, 5, 14, 40, 0), SyncFusionPickerType.Date));
            // Today's selection must have one value per picker column.
            Assert.Equal(columns, SyncFusionPickerHelper.GetTodayCollection(SyncFusionPickerType.Date).Count);
        }

        [Fact]
        public void FieldsFollowTheBoundRowBothWays()
        {
            var data = new PartFormData(new PartRow { PartNo = "P-100" });
            var partNo = (TextField)data.Form.FindField("Row.PartNo");
            var sources = new List<ValueChangedSource>();
            partNo.ValueChanged += (s, e) => sources.Add(e.Source);

            // Expected sources in order: a row property change is Source, a write to the field is
            // Observer, and replacing the whole Row is Source again.
            data.Row.PartNo = "P-200";
            partNo.Value = "p-300";
            data.Row = new PartRow { PartNo = "P-400" };

            Assert.Equal(new[] { ValueChangedSource.Source, ValueChangedSource.Observer, ValueChangedSource.Source }, sources);
            // After Row is replaced the field shows the new row's value, not the one written to
            // the field.
            Assert.Equal("P-400", partNo.Value);
            // The int? property yields an IntField.
            Assert.IsType<IntField>(data.Form.FindField("Row.Quantity"));
            Assert.Equal(new[] { partNo, data.Form.FindField("Row.Quantity") }, data.Form.Fields);
            Assert.Equal(1, data.Form.FindField("Row.Quantity").Column);
        }

        [Fact]
        public async Task RequiredFieldsBlockSavingUntilFilled()
        {
            var data = new PartFormData(new PartRow());
            var partNo = data.Form.FindField("Row.PartNo");
            Field focused = null;
            data.Form.FieldFocusRequested += (s, e) => focused = e.FieldToFocusOn;

            // With PartNo empty the save returns false, marks the field invalid and requests focus
            // on it.
            Assert.False(await data.SaveChangesAsync());
            Assert.False(partNo.IsValid);
            Assert.Same(partNo, focused);

            partNo.Value = "P-100";
            // HasChanges is set so there is something to save; a successful save clears it.
            data.HasChanges = true;
            Assert.True(partNo.IsValid);
            Assert.True(await data.SaveChangesAsync());
            Assert.Equal(1, data.SaveCount);
            Assert.False(data.HasChanges);
        }

        [Fact]
        public void EditabilityFollowsTheFormsEditState()
        {
            var data = new PartFormData(new PartRow());
            var quantity = data.Form.FindField("Row.Quantity");
            // Inserting makes the field editable only while the form is in Insert state.
            quantity.Editability = FieldEditability.Inserting;
            var changes = new List<string>();
            quantity.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            data.Form.EditState = FieldEditState.Insert;
            Assert.False(quantity.ActualIsReadOnly);
            data.Form.EditState = FieldEditState.Update;
            Assert.True(quantity.ActualIsReadOnly);
            Assert.Contains(nameof(Field.ActualIsReadOnly), changes);

            data.Form.EditState = FieldEditState.Insert;
            // A read-only profile wins even in Insert state.
            quantity.ProfileIsReadOnly = true;
            Assert.True(quantity.ActualIsReadOnly);
        }

        [Fact]
        public void WritingAFieldBoundToAComputedPropertyFails()
        {
            var data = new PartFormData(new PartRow { PartNo = "P-100" });
            var display = data.Form.FindField("Row.Display");

            Assert.Equal("P-100", display.Value);
            // Display has no setter, so writing the field throws.
            Assert.Throws<InvalidOperationException>(() => display.Value = "P-200");
        }

        [Fact]
        public void TypingIntoALaterSlotOfAMaskedFieldLeavesNoError()
        {
            // Both slots of the mask are digit slots; position 3 is the first slot after the dash,
            // and unfilled slots show as bullets.
            var helper = new MaskedEditTextHelper("##-##", null);

            Assert.True(helper.ChangeCharacter(3, '5'));
            Assert.Equal("\u2022\u2022-5\u2022", helper.Text);
            Assert.Empty(helper.ErrorMessage);
        }

        [Fact]
        public void AnAlphanumericSlotOfAMaskedFieldTakesOnlyLettersAndDigits()
        {
            // The percent slots are alphanumeric; the UI helper and the surveys helper are checked
            // to behave alike, and the surveys helper also sets an error message on each refusal.
            var field = new MaskedEditTextHelper("%%-##", null);
            var survey = new Weltador.Mobile.MWorkOrder.Core.Surveys.MaskedEditTextHelper("%%-##", null);

            foreach (var refused in new[] { ' ', '/', '%', '#' })
            {
                Assert.False(field.ChangeCharacter(0, refused));
                Assert.False(survey.ChangeCharacter(0, refused));
                Assert.NotEmpty(survey.ErrorMessage);
            }
            Assert.True(field.ChangeCharacter(0, 'A') && field.ChangeCharacter(1, '7'));
            Assert.True(survey.ChangeCharacter(0, 'A') && survey.ChangeCharacter(1, '7'));
            Assert.Equal("A7-\u2022\u2022", field.Text);
            Assert.Equal("A7-\u2022\u2022", survey.Text);
        }
    }
}
