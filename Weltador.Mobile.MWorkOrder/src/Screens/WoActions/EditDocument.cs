/*
 * Activity that shows and edits one document revision of a work task. The constructor runs
 * build-up, so Initialize supplies the services and resolves the form data before OnCreate.
 * OnCreate reads DocumentNavParam from the Intent, fetches the work task and asks the form data to
 * load the revision for the given step. While started it listens for document-management status
 * events on the UI thread and copies a matching status onto the open revision; once the form has
 * no changes and is read-only it navigates back.
 */
using System;
using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using Unity;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    [Activity]
    public class EditDocument : FormActivity<DocumentsFormData>
    {
        private IAppNavigationService _navigation;
        private IEventAggregator _eventAggregator;
        private IDataHandler _dataHandler;
        private DocumentNavParam _navParam;

        public EditDocument() : base()
        {
            Resolver.BuildUp(this);
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Form);

            // Get the sequence parameters
            _navParam = NavigationHelper.GetNavigationParameter<DocumentNavParam>(Intent);

            if (_navParam != null)
            {
                var workTask = await _dataHandler.GetWorkTaskDetailsAsync(_navParam.MobileWorkOrderSeq);
                this.FormData.LoadExistingDocumentRevisionAsync(workTask, _navParam.RevisionId,
                        _navParam.TaskStepSeq);
            }
        }

        [InjectionMethod]
        public void Initialize(IEventAggregator eventAggregator, IAppNavigationService navigation, IDataHandler dataHandler)
        {
            _eventAggregator = eventAggregator;
            _navigation = navigation;
            _dataHandler = dataHandler;
            FormData = Resolver.Resolve<DocumentsFormData>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The null-conditional guards cover an aggregator that build-up left unset.
            _eventAggregator?.GetEvent<DocumentManagementOperationEvent>().Subscribe(OnDocumentStatusChanged,
                ThreadOption.UIThread);
        }

        protected override void OnStop()
        {
            base.OnStop();
            _eventAggregator?.GetEvent<DocumentManagementOperationEvent>().Unsubscribe(OnDocumentStatusChanged);
        }

        protected override void OnHasChangesChanged()
        {
            base.OnHasChangesChanged();
            // Going back only when read-only keeps editable forms open after HasChanges clears.
            if (FormData != null && !FormData.HasChanges)
            {
                if (FormData.Form.EditState == FieldEditState.ReadOnly)
                {
                    _navigation.GoBack();
                }
            }
        }

        private void OnDocumentStatusChanged(DocManOperationEventArgs obj)
        {
            var docRevision = FormData.DocumentRevision;
            // Events for other rows are ignored; the status is stored as its ToString text.
            if (docRevision != null && docRevision.RowId == obj.RowId)
            {
                docRevision.DocLineState = obj.Status.ToString();
            }
        }
    }
}
