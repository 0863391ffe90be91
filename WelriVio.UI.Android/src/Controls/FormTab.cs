using Android.OS;
using Android.Views;
using WelriVio.UI.Forms;
using WelriVio.UI.Navigation;
using System;
using System.Linq.Expressions;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Tab counterpart of FormFragment&lt;T&gt;; the FormImplementation&lt;T&gt; passed to the base
    /// constructor is what makes the typed cast valid.
    /// </summary>
    public class FormTab<T> : FormTab where T: FormData
    {
        internal new FormImplementation<T> FormImplementation => (FormImplementation<T>) base.FormImplementation;

        public FormTab() : base(new FormImplementation<T>()) { }

        public new T FormData
        {
            get => FormImplementation.FormData;
            protected set => FormImplementation.FormData = value;
        }

        /// <summary>
        /// Callbacks are keyed by a property expression on T and removed with the same expression.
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

    public class FormTab : EditableTab
    {
        internal FormImplementation FormImplementation { get; private set; }

        public FormTab() : this(new FormImplementation()) { }

        /// <summary>
        /// Base class and this class share one FormImplementation instance.
        /// </summary>
        internal FormTab(FormImplementation formImplementation) : base(formImplementation)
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
        /// The layout lookup needs View to exist and contain a FormLayout with id Form, so it runs
        /// after base start.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            FormImplementation.FormLayout = View.FindViewById<FormLayout>(Resource.Id.Form);
        }

        /// <summary>
        /// Rebuilds the form layout on every resume.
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
