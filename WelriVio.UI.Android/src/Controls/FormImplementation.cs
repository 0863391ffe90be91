/*
 * Binds a FormData object to a form layout and to the editing state inherited from
 * EditableImplementation. A path observer on the data's HasChanges keeps HasChanges in step, and
 * saving and cancelling are passed to the data. Further path observers run caller actions when
 * chosen properties change. Setting FormData re-targets every observer and the layout at once, so
 * listeners can be registered before or after the data arrives. The generic subclass adds a typed
 * FormData and lets listeners be named by a property lambda instead of a dotted path.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The form of a screen: its FormData shown in the FormLayout, with the data's changes driving
    /// the Save/Cancel state.
    /// </summary>
    public class FormImplementation<T> : FormImplementation where T : FormData
    {
        public new T FormData
        {
            get => (T)base.FormData;
            set => base.FormData = value;
        }

        public void RegisterOnDataChange<TK>(Expression<Func<T, TK>> propertyExpression, Action action)
        {
            RegisterOnDataChange(PathOf(propertyExpression), action);
        }

        public void RemoveOnDataChange<TK>(Expression<Func<T, TK>> propertyExpression)
        {
            RemoveOnDataChange(PathOf(propertyExpression));
        }

        /// <summary>
        /// x => x.A.B gives "A.B".
        /// </summary>
        private static string PathOf<TK>(Expression<Func<T, TK>> propertyExpression)
        {
            var names = new List<string>();
            var expression = propertyExpression.Body;
            // Conversions, such as the boxing in x => (object)x.Count, are stripped first so the
            // member chain underneath is found.
            while (expression is UnaryExpression unary)
                expression = unary.Operand;
            // Walks from the last member back toward the parameter, inserting each name at the
            // front. For x => x.A.B it meets B, then A, then the parameter x, which ends the loop
            // and gives "A.B". A body that is not a member access gives an empty path.
            while (expression is MemberExpression member)
            {
                names.Insert(0, member.Member.Name);
                expression = member.Expression;
            }
            return string.Join(".", names);
        }
    }

    public class FormImplementation : EditableImplementation
    {
        private readonly PathObserver _hasChangesObserver = new PathObserver(nameof(Forms.FormData.HasChanges));
        private readonly Dictionary<string, (PathObserver Observer, Action Action)> _dataChangeListeners = new Dictionary<string, (PathObserver, Action)>();
        private FormData _formData;
        private FormLayout _formLayout;

        public FormImplementation()
        {
            // The value is read from _formData rather than from the event, and no data counts as
            // no changes.
            _hasChangesObserver.ValueChanged += (sender, args) => HasChanges = _formData?.HasChanges ?? false;
        }

        public FormData FormData
        {
            get => _formData;
            set
            {
                if (_formData == value)
                    return;
                _formData = value;
                _hasChangesObserver.Source = value;
                foreach (var listener in _dataChangeListeners.Values)
                    listener.Observer.Source = value;
                // Also set directly, so the state matches the new data even without an observer
                // event.
                HasChanges = value?.HasChanges ?? false;
                UpdateFormLayout();
            }
        }

        /// <summary>
        /// True when the FormData was handed over from an earlier instance of the screen.
        /// </summary>
        public bool RestoredFormData { get; set; }

        public FormLayout FormLayout
        {
            get => _formLayout;
            set
            {
                _formLayout = value;
                UpdateFormLayout();
            }
        }

        public void UpdateFormLayout()
        {
            // The layout variant is applied to the form before the form is handed to the layout.
            if (_formData?.Form != null)
                _formData.Form.LayoutVariant = LayoutVariantHelper.GetFormLayoutVariant();
            // A screen without form data (one that sets the layout's form itself) keeps its form.
            if (_formLayout != null && _formData != null)
                _formLayout.Form = _formData.Form;
        }

        /// <summary>
        /// Runs the action each time the value at the property path of the FormData changes.
        /// </summary>
        public void RegisterOnDataChange(string path, Action action)
        {
            // Only one action is kept per path: registering again disposes the earlier observer
            // and replaces it.
            RemoveOnDataChange(path);
            var observer = new PathObserver(path);
            observer.ValueChanged += (sender, args) => action();
            observer.Source = _formData;
            _dataChangeListeners[path] = (observer, action);
        }

        public void RemoveOnDataChange(string path)
        {
            if (_dataChangeListeners.TryGetValue(path, out var listener))
            {
                listener.Observer.Dispose();
                _dataChangeListeners.Remove(path);
            }
        }

        protected override async Task<bool> OnSaveAsync()
        {
            // No form data counts as a successful save. Exceptions from SaveChangesAsync reach
            // SaveAsync, which logs them and reports failure.
            return _formData == null || await _formData.SaveChangesAsync();
        }

        protected override Task OnCancelAsync()
        {
            return _formData?.CancelChangesAsync() ?? Task.CompletedTask;
        }
    }
}
