using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using AWidget = Android.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Fields;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using WelriVio.UI.Designer;

namespace WelriVio.UI.Forms
{
    /// <summary>
    /// Designer dialog for arranging the fields of a form.
    /// </summary>
    [Activity(Label = "Designer", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class FormDesignerDialog : DesignerDialog<Field>
    {
        #region Fields

        /// <summary>
        /// Indicates whether an orientation change is in process.
        /// </summary>
        private bool _isRotating;

        /// <summary>
        /// The compact items.
        /// </summary>
        private IEnumerable<FieldLayoutData> _compactItems;

        /// <summary>
        /// The regular items.
        /// </summary>
        private IEnumerable<FieldLayoutData> _regularItems;

        /// <summary>
        /// The current layout variant.
        /// </summary>
        private string _layoutVariant;

        /// <summary>
        /// The edit options button
        /// </summary>
        private AppCompatButton _editButton;

        /// <summary>
        /// Backup of the native form profile prior to designer changes
        /// </summary>
        private InMemorySettings _savedDesignProfile;

        private Form _form;

        public string CompactLayoutName { get; set; }

        public string RegularLayoutName { get; set; }
        #endregion

        #region Construction

        public FormDesignerDialog()
        {
            this.CompactLayoutName = "Compact";
            this.RegularLayoutName = "Regular";

            _layoutVariant = LayoutVariantHelper.GetFormLayoutVariant();
        }

        #endregion

        public Form Form
        {
            get { return _form; }
            set
            {
                if (_form != value)
                {
                    _form = value;

                    if (_form != null)
                    {
                        // The profile snapshot is taken only when a different form is assigned, so
                        // reassigning the same instance keeps the first snapshot.
                        _savedDesignProfile = new InMemorySettings();
                        _form.SaveToProfile(_savedDesignProfile);
                    }
                    else
                    {
                        _savedDesignProfile = null;
                    }
                }

                // This runs even when the same form is assigned again. Unless a rotation is
                // pending, that reloads both lists from the form's layouts.
                OnFormChanged();
            }
        }
        #region UmaActivity

        protected override void OnResume()
        {
            base.OnResume();

            // Assigning Form here loads the lists through OnFormChanged. UpdateFormLayout then
            // stores the displayed items back and picks the variant for the current orientation.
            Form = GetIntentAsyncExtraData() as Form;
            UpdateFormLayout();
        }

        /// <summary>
        /// Updates the form layouts.
        /// </summary>
        /// <param name="desiredOrientation"></param>
        private void UpdateFormLayout(WelriVio.Utility.Orientation? desiredOrientation = null)
        {
            // One designer layout has been changed.
            // Prepare for orientation change.
            StoreCurrentLayout();

            // Update the layout of the fields.
            _layoutVariant = LayoutVariantHelper.GetFormLayoutVariant(desiredOrientation);

            UpdateItems();
        }

        #endregion

        #region DesignerDialog

        protected override void OnUpdateItems()
        {
            ClearItems();
            if (_form != null)
            {
                // Any variant other than CompactLayoutName uses the regular list.
                var orderedItems = _layoutVariant == CompactLayoutName ? _compactItems : _regularItems; ;
                foreach (var item in orderedItems)
                {
                    // Layout entries whose field the form no longer has are skipped silently.
                    var field = _form.FindField(item.FieldId);

                    if (field != null)
                    {
                        AddItem(field, item);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the form is changed.
        /// </summary>
        private void OnFormChanged()
        {
            if (_isRotating)
            {
                StoreCurrentLayout();
            }
            ClearItems();

            // Handle changing of forms
            if (_form == null || _isRotating)
            {
                if (_isRotating)
                {
                    _isRotating = false;
                    UpdateItems();
                }
            }
            else
            {
                _compactItems = _form.GetLayout(CompactLayoutName).GetFieldLayoutData();
                _regularItems = _form.GetLayout(RegularLayoutName).GetFieldLayoutData();
                UpdateItems();
            }
        }

        /// <summary>
        /// Applies the form layouts to the designer layouts.
        /// </summary>
        /// <returns></returns>
        protected override bool OnDone()
        {
            // Write the current side of the designer into the list
            StoreCurrentLayout();

            // Setting the layout for Compact and Regular
            var currentCompactLayout = _form.GetLayout(CompactLayoutName);
            // Rows are grouped and sorted, and each row is ordered by column. Only the order is
            // kept, so gaps collapse. For example, C(0,0), B(0,1) and A(3,0) become [[C,B],[A]].
            var compactLayout = _compactItems.GroupBy(x => x.Row)
                                             .OrderBy(x => x.Key)
                                             .Select(x => x.OrderBy(y => y.Column).Select(y => y.FieldId).ToArray())
                                             .ToArray();

            currentCompactLayout.SetProfileLayout(compactLayout);

            var currentRegularLayout = _form.GetLayout(RegularLayoutName);

            var regularLayout = _regularItems.GroupBy(x => x.Row)
                                             .OrderBy(x => x.Key)
                                             .Select(x => x.OrderBy(y => y.Column).Select(y => y.FieldId).ToArray())
                                             .ToArray();

            currentRegularLayout.SetProfileLayout(regularLayout);

            // Both layouts are set before the form is notified, so listeners see the complete
            // profile.
            Form.NotifyProfileAccepted();

            return true;
        }

        protected override async void OnAdd()
        {
            // This query is deferred, so each enumeration re-evaluates it against the current
            // DesignItems. The lookup below runs before AddItem, while the chosen field is still
            // in it.
            var available = _form.AllFields.Except(DesignItems.Keys);

            if (available?.Any() == true)
            {
                var result = await DialogHandler.ShowDialogForResult<object, ItemSelectorDialog>("selectorDialog", dlg =>
                {
                    dlg.SelectableItems = available.Select(x => new GroupedSelectableItem<Field>(x.DesignerName, x, x.Group)).ToArray();
                });

                if (result != null)
                {
                    // The field is matched by DesignerName. If two available fields share a name,
                    // the first one wins.
                    var item = available.FirstOrDefault(q => q.DesignerName == result.ToString());

                    UpdateFieldAddedManually();

                    // The new item gets no position, so the layout puts it in a new row after the
                    // last one (after a removal the item count can be the row of an existing item).
                    AddItem(item, new FieldLayoutData(item.Id, -1, 0));

                    UpdateDesignerLayoutChanged();

                }
                // This runs whether or not something was picked, so the add button reflects the
                // remaining fields.
                UpdateAddButton();
            }
        }

        /// <summary>
        /// Adds a item to the designer.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="data"></param>
        private void AddItem(Field field, FieldLayoutData data)
        {
            var item = new DesignItem
            {
                Label = field.DesignerName,
                IsVisible = field.IsVisible,
                Row = data.Row,
                Column = data.Column
            };

            AddDesignItem(field, item);
        }

        protected override bool CanAdd()
        {
            if (_form != null)
            {
                // There are available fields
                return _form.AllFields.Except(DesignItems.Keys).Any();
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the item options.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<AppCompatButton> GetItemOptions()
        {
            // Show the edit button if at least one edit option is enabled
            if (SelectedItem != null && GetOptions(SelectedItem).Any())
            {
                // The button is created once and reused for every selection.
                if (_editButton == null)
                {
                    _editButton = new AppCompatButton(this, null, Resource.Attribute.buttonStyleSmall)
                    {
                        Text = Properties.Resources.Edit
                    };
                    _editButton.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.WeltadorWhite)));
                    _editButton.Background = null;
                    _editButton.Click += Edit_Clicked;

                    // 15 dp is converted to pixels for the current screen density.
                    int padding = (int)DisplayHelper.ConvertDpToPixel(15, this);
                    _editButton.SetPadding(padding, 0, padding, 0);
                }

                return new[] { _editButton };
            }

            // Null means the selected item gets no option buttons.
            return null;
        }

        /// <summary>
        /// Called when the configuration has changed.
        /// </summary>
        /// <param name="newConfig"></param>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            // Only an orientation change that leaves the current variant (Compact in landscape,
            // Regular in portrait) switches layouts. The flag makes the next OnFormChanged keep
            // the in-memory item lists instead of reloading them from the form, so unsaved
            // arrangement survives the rotation.
            if ((_layoutVariant == CompactLayoutName && newConfig.Orientation == Android.Content.Res.Orientation.Landscape) ||
                (_layoutVariant == RegularLayoutName && newConfig.Orientation == Android.Content.Res.Orientation.Portrait))
            {
                _isRotating = true;
                UpdateFormLayout();
            }
            base.OnConfigurationChanged(newConfig);
        }

        #endregion

        #region Android Events

        /// <summary>
        /// Handles the Clicked event of the Edit control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Edit_Clicked(object sender, EventArgs args)
        {
            if (SelectedItem != null)
            {
                var options = GetOptions(SelectedItem);
                if (options.Any())
                {
                    var menu = new AlertDialog.Builder(this);

                    menu.SetTitle(Properties.Resources.Edit);

                    menu.SetItems(options.Select(x => x.Label).ToArray(), (o, e) =>
                    {
                        var idx = e.Which;
                        // Which is the index of the tapped entry in the label array built from
                        // options.
                        if (idx <= options.Count)
                        {
                            options[idx].Value();
                        }
                    });

                    menu.SetNegativeButton(Properties.Resources.Cancel, (senderAlert, arg) => { });

                    AlertDialog dialog = menu.Create();
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// Gets a list of field options.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private List<SelectableItem<Action>> GetOptions(Field field)
        {
            var items = new List<SelectableItem<Action>>();

            // Fields with no editability and fields required by definition get no read-only or
            // required toggles, only the design option.
            if (field.Editability != FieldEditability.Never && !field.IsRequired)
            {
                // Get the read only state set in this designer
                var designerIsReadOnly = field.IsReadOnly || (field.ProfileIsReadOnly != null && field.ProfileIsReadOnly.Value);

                // Read only option only for non-required fields and non - designer-read-only fields
                if (!field.ActualIsRequired && !field.IsReadOnly)
                {
                    var label = designerIsReadOnly ? Properties.Resources.MakeEditable : Properties.Resources.MakeReadOnly;
                    // The label and the new value both come from the state at the time the menu
                    // was built.
                    Action action = () => { field.ProfileIsReadOnly = !designerIsReadOnly; };
                    items.Add(new SelectableItem<Action>(label, action));
                }

                // Required option only for fields that are not read only
                if (!designerIsReadOnly)
                {
                    var label = field.ActualIsRequired ? Properties.Resources.MakeOptional : Properties.Resources.MakeRequired;
                    Action action = () => { field.ProfileIsRequired = !field.ActualIsRequired; };
                    items.Add(new SelectableItem<Action>(label, action));
                }
            }

            if (field.DesignCommand?.CanExecute(null) == true)
            {
                items.Add(new SelectableItem<Action>(Properties.Resources.Design, () =>
                {
                    // CanExecute is checked again at click time, since the command or its state
                    // may have changed after the menu was built.
                    if (field.DesignCommand != null && field.DesignCommand.CanExecute(null))
                    {
                        field.DesignCommand.Execute(null);
                    }
                }));
            }
            return items;
        }

        /// <summary>
        /// Stores the current layout.
        /// </summary>
        private void StoreCurrentLayout()
        {
            // A materialized array captures the positions at this moment, so later moves in the
            // designer do not change the stored list.
            var list = DesignItems.Select(x => new FieldLayoutData(x.Key.Id, x.Value.Row, x.Value.Column)).ToArray();
            if (_layoutVariant == CompactLayoutName)
            {
                _compactItems = list;
            }
            else
            {
                _regularItems = list;
            }
        }

        #endregion

        #region UmaActivity

        protected override void OnDestroy()
        {
            if (Form != null && _savedDesignProfile != null)
            {
                // The form is handed back through the intent only when a form was loaded and its
                // profile was snapshotted.
                SetRequestAsyncExtraData(this.Intent, Form);
            }

            // The field is cleared directly so the Form setter does not run OnFormChanged while
            // the activity is being destroyed.
            _form = null;

            if (_editButton != null)
            {
                // The handler is detached before Dispose so the native button keeps no reference
                // to this activity.
                _editButton.Click -= Edit_Clicked;
                _editButton.Dispose();
                _editButton = null;
            }

            base.OnDestroy();
        }

       #endregion

    }
}
