/*
 * Drives a form screen from a FormData object: the view model hooks the form data's property
 * changes, mirrors its HasChanges and CanAddNew flags, and routes save and cancel to it. It also
 * exposes an Actions list whose optional add-new entry raises AddNewRequested. The list-backed
 * variant also watches a ListData, forwards selection changes made outside item updates to
 * OnItemSelected, blocks selection while the form has unsaved changes, and clears the selection
 * when add-new is invoked. Replacing FormData or ListData through their setters is what moves the
 * subscriptions from the old object to the new one.
 */
using WelriVio.Framework.UI.Lists;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Forms;
using WelriVio.UI.Properties;
using WelriVio.Utility;
using Unity;
using Prism.Events;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;

namespace WelriVio.Framework.UI.Forms
{
    public class FormDataViewModel<TFormData> : EditingViewModel where TFormData : FormData
    {
        public TFormData FormData
        {
            get { return _formData; }
            set
            {
                if (_formData != value)
                {
                    var oldValue = _formData;
                    _formData = value;
                    OnPropertyChanged(nameof(FormData));
                    // The swap hook runs after the notification and receives both objects so it
                    // can unhook the old one.
                    OnFormDataChanged(oldValue, _formData);
                }
            }
        }

        public ViewableCollection<FormDataAction> Actions { get; } = new ViewableCollection<FormDataAction>();

        /// <summary>
        /// Created on first read and inserted at the front of Actions, hidden. Since CanAddNew
        /// starts false, the action only appears once CanAddNew first turns true or something reads
        /// this property.
        /// </summary>
        public FormDataAction AddNewAction
        {
            get
            {
                if (_addNewAction == null)
                {
                    _addNewAction = new FormDataAction(Resources.AddNew, Symbol.Add, Command.FromAsyncMethod(OnAddNewAsync));
                    _addNewAction.IsVisible = false;
                    Actions.Insert(0, _addNewAction);
                }
                return _addNewAction;
            }
        }
        private FormDataAction _addNewAction;

        public bool CanAddNew
        {
            get { return _canAddNew; }
            private set
            {
                if (_canAddNew != value)
                {
                    _canAddNew = value;
                    OnPropertyChanged(nameof(CanAddNew));
                    // Reading AddNewAction here is what creates and inserts the action the first
                    // time CanAddNew becomes true.
                    AddNewAction.IsVisible = _canAddNew;
                }
            }
        }
        private bool _canAddNew;

        private TFormData _formData;

        /// <summary>
        /// Unity uses this constructor; assigning through the FormData property runs
        /// OnFormDataChanged so the form data is wired up.
        /// </summary>
        [InjectionConstructor]
        public FormDataViewModel(TFormData formData, IEventAggregator eventAggregator)  : this(eventAggregator)
        {
            FormData = formData;
        }

        public FormDataViewModel(IEventAggregator eventAggregator)  : base(eventAggregator)
        {
        }

        protected virtual void OnFormDataChanged(TFormData oldValue, TFormData newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= FormData_PropertyChanged;
                RemoveChild(oldValue);
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += FormData_PropertyChanged;
                AddChild(newValue);
            }

            // Resynchronise both flags from the new form data; a null form data leaves nothing to
            // edit or add, so both become false.
            HasChanges = newValue?.HasChanges ?? false;
            CanAddNew = newValue?.CanAddNew ?? false;
        }

        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnFormDataPropertyChanged(e.PropertyName);
        }

        protected virtual void OnFormDataPropertyChanged(string propertyName)
        {
            // Only these two property names are mirrored; every other change on the form data is
            // ignored here but still reaches overrides.
            if (propertyName == nameof(FormData.HasChanges))
                HasChanges = FormData.HasChanges;
            else if (propertyName == nameof(FormData.CanAddNew))
                CanAddNew = FormData.CanAddNew;
        }

        protected override Task OnSaveChangesAsync()
        {
            // The form data's task is returned unwrapped, so FormData must be set before saving or
            // this throws NullReferenceException.
            return FormData.SaveChangesAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }

        protected virtual Task OnAddNewAsync()
        {
            OnAddNew();
            // OnAddNew is synchronous, so a completed task is returned and the command sees the
            // work as finished immediately.
            return Task.FromResult(true);
        }

        protected virtual void OnAddNew()
        {
            AddNewRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> AddNewRequested;
    }

    public class FormWithListViewModel<TFormData, TListData, TListDataItem> : FormDataViewModel<TFormData>
        where TFormData : FormData
        where TListData : ListData<TListDataItem>
        where TListDataItem : class
    {
        public TListData ListData
        {
            get { return _listData; }
            set
            {
                if (_listData != value)
                {
                    var oldValue = _listData;
                    _listData = value;
                    OnPropertyChanged(nameof(ListData));
                    OnListDataChanged(oldValue, _listData);
                }
            }
        }

        private TListData _listData;

        [InjectionConstructor]
        public FormWithListViewModel(TFormData formData, TListData listData, IEventAggregator eventAggregator) : base(formData, eventAggregator)
        {
            ListData = listData;
        }

        public FormWithListViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
        }

        protected override void OnFormDataPropertyChanged(string propertyName)
        {
            base.OnFormDataPropertyChanged(propertyName);

            // While the form has unsaved changes the list refuses selection, so the user cannot
            // move to another item; this needs ListData set.
            if (propertyName == nameof(FormData.HasChanges))
                ListData.AllowItemSelection = !FormData.HasChanges;
        }

        protected virtual void OnListDataChanged(TListData oldValue, TListData newValue)
        {
            if (oldValue != null)
            {
                oldValue.SelectedItemChanged -= ListData_SelectedItemChanged;
                RemoveChild(oldValue);
            }

            if (newValue != null)
            {
                newValue.SelectedItemChanged += ListData_SelectedItemChanged;
                AddChild(newValue);
            }
        }

        private void ListData_SelectedItemChanged(object sender, EventArgs e)
        {
            // Selection changes raised while the list is updating its items are not forwarded to
            // OnItemSelected.
            if (!ListData.IsUpdatingItems)
            {
                OnItemSelected(ListData.SelectedItem);
            }
        }

        protected virtual void OnItemSelected(TListDataItem item)
        {
        }

        protected override void OnAddNew()
        {
            // AddNewRequested handlers run before the selection is cleared, so they still see the
            // previously selected item.
            base.OnAddNew();
            ListData.SelectedItem = null;
        }
    }
}
