using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// The Android view of one field of a form: subclasses put their view in with SetContentView
    /// and follow the field's changes; a clickable handler runs OnClick when tapped.
    /// </summary>
    public abstract class FieldTypeHandler : FrameLayout
    {
        private bool _isClickable;
        private bool _isNavigable;

        protected FieldTypeHandler(Context context, Field field) : base(context)
        {
            Field = field;
            Field.PropertyChanged += Field_PropertyChanged;
            Click += (sender, args) => OnClick();
        }

        public Field Field { get; }

        /// <summary>
        /// The view given to SetContentView.
        /// </summary>
        public View View { get; private set; }

        /// <summary>
        /// Where the FieldControl shows the field's label.
        /// </summary>
        public LabelLocation LabelLocation { get; set; } = LabelLocation.Top;

        public event EventHandler IsNavigableChanged;

        public bool IsClickable
        {
            get => _isClickable;
            set
            {
                _isClickable = value;
                Clickable = value;
            }
        }

        /// <summary>
        /// Whether tapping the field leads somewhere, so the FieldControl shows an arrow.
        /// </summary>
        public bool IsNavigable
        {
            get => _isNavigable;
            set
            {
                if (_isNavigable == value)
                    return;
                _isNavigable = value;
                IsNavigableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected IDialogHandler DialogHandler => (Context.GetCurrentActivity() as IDialogHandlerHost)?.DialogHandler;

        protected Color PlaceholderTextColor => new Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorGrayMedium));

        protected void SetContentView(View view)
        {
            RemoveAllViews();
            View = view;
            if (view != null)
            {
                AddView(view);
                if (_isClickable)
                    view.Click += (sender, args) => OnClick();
            }
            UpdateReadOnlyState();
        }

        public virtual void OnClick()
        {
        }

        /// <summary>
        /// Subscribes to the view's events while the handler is on screen.
        /// </summary>
        protected virtual void OnAttachEvents()
        {
        }

        protected virtual void OnDetachEvents()
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            OnAttachEvents();
        }

        protected override void OnDetachedFromWindow()
        {
            OnDetachEvents();
            base.OnDetachedFromWindow();
        }

        public virtual void OnFieldPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(Field.ActualIsReadOnly))
                UpdateReadOnlyState();
        }

        public virtual void OnFieldValueChanged()
        {
        }

        protected virtual void UpdateReadOnlyState()
        {
            if (View != null)
                View.Enabled = !Field.ActualIsReadOnly;
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnFieldPropertyChanged(e.PropertyName);
            if (e.PropertyName == nameof(Field.Value))
                OnFieldValueChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Field.PropertyChanged -= Field_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
