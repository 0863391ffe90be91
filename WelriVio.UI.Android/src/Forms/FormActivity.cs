/*
 * Hosts an editable form screen whose data lives in a FormImplementation object shared with the
 * EditableActivity base. The non-generic activity restores form data kept across configuration
 * changes in OnCreate, binds the FormLayout in OnStart, refreshes it in OnResume and releases its
 * weak events in OnStop. The generic subclass passes a typed FormImplementation<T> into that chain
 * and exposes typed data and change hooks. When AddNewAction is set, it also adds an Add menu item
 * whose enabled state follows the data's CanAddNew flag.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using WelriVio.UI.Controls;
using WelriVio.Localization;

using AIntent = Android.Content.Intent;

namespace WelriVio.UI.Forms
{
    public class FormActivity<T> : FormActivity where T : FormData
    {
        private ActionMenuItem _createAction;

        /// <summary>
        /// This cast relies on the base constructor storing the FormImplementation&lt;T&gt; passed
        /// from this class's constructor, and that property has only a private setter.
        /// </summary>
        internal new FormImplementation<T> FormImplementation => ((FormImplementation<T>)base.FormImplementation);

        /// <summary>
        /// Must be assigned before OnCreate runs. If it is null then, no Add item is created, and
        /// assigning it later adds none.
        /// </summary>
        public Action<T> AddNewAction { get; set; }

        public FormActivity() : base(new FormImplementation<T>())
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The base OnCreate restores any retained form data first, so the Add item's initial
            // Enabled value reads the restored CanAddNew.
            base.OnCreate(savedInstanceState);

            if (AddNewAction != null)
            {
                _createAction = new ActionMenuItem(Strings.Add)
                {
                    ShowAsAction = ShowAsAction.Always | ShowAsAction.WithText,
                    Order = 3, // Right most
                    Icon = AndroidX.Core.Content.ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_add),
                    ShouldTint = true,
                    TintColor = Resource.Color.WeltadorWhite,
                    Visible = true,
                    Enabled = FormData?.CanAddNew ?? false,
                    OnSelected = (MenuItem mi, IMenuItem pmi) => AddNewAction?.Invoke(FormData),
                    AutomationIdentifier = AutomationIdentifiers.CreateButton
                };

                AddActionMenuItem(_createAction);
            }

            // This keeps the Add item in step with later CanAddNew changes, and the direct call
            // after it sets the state for the data already present.
            FormImplementation.RegisterOnDataChange(x => x.CanAddNew, UpdateAddButtonState);
            UpdateAddButtonState();
        }

        private void UpdateAddButtonState()
        {
            if (_createAction != null)
            {
                _createAction.Enabled = FormData?.CanAddNew ?? false;
            }
        }

        public new T FormData
        {
            get => FormImplementation.FormData;
            protected set
            {
                // Unlike the base setter, replacing the data here also re-evaluates the Add item,
                // because the new data may carry a different CanAddNew.
                FormImplementation.FormData = value;
                UpdateAddButtonState();
            }
        }

        new protected void RegisterOnDataChange<K>(Expression<Func<T, K>> propertyExpression, Action action)
        {
            FormImplementation.RegisterOnDataChange(propertyExpression, action);
        }

        new protected void RemoveOnDataChange<K>(Expression<Func<T, K>> propertyExpression)
        {
            FormImplementation.RemoveOnDataChange(propertyExpression);
        }
    }

    /// <summary>
    /// Interface to form activity components.
    /// </summary>
    public class FormActivity : EditableActivity
    {
        internal new FormImplementation FormImplementation { get; private set; }

        public FormActivity() : this(new FormImplementation())
        {            
        }

        internal FormActivity(FormImplementation formImplementation) : base(formImplementation)
        {
            FormImplementation = formImplementation;
        }

        /// <summary>
        /// Gets the form data.
        /// </summary>
        /// <value>The form data.</value>
        public new FormData FormData
        {
            get => FormImplementation.FormData;
            protected set => FormImplementation.FormData = value;
        }

        /// <summary>
        /// Gets whether the form data has been restored from non configuration instance retain.
        /// </summary>
        /// <value><c>true</c> if the form data has been restored from non configuration instance retain;
        /// <c>false</c> otherwise</value>
        protected bool RestoredFormData => FormImplementation.RestoredFormData;

        private void Initialize()
        {
            // This holds the object that OnRetainCustomNonConfigurationInstance returned before a
            // configuration change, or null on a fresh start.
            var lastData = LastCustomNonConfigurationInstance as RetainDataContainer;
            if (lastData != null)
            {
                FormImplementation.FormData = lastData.FormData;
                // HasChanges is read from the data just assigned, so the unsaved-changes state
                // survives the activity being recreated.
                FormImplementation.HasChanges = FormData.HasChanges;

                // Reused a removed form data so flag it is restored
                FormImplementation.RestoredFormData = true;
            }
        }

        #region Overrided Activity methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Initialize();
        }

        public override Java.Lang.Object OnRetainCustomNonConfigurationInstance()
        {
            // Only the form data is carried over; the new instance looks up the FormLayout again
            // in its own OnStart.
            var retainData = new RetainDataContainer()
            {
                FormData = FormImplementation.FormData
            };
            return retainData;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The layout is looked up here, and OnStart precedes OnResume, so UpdateFormLayout
            // finds it already set.
            FormImplementation.FormLayout = FindViewById<FormLayout>(Resource.Id.Form);
        }

        protected override void OnStop()
        {
            base.OnStop();
            FormImplementation.FormLayout.DisposeWeakEvents();
        }

        protected override void OnResume()
        {
            base.OnResume();
            UpdateFormLayout();
        }

        #endregion

        /// <summary>
        /// Updates the form layout with the UI.
        /// </summary>
        protected virtual void UpdateFormLayout()
        {
            // An override that skips this base call bypasses the shared implementation's layout
            // update.
            FormImplementation.UpdateFormLayout();
        }

        /// <summary>
        /// Derives from Java.Lang.Object because the retain callback must return a Java object.
        /// </summary>
        private class RetainDataContainer : Java.Lang.Object
        {
            /// <summary>
            /// The model to be retained.
            /// </summary>
            public FormData FormData { get; set; }
        }
    }
}
