/*
 * Shows a Form's fields as items of a DesignerLayout. Each item is a LabeledContentControl whose
 * Tag holds its Field, and every later lookup finds items by that Tag. Weak event subscriptions to
 * the form, its Fields collection and each field add or remove items as fields come, go or change
 * visibility. A design session snapshots the form into InMemorySettings and shows hidden fields.
 * Accepting writes the row/column arrangement into the form's layout, and cancelling reloads the
 * snapshot. The designer buttons are taken from the control template and wired through SetButton.
 */
using WelriVio.UI.Controls;
using WelriVio.UI.Designer;
using WelriVio.UI.Fields;
using WelriVio.UI.Resources;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Forms
{
    /// <summary>
    /// Template parts are optional: each is fetched with an as-cast, so a missing part leaves its
    /// property null, and every use of these buttons checks for null.
    /// </summary>
    [TemplatePart(Name = OpenDesignerButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = AcceptChangesDesignerButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = CancelChangesDesignerButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = AddFieldDesignerButtonElementName, Type = typeof(ButtonBase))]
    [TemplateVisualState(GroupName = DesignerStatesGroupName, Name = DesignerStateDesignerUnavailable)]
    public class FormLayout : DesignerLayout
    {
        private const string OpenDesignerButtonElementName = "OpenDesignerButton";
        private const string AcceptChangesDesignerButtonElementName = "AcceptChangesDesignerButton";
        private const string CancelChangesDesignerButtonElementName = "CancelChangesDesignerButton";
        private const string AddFieldDesignerButtonElementName = "AddFieldDesignerButton";
        public const string DesignerStateDesignerUnavailable = "DesignerUnavailable";

        /// <summary>
        /// Snapshot of the form taken when a design session starts; it is non-null only while a
        /// session is open and is what Cancel restores from.
        /// </summary>
        private InMemorySettings _savedDesignProfile;
        private ButtonBase _openDesignerButton;
        private ButtonBase _acceptChangesDesignerButton;
        private ButtonBase _cancelChangesDesignerButton;
        private ButtonBase _addFieldDesignerButton;

        internal ButtonBase OpenDesignerButton { get { return _openDesignerButton; } private set { SetButton(ref _openDesignerButton, value, OpenDesignerButton_Click); } }
        internal ButtonBase AcceptChangesDesignerButton { get { return _acceptChangesDesignerButton; } private set { SetButton(ref _acceptChangesDesignerButton, value, AcceptChangesDesignerButton_Click); } }
        internal ButtonBase CancelChangesDesignerButton { get { return _cancelChangesDesignerButton; } private set { SetButton(ref _cancelChangesDesignerButton, value, CancelChangesDesignerButton_Click); } }
        internal ButtonBase AddFieldDesignerButton { get { return _addFieldDesignerButton; } private set { SetButton(ref _addFieldDesignerButton, value, AddFieldDesignerButton_Click); } }

        /// <summary>
        /// Unhooks the handler from the previous button before storing the new one, so reapplying a
        /// template leaves no stale template part wired to this control; a null on either side is
        /// skipped.
        /// </summary>
        private static void SetButton(ref ButtonBase button, ButtonBase value, RoutedEventHandler click)
        {
            if (button != null)
                button.Click -= click;
            button = value;
            if (button != null)
                button.Click += click;
        }

        public LabelLocation ItemLabelLocation { get { return (LabelLocation)GetValue(ItemLabelLocationProperty); } set { SetValue(ItemLabelLocationProperty, value); } }
        /// <summary>
        /// Defaults to Top; PrepareDesignerItem binds each labelled item's LabelLocation to this
        /// value.
        /// </summary>
        public static readonly DependencyProperty ItemLabelLocationProperty = DependencyProperty.Register("ItemLabelLocation", typeof(LabelLocation), typeof(FormLayout), new PropertyMetadata(LabelLocation.Top));
        public DataTemplate ItemLabelTemplate { get { return (DataTemplate)GetValue(ItemLabelTemplateProperty); } set { SetValue(ItemLabelTemplateProperty, value); } }
        public static readonly DependencyProperty ItemLabelTemplateProperty = DependencyProperty.Register("ItemLabelTemplate", typeof(DataTemplate), typeof(FormLayout), new PropertyMetadata(null));

        public FieldTemplateSelector FieldTemplateSelector { get { return (FieldTemplateSelector)GetValue(FieldTemplateSelectorProperty); } set { SetValue(FieldTemplateSelectorProperty, value); } }
        public static readonly DependencyProperty FieldTemplateSelectorProperty = DependencyProperty.Register("FieldTemplateSelector", typeof(FieldTemplateSelector), typeof(FormLayout), new PropertyMetadata(null));

        public Form Form { get { return (Form)GetValue(FormProperty); } set { SetValue(FormProperty, value); } }
        public static readonly DependencyProperty FormProperty = DependencyProperty.Register("Form", typeof(Form), typeof(FormLayout), new PropertyMetadata(null, OnFormChanged));
        private static void OnFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((FormLayout)d).OnFormChanged((Form)e.OldValue, (Form)e.NewValue);

        public System.Windows.Input.ICommand AddFieldCommand { get { return (System.Windows.Input.ICommand)GetValue(AddFieldCommandProperty); } set { SetValue(AddFieldCommandProperty, value); } }
        public static readonly DependencyProperty AddFieldCommandProperty = DependencyProperty.Register("AddFieldCommand", typeof(System.Windows.Input.ICommand), typeof(FormLayout), new PropertyMetadata(null));

        public FormLayout()
        {
            DefaultStyleKey = typeof(FormLayout);
        }

        /// <summary>
        /// Rebuilds the items from scratch, moving all weak subscriptions from the old form to the
        /// new one; only visible fields get items here, since designer mode is switched off at the
        /// end.
        /// </summary>
        private void OnFormChanged(Form oldValue, Form newValue)
        {
            Items.Clear();

            if (oldValue != null)
            {
                // Fields were subscribed one by one, so each must be unsubscribed one by one as
                // well as the form and its collection.
                foreach (var field in oldValue.Fields)
                    WeakEventManager.RemoveHandler<Field, PropertyChangedEventArgs>(field, nameof(Field.PropertyChanged), FormField_PropertyChanged);

                WeakEventManager.RemoveHandler<Form, PropertyChangedEventArgs>(oldValue, nameof(Form.PropertyChanged), Form_PropertyChanged);
                WeakEventManager.RemoveHandler<ObservableCollection<Field>, NotifyCollectionChangedEventArgs>(oldValue.Fields, nameof(ObservableCollection<Field>.CollectionChanged), FormFields_CollectionChanged);
            }

            if (newValue != null)
            {
                foreach (var field in newValue.Fields)
                {
                    WeakEventManager.AddHandler<Field, PropertyChangedEventArgs>(field, nameof(Field.PropertyChanged), FormField_PropertyChanged);

                    // Hidden fields still get the PropertyChanged subscription above, so they can
                    // get an item later when IsVisible turns true.
                    if (field.IsVisible)
                        AddField(field);
                }

                WeakEventManager.AddHandler<Form, PropertyChangedEventArgs>(newValue, nameof(Form.PropertyChanged), Form_PropertyChanged);
                WeakEventManager.AddHandler<ObservableCollection<Field>, NotifyCollectionChangedEventArgs>(newValue.Fields, nameof(ObservableCollection<Field>.CollectionChanged), FormFields_CollectionChanged);
            }

            if (AddFieldDesignerButton != null)
            {
                // Enabled only while the Fields and AllFields counts differ; for example, 5 of 5
                // disables the button and 4 of 5 enables it.
                AddFieldDesignerButton.IsEnabled = Form != null && Form.Fields.Count != Form.AllFields.Count;
            }

            // A design session never carries over to a new form, and the visual state is refreshed
            // for the new form's IsDesignerAllowed.
            IsDesignerActive = false;
            UpdateDesignerState();
        }

        private void Form_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsDesignerAllowed matters here; if it is revoked mid-session, designing ends
            // without restoring the snapshot.
            if (e.PropertyName == nameof(Form.IsDesignerAllowed))
            {
                if (!Form.IsDesignerAllowed)
                    IsDesignerActive = false;
                UpdateDesignerState();
            }
        }

        private void FormFields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset removes every item at once, whatever OldItems holds.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                Items.Clear();

            if (e.OldItems != null)
            {
                foreach (var field in e.OldItems.Cast<Field>())
                {
                    WeakEventManager.RemoveHandler<Field, PropertyChangedEventArgs>(field, nameof(Field.PropertyChanged), FormField_PropertyChanged);
                    // Items are matched by reference on Tag; OfType skips any item that is not a
                    // FrameworkElement.
                    var overlayControl = Items.OfType<FrameworkElement>().FirstOrDefault(x => x.Tag == field);
                    if (overlayControl != null)
                        Items.Remove(overlayControl);
                }
            }

            if (e.NewItems != null)
            {
                foreach (var field in e.NewItems.Cast<Field>())
                {
                    WeakEventManager.AddHandler<Field, PropertyChangedEventArgs>(field, nameof(Field.PropertyChanged), FormField_PropertyChanged);

                    // While designing, new fields get items even when hidden, the same as
                    // OnIsDesignerActiveChanged does for existing hidden fields.
                    if (field.IsVisible || IsDesignerActive)
                        AddField(field);
                }
            }

            if (AddFieldDesignerButton != null)
            {
                AddFieldDesignerButton.IsEnabled = Form != null && Form.Fields.Count != Form.AllFields.Count;
            }
        }

        private void FormField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Field.IsVisible))
            {
                // While designing, all fields stay shown whatever their IsVisible; hidden ones are
                // pruned when the session ends in OnIsDesignerActiveChanged.
                if (!IsDesignerActive)
                {
                    var field = (Field)sender;
                    var frameworkElement = Items.Cast<FrameworkElement>().FirstOrDefault(x => x.Tag == field);
                    if (field.IsVisible)
                    {
                        // The null check keeps a field from getting a second item.
                        if (frameworkElement == null)
                            AddField(field);
                    }
                    else
                    {
                        if (frameworkElement != null)
                            Items.Remove(frameworkElement);
                    }
                }
            }
        }

        /// <summary>
        /// The Tag set here is the key that every later lookup uses. The selector is copied only
        /// when set, so FieldControl otherwise keeps its own.
        /// </summary>
        private void AddField(Field field)
        {
            var labeledContentControl = new LabeledContentControl();
            labeledContentControl.Tag = field;

            var fieldControl = new FieldControl();
            if (FieldTemplateSelector != null)
                fieldControl.FieldTemplateSelector = FieldTemplateSelector;
            fieldControl.DataContext = field;
            fieldControl.Field = field;

            labeledContentControl.Content = fieldControl;

            Items.Add(labeledContentControl);
        }

        /// <summary>
        /// Binds the container's grid position and hidden flag to the field, so changes to Row,
        /// Column or IsVisible move or mark the item in the designer panel.
        /// </summary>
        protected override void PrepareDesignerItem(DesignerItem designerItem, object item)
        {
            base.PrepareDesignerItem(designerItem, item);

            var labeledContentControl = (LabeledContentControl)item;
            var field = (Field)labeledContentControl.Tag;
            labeledContentControl.DataContext = field;

            {
                var binding = new Binding();
                binding.Source = field;
                binding.Path = new PropertyPath(nameof(Field.Row));
                // This binding runs one way, from field to panel; drags in the designer come back
                // to the field through OnItemLocationChanged.
                designerItem.SetBinding(DesignerLayoutPanel.RowProperty, binding);
            }

            {
                var binding = new Binding();
                binding.Source = field;
                binding.Path = new PropertyPath(nameof(Field.Column));
                designerItem.SetBinding(DesignerLayoutPanel.ColumnProperty, binding);
            }

            {
                var binding = new Binding();
                binding.Source = field;
                // IsHidden is the inverse of IsVisible: a hidden field shown during design has
                // IsVisible false, so its item gets IsHidden true.
                binding.Converter = new IsHiddenValueConverter();
                binding.Path = new PropertyPath(nameof(Field.IsVisible));
                designerItem.SetBinding(DesignerItem.IsHiddenProperty, binding);
            }

            {
                var binding = new Binding();
                binding.Source = field;
                // The path is resolved on the field, which is the binding source, so the label
                // text comes from the field's Label property.
                binding.Path = new PropertyPath(nameof(LabeledContentControl.Label));
                labeledContentControl.SetBinding(LabeledContentControl.LabelProperty, binding);
            }

            // HeaderField and its subclasses, and exactly CommandField (its subclasses fail the
            // GetType check), get no label. Every other field follows the layout-wide
            // ItemLabelLocation and ItemLabelTemplate through bindings to this control.
            if (field is HeaderField || field.GetType() == typeof(CommandField))
                labeledContentControl.LabelLocation = LabelLocation.None;
            else
            {
                {
                    var binding = new Binding();
                    binding.Source = this;
                    binding.Path = new PropertyPath(nameof(ItemLabelLocation));
                    labeledContentControl.SetBinding(LabeledContentControl.LabelLocationProperty, binding);
                }

                {
                    var binding = new Binding();
                    binding.Source = this;
                    binding.Path = new PropertyPath(nameof(ItemLabelTemplate));
                    labeledContentControl.SetBinding(LabeledContentControl.LabelTemplateProperty, binding);
                }
            }
        }

        /// <summary>
        /// Convert only runs one way; ConvertBack throws, so the IsHidden binding must stay
        /// one-way.
        /// </summary>
        private class IsHiddenValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, string language)
            {
                return !(bool)value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, string language)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Undoes PrepareDesignerItem so a recycled container and its LabeledContentControl keep no
        /// bindings or field reference.
        /// </summary>
        protected override void ClearDesignerItem(DesignerItem designerItem, object item)
        {
            base.ClearDesignerItem(designerItem, item);

            designerItem.ClearValue(DesignerLayoutPanel.RowProperty);
            designerItem.ClearValue(DesignerLayoutPanel.ColumnProperty);

            var labeledContentControl = (LabeledContentControl)item;
            (labeledContentControl.Content as FieldControl).Field = null;
            labeledContentControl.DataContext = null;
            labeledContentControl.ClearValue(LabeledContentControl.LabelProperty);
            labeledContentControl.ClearValue(LabeledContentControl.LabelLocationProperty);
            labeledContentControl.ClearValue(LabeledContentControl.LabelTemplateProperty);
        }

        /// <summary>
        /// Keeps the snapshot and the item set in step with the designer state.
        /// </summary>
        protected override void OnIsDesignerActiveChanged(bool isActive)
        {
            base.OnIsDesignerActiveChanged(isActive);

            // Activation is refused when there is no form or the form disallows design: the flag
            // is set back to false and no items change.
            if ((Form == null || !Form.IsDesignerAllowed) && isActive)
            {
                _savedDesignProfile = null;
                IsDesignerActive = false;
                return;
            }
            else if (isActive)
            {
                // The snapshot is taken before any designer edits, so Cancel can restore the form
                // to this point.
                _savedDesignProfile = new InMemorySettings();
                Form.SaveToProfile(_savedDesignProfile);
            }
            else
            {
                _savedDesignProfile = null;
            }

            if (Form != null)
            {
                if (isActive)
                {
                    // Make all fields visible in their current locations
                    foreach (var field in Form.Fields)
                    {
                        // Only hidden fields without an item are added, since visible fields
                        // already have one.
                        if (!field.IsVisible && Items.Cast<FrameworkElement>().FirstOrDefault(x => x.Tag == field) == null)
                            AddField(field);
                    }
                }
                else
                {
                    // Make any fields which should be hidden not visible
                    foreach (var field in Form.Fields)
                    {
                        // On leaving, items are removed for every field still hidden, including
                        // fields hidden during the session.
                        if (!field.IsVisible)
                        {
                            var frameworkElement = Items.Cast<FrameworkElement>().FirstOrDefault(x => x.Tag == field);
                            if (frameworkElement != null)
                                Items.Remove(frameworkElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the item created for the field, or null if it has none, e.g. a hidden field
        /// outside designer mode.
        /// </summary>
        public FrameworkElement GetFieldFrameworkElement(WelriVio.UI.Fields.Field field)
        {
            return Items.Cast<FrameworkElement>().FirstOrDefault(x => x.Tag == field);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each assignment goes through SetButton, which moves the click handler to the new
            // template part.
            OpenDesignerButton = GetTemplateChild(OpenDesignerButtonElementName) as ButtonBase;
            AcceptChangesDesignerButton = GetTemplateChild(AcceptChangesDesignerButtonElementName) as ButtonBase;
            CancelChangesDesignerButton = GetTemplateChild(CancelChangesDesignerButtonElementName) as ButtonBase;
            AddFieldDesignerButton = GetTemplateChild(AddFieldDesignerButtonElementName) as ButtonBase;
        }

        protected override void UpdateDesignerState()
        {
            // Unavailable wins over Designing: without a form or permission this state is used
            // even if IsDesignerActive is true.
            if (Form == null || !Form.IsDesignerAllowed)
                VisualStateManager.GoToState(this, DesignerStateDesignerUnavailable, useTransitions: true);
            else if (IsDesignerActive)
                VisualStateManager.GoToState(this, DesignerStateDesigning, useTransitions: true);
            else
                VisualStateManager.GoToState(this, DesignerStateNotDesigning, useTransitions: true);
        }

        private void OpenDesignerButton_Click(object sender, RoutedEventArgs e)
        {
            if (Form != null && Form.IsDesignerAllowed)
                IsDesignerActive = true;
        }

        /// <summary>
        /// Turns the current positions into rows of field ids: grouped by Row, rows ascending, ids
        /// by Column within a row. For example, A(0,1), B(0,0) and C(2,0) give [[B,A],[C]], so the
        /// gap at row 1 collapses.
        /// </summary>
        private void AcceptChangesDesignerButton_Click(object sender, RoutedEventArgs e)
        {
            if (Form != null)
            {
                var layout = Form.GetLayout(Form.LayoutVariant);
                var profileLayout = Form.Fields.GroupBy(x => x.Row).OrderBy(x => x.Key).Select(x => x.OrderBy(y => y.Column).Select(y => y.Id).ToArray()).ToArray();
                layout.SetProfileLayout(profileLayout);

                Form.NotifyProfileAccepted();
            }

            // The snapshot is dropped before the session ends, so nothing is restored.
            _savedDesignProfile = null;

            IsDesignerActive = false;
        }

        private void CancelChangesDesignerButton_Click(object sender, RoutedEventArgs e)
        {
            // Restores the form saved when the session opened; this is skipped when there is no
            // snapshot.
            if (Form != null && _savedDesignProfile != null)
                Form.LoadFromProfile(_savedDesignProfile);

            _savedDesignProfile = null;

            IsDesignerActive = false;
        }

        private async void AddFieldDesignerButton_Click(object sender, RoutedEventArgs e)
        {
            // While AddFieldCommand is assigned, this click does nothing here and no dialog is
            // shown.
            if (AddFieldCommand != null)
                return;

            var dialog = new AddFieldDialog() { Form = Form };
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Writes a designer drag back to the field; the Row/Column bindings from
        /// PrepareDesignerItem then carry the value back to the panel.
        /// </summary>
        protected override void OnItemLocationChanged(DesignerItem designerItem, object item, int row, int column)
        {
            var field = (Field)((LabeledContentControl)item).Tag;
            field.Row = row;
            field.Column = column;
        }

        /// <summary>
        /// Builds a context menu for the item. Remove is always offered. Read-only and required
        /// toggles are offered only for fields whose Editability is not Never and that are not
        /// inherently required. Design is offered when the field has a DesignCommand.
        /// </summary>
        protected override async void OnItemConfigureRequested(DesignerItem designerItem, object item)
        {
            base.OnItemConfigureRequested(designerItem, item);

            var field = (Field)((LabeledContentControl)item).Tag;
            if (field == null)
                return;

            var popup = new PopupMenu();

            popup.Commands.Add(new UICommand(LocalisedStrings.Remove, cmd => { OnRequestRemoveItem(designerItem, item); }));

            if (field.Editability != FieldEditability.Never && !field.IsRequired)
            {
                // Effective read-only: a true IsReadOnly wins, otherwise only a ProfileIsReadOnly
                // of exactly true counts, so null is treated as false.
                var designerIsReadOnly = field.IsReadOnly ? field.IsReadOnly : field.ProfileIsReadOnly == true;
                // The read-only toggle hides when the field is actually required, and the required
                // toggle below hides when it is read-only, so the menu never offers to make a
                // field both.
                if (!field.ActualIsRequired)
                    popup.Commands.Add(new UICommand(designerIsReadOnly ? LocalisedStrings.MakeEditable : LocalisedStrings.MakeReadOnly, cmd => { field.ProfileIsReadOnly = !designerIsReadOnly; }));

                if (!designerIsReadOnly)
                    popup.Commands.Add(new UICommand(field.ActualIsRequired ? LocalisedStrings.MakeOptional : LocalisedStrings.MakeRequired, cmd => { field.ProfileIsRequired = !field.ActualIsRequired; }));
            }

            if (field.DesignCommand != null)
                popup.Commands.Add(new UICommand(LocalisedStrings.Design, cmd => { if (field.DesignCommand != null && field.DesignCommand.CanExecute(null)) field.DesignCommand.Execute(null); }));

            // The anchor is the item's bottom-right corner in window coordinates, with the
            // designer item's size, and the menu opens to its left.
            var position = ((UIElement)designerItem).TransformToVisual(null).TransformPoint(new Point(((Control)item).ActualWidth, ((Control)item).ActualHeight));
            var size = new Size(designerItem.ActualWidth, designerItem.ActualHeight);
            var rect = new Rect(position, size);
            await popup.ShowForSelectionAsync(rect, Placement.Left);
        }

        /// <summary>
        /// Removes the field; if that emptied its row, every row below moves up one. For example,
        /// removing the only field in row 2 moves fields in rows 3 and 4 to 2 and 3. A row of -1 is
        /// skipped.
        /// </summary>
        protected override void OnRequestRemoveItem(DesignerItem designerItem, object item)
        {
            base.OnRequestRemoveItem(designerItem, item);

            var field = (Field)((LabeledContentControl)item).Tag;
            var oldRow = field.Row;
            // This raises CollectionChanged, and FormFields_CollectionChanged then removes the
            // item and the field's subscription.
            Form.Fields.Remove(field);

            if (oldRow > -1 && !Form.Fields.Any(x => x.Row == oldRow))
            {
                foreach (var remainingField in Form.Fields)
                {
                    if (remainingField.Row > oldRow)
                        remainingField.Row -= 1;
                }
            }
        }
    }
}
