/*
 * Wraps one piece of content in a templated control that switches visual states for hiding, for
 * designer mode and for drag feedback. It also exposes a configure button while designing. Changes
 * to IsHidden and IsDesignerActive flow through their property-changed callbacks into the Update
 * methods, which call VisualStateManager; OnApplyTemplate repeats both so the states hold once the
 * template exists. The configure button is looked up from the template only when designer mode is
 * on, and its clicks are re-raised as ConfigureRequested. The label sizing groups are passed
 * straight through to the content when it supports them.
 */
using WelriVio.UI.Controls;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;

namespace WelriVio.UI.Designer
{
    /// <summary>
    /// Represents an item in a <see cref="DesignerLayout"/>.
    /// </summary>
    [TemplatePart(Name = ConfigureButtonElementName, Type = typeof(ButtonBase))]
    [TemplateVisualState(GroupName = DragStatesGroupName, Name = DragStatesNotDragging)]
    [TemplateVisualState(GroupName = DragStatesGroupName, Name = DragStatesDragging)]
    [TemplateVisualState(GroupName = DragStatesGroupName, Name = DragStatesDraggingTarget)]
    [TemplateVisualState(GroupName = ReorderHintStatesGroupName, Name = ReorderHintStatesNoReorderHint)]
    [TemplateVisualState(GroupName = ReorderHintStatesGroupName, Name = ReorderHintStatesBottomReorderHint)]
    [TemplateVisualState(GroupName = ReorderHintStatesGroupName, Name = ReorderHintStatesTopReorderHint)]
    [TemplateVisualState(GroupName = ReorderHintStatesGroupName, Name = ReorderHintStatesRightReorderHint)]
    [TemplateVisualState(GroupName = ReorderHintStatesGroupName, Name = ReorderHintStatesLeftReorderHint)]
    [TemplateVisualState(GroupName = HiddenStatesGroupName, Name = HiddenStateNotHidden)]
    [TemplateVisualState(GroupName = HiddenStatesGroupName, Name = HiddenStateHidden)]
    [TemplateVisualState(GroupName = DesignerStatesGroupName, Name = DesignerStateNotDesigning)]
    [TemplateVisualState(GroupName = DesignerStatesGroupName, Name = DesignerStateDesigning)]
    public class DesignerItem :
        ContentControl,
        ILabelSizableItem
    {
        #region Constants

        /// <summary>
        /// The template part name is the property name, so the control template must name its
        /// button "ConfigureButton" for the lookup in UpdateDesignerState to find it.
        /// </summary>
        private const string ConfigureButtonElementName = nameof(ConfigureButton);

        /// <summary>
        /// Each state name must match a VisualState in the template. GoToState returns false for an
        /// unknown name, and every call here discards that result, so a mismatch simply shows no
        /// change.
        /// </summary>
        public const string DragStatesGroupName = "DragStates";
        public const string DragStatesNotDragging = "NotDragging";
        public const string DragStatesDragging = "Dragging";
        public const string DragStatesDraggingTarget = "DraggingTarget";

        public const string ReorderHintStatesGroupName = "ReorderHintStates";
        public const string ReorderHintStatesNoReorderHint = "NoReorderHint";
        public const string ReorderHintStatesBottomReorderHint = "BottomReorderHint";
        public const string ReorderHintStatesTopReorderHint = "TopReorderHint";
        public const string ReorderHintStatesRightReorderHint = "RightReorderHint";
        public const string ReorderHintStatesLeftReorderHint = "LeftReorderHint";

        public const string HiddenStatesGroupName = "HiddenStates";
        public const string HiddenStateNotHidden = "NotHidden";
        public const string HiddenStateHidden = "Hidden";

        public const string DesignerStatesGroupName = "DesignerStates";
        public const string DesignerStateNotDesigning = "NotDesigning";
        public const string DesignerStateDesigning = "Designing";

        #endregion

        #region Fields

        /// <summary>
        /// Set only through ConfigureButton, so that the Click subscription follows whichever
        /// button is currently held.
        /// </summary>
        private ButtonBase _configureButton;

        #endregion

        #region Events

        /// <summary>
        /// Raised with EventArgs.Empty when the configure button is clicked; DesignerLayout
        /// subscribes in PrepareDesignerItem and removes the handler in ClearDesignerItem.
        /// </summary>
        public event EventHandler ConfigureRequested;

        #endregion

        #region Properties

        internal ButtonBase ConfigureButton
        {
            get { return _configureButton; }
            // UpdateDesignerState assigns this each time designing turns on, often with the same
            // button. Unsubscribing the old value before subscribing the new one keeps exactly one
            // Click handler instead of adding another on every activation.
            private set
            {
                if (_configureButton != null)
                    _configureButton.Click -= ConfigureButton_Click;

                _configureButton = value;

                if (_configureButton != null)
                    _configureButton.Click += ConfigureButton_Click;
            }
        }

        #region IsHidden
        /// <summary>
        /// Defaults to false, so a new item starts in the NotHidden state once its template is
        /// applied.
        /// </summary>
        public static readonly DependencyProperty IsHiddenProperty =
            DependencyProperty.Register(nameof(IsHidden), typeof(bool), typeof(DesignerItem),
                new PropertyMetadata(false, OnIsHiddenChanged));

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DesignerItem)d).OnIsHiddenChanged((bool)e.NewValue);
        }
        #endregion

        #region IsDesignerActive
        /// <summary>
        /// DesignerLayout binds this to its own IsDesignerActive, so items normally follow the
        /// layout rather than being set one by one.
        /// </summary>
        public static readonly DependencyProperty IsDesignerActiveProperty =
            DependencyProperty.Register(nameof(IsDesignerActive), typeof(bool), typeof(DesignerItem),
                new PropertyMetadata(false, OnIsDesignerActiveChanged));

        public bool IsDesignerActive
        {
            get { return (bool)GetValue(IsDesignerActiveProperty); }
            set { SetValue(IsDesignerActiveProperty, value); }
        }

        private static void OnIsDesignerActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DesignerItem)d).OnIsDesignerActiveChanged((bool)e.NewValue);
        }
        #endregion

        #endregion

        #region Constructors

        public DesignerItem()
        {
            // Points the control at its default style; without it no template is applied and none
            // of the template parts or states exist.
            DefaultStyleKey = typeof(DesignerItem);
        }

        #endregion

        #region Methods

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Property changes made before the template existed had no states to go to, so both
            // state groups are re-applied here with the current values.
            UpdateHiddenState();
            UpdateDesignerState();
        }

        private void ConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the event field is null, and invoking it would throw.
            if (ConfigureRequested != null)
            {
                ConfigureRequested(this, EventArgs.Empty);
            }
        }

        private void OnIsHiddenChanged(bool isHidden)
        {
            UpdateHiddenState();
        }

        /// <summary>
        /// Chooses the state from the current property value rather than the callback argument, so
        /// the same method serves both the change callback and OnApplyTemplate.
        /// </summary>
        private void UpdateHiddenState()
        {
            if (IsHidden)
            {
                _ = VisualStateManager.GoToState(this, HiddenStateHidden, true);
            }
            else
            {
                _ = VisualStateManager.GoToState(this, HiddenStateNotHidden, true);
            }
        }

        /// <summary>
        /// Protected virtual, so a derived item can react to designer mode; an override that skips
        /// the base call leaves the Designing/NotDesigning states and the button lookup undone.
        /// </summary>
        protected virtual void OnIsDesignerActiveChanged(bool isDesignerActive)
        {
            UpdateDesignerState();
        }

        private void UpdateDesignerState()
        {
            if (IsDesignerActive)
            {
                _ = VisualStateManager.GoToState(this, DesignerStateDesigning, true);

                // Before the template is applied this returns null, which the ConfigureButton
                // setter accepts. OnApplyTemplate runs this path again and picks up the real
                // button. Turning designing off does not reassign the field.
                ConfigureButton = GetTemplateChild(ConfigureButtonElementName) as ButtonBase;
            }
            else
            {
                _ = VisualStateManager.GoToState(this, DesignerStateNotDesigning, true);
            }
        }

        #endregion

        #region ILabelSizableItem Members

        /// <summary>
        /// Reads null when the content does not implement ILabelSizableItem, so callers must accept
        /// a missing group.
        /// </summary>
        public SizingGroup TopSizingGroup
        {
            get
            {
                return (Content as ILabelSizableItem)?.TopSizingGroup;
            }
            // Writes are dropped when the content does not take part in label sizing, so a value
            // set here cannot be read back through the getter.
            set
            {
                if (Content is ILabelSizableItem contentItem)
                {
                    contentItem.TopSizingGroup = value;
                }
                else
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Same forwarding as TopSizingGroup, for the left label column.
        /// </summary>
        public SizingGroup LeftSizingGroup
        {
            get
            {
                return (Content as ILabelSizableItem)?.LeftSizingGroup;
            }
            set
            {
                if (Content is ILabelSizableItem contentItem)
                {
                    contentItem.LeftSizingGroup = value;
                }
                else
                {
                    // Do nothing
                }
            }
        }

        #endregion
    }
}
