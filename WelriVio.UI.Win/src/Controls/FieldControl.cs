/*
 * A templated host for one Field. It picks the content template through FieldTemplateSelector,
 * mirrors the field's validity and a computed required flag into its own properties, and drives
 * the ValidationStates and RequiredStates visual state groups. Assigning Field moves the
 * PropertyChanged subscription from the old field to the new one through WeakEventManager and
 * resets state held from the old field. Later field changes either pick the template again or
 * refresh the validity and required flags. A LauncherButton in the template hands a text field's
 * value to AppLauncher for phone, email or web use.
 */
using WelriVio.UI.Fields;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using System.ComponentModel;
using System.Collections.ObjectModel;
using WelriVio.UI.Model;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Both parts are optional; every use is null-checked, and missing parts simply disable
    /// templating or launching.
    /// </summary>
    [TemplatePart(Name = ContentPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = LauncherButtonElementName, Type = typeof(Button))]
    [TemplateVisualState(GroupName = ValidationStatesGroupName, Name = ValidationStatesNotValid)]
    [TemplateVisualState(GroupName = ValidationStatesGroupName, Name = ValidationStatesValid)]
    [TemplateVisualState(GroupName = RequiredStatesGroupName, Name = RequiredStateNotRequired)]
    [TemplateVisualState(GroupName = RequiredStatesGroupName, Name = RequiredStateRequired)]
    public class FieldControl : Control
    {
        public static readonly DependencyProperty FieldProperty =
            DependencyProperty.Register(nameof(Field), typeof(object), typeof(FieldControl), new PropertyMetadata(null, OnFieldChanged));

        public static readonly DependencyProperty FieldTemplateSelectorProperty =
            DependencyProperty.Register(nameof(FieldTemplateSelector), typeof(FieldTemplateSelector), typeof(FieldControl), new PropertyMetadata(null, OnFieldTemplateSelectorChanged));

        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register(nameof(IsValid), typeof(bool), typeof(FieldControl), new PropertyMetadata(true, OnIsValidChanged));

        /// <summary>
        /// Filled once when Field is assigned, from the field's ValidationMessages; no
        /// PropertyChanged case refreshes it afterwards.
        /// </summary>
        public static readonly DependencyProperty ValidationMessagesProperty =
            DependencyProperty.Register(nameof(ValidationMessages), typeof(ObservableCollection<string>), typeof(FieldControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register(nameof(IsRequired), typeof(bool), typeof(FieldControl), new PropertyMetadata(false, OnIsRequiredChanged));

        private const string ContentPresenterElementName = "ContentPresenter";
        private const string LauncherButtonElementName = "LauncherButton";
        public const string ValidationStatesGroupName = "ValidationStates";
        public const string ValidationStatesNotValid = "NotValid";
        public const string ValidationStatesValid = "Valid";
        public const string RequiredStatesGroupName = "RequiredStates";
        public const string RequiredStateNotRequired = "NotRequired";
        public const string RequiredStateRequired = "Required";

        private ContentPresenter _contentPresenter;
        private Button _launcherButton;

        public Field Field
        {
            get { return (Field)GetValue(FieldProperty); }
            set { SetValue(FieldProperty, value); }
        }

        private static void OnFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FieldControl)d).OnFieldChanged((Field)e.OldValue, (Field)e.NewValue);
        }

        public FieldTemplateSelector FieldTemplateSelector
        {
            get { return (FieldTemplateSelector)GetValue(FieldTemplateSelectorProperty); }
            set { SetValue(FieldTemplateSelectorProperty, value); }
        }

        private static void OnFieldTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FieldControl)d).UpdateContentPresenterTemplate();
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        private static void OnIsValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FieldControl)d).OnIsValidChanged((bool)e.NewValue);
        }

        public ObservableCollection<string> ValidationMessages
        {
            get { return (ObservableCollection<string>)GetValue(ValidationMessagesProperty); }
            set { SetValue(ValidationMessagesProperty, value); }
        }

        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        private static void OnIsRequiredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FieldControl)d).OnIsRequiredChanged((bool)e.NewValue);
        }

        public FieldControl()
        {
            this.DefaultStyleKey = typeof(FieldControl);
        }

        /// <summary>
        /// The old field is unsubscribed and all mirrored state reset to defaults before the new
        /// field is read. Because of this, assigning null leaves a valid, not-required control with
        /// no messages. The template is picked last, after the required state is known.
        /// </summary>
        protected virtual void OnFieldChanged(Field oldField, Field newField)
        {
            if (oldField != null)
            {
                // nameof(oldField.PropertyChanged) is just the string "PropertyChanged", which
                // names the event to unsubscribe from.
                WeakEventManager.RemoveHandler<Field, PropertyChangedEventArgs>(oldField, nameof(oldField.PropertyChanged), Field_PropertyChanged);
                this.ValidationMessages = null;
                this.IsValid = true;
                this.IsRequired = false;
            }

            if (newField != null)
            {
                WeakEventManager.AddHandler<Field, PropertyChangedEventArgs>(newField, nameof(newField.PropertyChanged), Field_PropertyChanged);
                this.ValidationMessages = newField.ValidationMessages;
                this.IsValid = newField.IsValid;
                UpdateIsRequired();
            }

            UpdateContentPresenterTemplate();
        }

        /// <summary>
        /// Read-only changes affect both the template and the required flag; validity is copied
        /// through; required and HasValue changes affect only the flag.
        /// </summary>
        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Field.ActualIsReadOnly))
            {
                UpdateContentPresenterTemplate();
                UpdateIsRequired();
            }
            else if (e.PropertyName == nameof(Field.IsValid))
            {
                this.IsValid = this.Field.IsValid;
            }
            else if (e.PropertyName == nameof(Field.ActualIsRequired) || e.PropertyName == nameof(Field.HasValue))
            {
                UpdateIsRequired();
            }
            else if( e.PropertyName == nameof(TextField.ContentType) )
            {
                UpdateContentPresenterTemplate();
            }
        }

        /// <summary>
        /// The visual states are set here because the defaults (valid, not required) raise no
        /// change callback. Without this the template would start in no state of either group.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _contentPresenter = GetTemplateChild(ContentPresenterElementName) as ContentPresenter;
            _launcherButton = GetTemplateChild(LauncherButtonElementName) as Button;

            if (_launcherButton != null)
            {
                _launcherButton.Click += LauncherButton_Click;
            }

            UpdateContentPresenterTemplate();
            UpdateValidationState();
            UpdateRequiredState();
        }

        private void UpdateContentPresenterTemplate()
        {
            if (_contentPresenter != null)
            {
                // With no selector the content template is cleared rather than left as it was.
                _contentPresenter.ContentTemplate = (this.FieldTemplateSelector != null) ? this.FieldTemplateSelector.SelectTemplate(this.Field) : null;
            }
        }

        private void OnIsValidChanged(bool isValid)
        {
            UpdateValidationState();
        }

        private void UpdateValidationState()
        {
            if (this.IsValid)
            {
                VisualStateManager.GoToState(this, ValidationStatesValid, true);
            }
            else
            {
                VisualStateManager.GoToState(this, ValidationStatesNotValid, true);
            }
        }

        private void UpdateIsRequired()
        {
            if (this.Field == null)
            {
                this.IsRequired = false;
            }
            else
            {
                // Example: required, no value and editable gives the Required state; once a value
                // is entered HasValue turns true and the state becomes NotRequired. The state
                // therefore marks a missing required value, not the requirement itself.
                this.IsRequired = this.Field.ActualIsRequired && !this.Field.HasValue && !this.Field.ActualIsReadOnly;
            }
        }

        private void OnIsRequiredChanged(bool isRequired)
        {
            UpdateRequiredState();
        }

        private void UpdateRequiredState()
        {
            if (this.IsRequired)
            {
                VisualStateManager.GoToState(this, RequiredStateRequired, true);
            }
            else
            {
                VisualStateManager.GoToState(this, RequiredStateNotRequired, true);
            }
        }

        private void LauncherButton_Click(object sender, RoutedEventArgs e)
        {
            // Only text fields with a value launch anything.
            if (this.Field is TextField && this.Field.Value != null)
            {
                // Content types not listed here do nothing on click.
                switch (((TextField)this.Field).ContentType)
                {
                    case ContentType.PhoneNumber:
                        {
                            // The phone value is passed as entered, with no matching or cleanup.
                            string input = this.Field.Value.ToString();
                            AppLauncher.CommMethodLaunch(AppLauncher.CommMethod.Phone, input);

                            break;
                        }
                    case ContentType.Email:
                        {
                            string input = this.Field.Value.ToString();

                            // Every EmailRegex match is joined with single spaces and passed on
                            // together; nothing is launched when there is no match.
                            MatchCollection matches = StringExtensions.EmailRegex.Matches(input);
                            string validatedMatches = string.Join(" ", matches.Cast<Match>().Select(x => x.Value));
                            if (!string.IsNullOrEmpty(validatedMatches))
                            {
                                AppLauncher.CommMethodLaunch(AppLauncher.CommMethod.Email, validatedMatches);
                            }
                            break;
                        }
                    case ContentType.Url:
                        {
                            string input = this.Field.Value.ToString();
                            // Only the first URL match is used; a failed Match has an empty Value,
                            // which skips the launch.
                            Match match = StringExtensions.UrlRegexOptionalPrefix.Match(input);

                            if (!string.IsNullOrEmpty(match.Value))
                            {
                                AppLauncher.CommMethodLaunch(AppLauncher.CommMethod.Www, match.Value);
                            }
                            break;
                        }
                }
            }
        }
    }
}
