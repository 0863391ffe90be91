using Android.Content;
using Android.OS;
using Android.Views;
using WelriVio.Localization;
using WelriVio.UI.Forms;
using System;
using System.Linq.Expressions;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Generic form fragment whose FormImplementation is created as FormImplementation&lt;T&gt;, so
    /// the typed casts below always succeed for instances built through this constructor.
    /// </summary>
    public class FormFragment<T> : FormFragment where T: FormData
    {
        /// <summary>
        /// Hides the base property with a typed view of the same object; the cast relies on the
        /// constructor passing a FormImplementation&lt;T&gt;.
        /// </summary>
        internal new FormImplementation<T> FormImplementation => (FormImplementation<T>) base.FormImplementation;

        public FormFragment() : base(new FormImplementation<T>()) { }

        public new T FormData
        {
            get => FormImplementation.FormData;
            protected set => FormImplementation.FormData = value;
        }

        /// <summary>
        /// Data-change callbacks are keyed by a property expression on T; removal takes the same
        /// expression.
        /// </summary>
        protected void RegisterOnDataChange<TK>(Expression<Func<T, TK>> propertyExpression, Action action)
        {
            this.FormImplementation.RegisterOnDataChange<TK>(propertyExpression, action);
        }

        protected void RemoveOnDataChange<TK>(Expression<Func<T, TK>> propertyExpression)
        {
            this.FormImplementation.RemoveOnDataChange<TK>(propertyExpression);
        }
    }

    public class FormFragment : EditableFragment
    {
        internal FormImplementation FormImplementation { get; private set; }

        public FormFragment() : this(new FormImplementation()) { }

        /// <summary>
        /// The same implementation object is handed to the base class and kept here, so both layers
        /// act on one shared form state.
        /// </summary>
        internal FormFragment(FormImplementation formImplementation) : base(formImplementation)
        {
            FormImplementation = formImplementation;
        }

        public FormData FormData
        {
            get => FormImplementation.FormData;
            protected set => FormImplementation.FormData = value;
        }

        /// <summary>
        /// Can be used to detect if the restored FormData needed to be restored. e.g. if the app was closed whilst this form was visible.
        /// </summary>
        protected bool RestoredFormData => FormImplementation.RestoredFormData;

        /// <summary>
        /// The form layout is looked up only after the base start, because View must already exist;
        /// the layout needs a view with id Form.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            FormImplementation.FormLayout = View.FindViewById<FormLayout>(Resource.Id.Form);
        }

        /// <summary>
        /// Refreshes the form layout every time the fragment resumes, after base resume has run.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            UpdateFormLayout();
        }

        /// <summary>
        /// Overridden in client code to control adding views to a form when it is being loaded or updated, allow implementations to call through to ensure
        /// that the core behaviour is preserved.
        /// </summary>
        protected virtual void UpdateFormLayout()
        {
            FormImplementation.UpdateFormLayout();
        }
    }
}
