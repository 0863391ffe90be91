/*
 * Drives a toolbar command that opens the attachments of the record shown in the current view.
 * Setting PageData sets ViewData to that page's default view. Changes to the view's record, the
 * attachments config or UpdatingState all lead to OnDataChanged. That method hides and disables
 * the command when the check fails or no existing record is loaded. Otherwise it builds an
 * entity-and-key pair and calls UpdateStates only when the pair differs from the last one.
 * UpdateStates asks the media and document handlers for visibility and counts, and executing
 * navigates with the stored pair.
 */
using System;
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Navigation;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Icons;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Attachments
{
    public sealed class AttachmentCommandItem : CommandItem
    {
        private readonly IDocumentHandler _documentHandler;
        private readonly IMediaHandler _mediaHandler;
        private readonly INavigator _navigator;
        private readonly IExpressionRunner _expressionRunner;

        private PageData _pageData;
        private ViewData _viewData;
        private int _attachmentCount;
        /// <summary>
        /// When false, UpdateStates sets AttachmentCount to 0 instead of asking the handlers for
        /// counts.
        /// </summary>
        private bool _calculateCount = true;
        private CpiAttachments _attachmentsConfig;
        /// <summary>
        /// Entity name and key ref last passed to UpdateStates, and the pair OnExecuteAsync
        /// navigates with; null while the command is hidden.
        /// </summary>
        private Tuple<string, string> _loadedKey;

        public PageData PageData { get => _pageData; set => SetProperty(ref _pageData, value, OnPageDataChanged); }

        public ViewData ViewData { get => _viewData; set => SetProperty(ref _viewData, value, OnViewDataChanged); }

        public int AttachmentCount { get => _attachmentCount; private set => SetProperty(ref _attachmentCount, value); }

        public bool CalculateCount { get => _calculateCount; set => SetProperty(ref _calculateCount, value); }

        public CpiAttachments AttachmentsConfig { get => _attachmentsConfig; set => SetProperty(ref _attachmentsConfig, value, OnAttachmentsConfigChanged); }

        public UpdatingState UpdatingState { get; } = new UpdatingState();

        public AttachmentCommandItem(IDocumentHandler documentHandler, IMediaHandler mediaHandler, INavigator navigator, IExpressionRunner expressionRunner)
        {
            _documentHandler = documentHandler;
            _mediaHandler = mediaHandler;
            _navigator = navigator;
            _expressionRunner = expressionRunner;
            Icon = IconUtils.Attachment;
            ShowAsAction = CommandPriority.Always;
            // Any change in the updating state re-runs OnDataChanged, so IsEnabled follows it.
            UpdatingState.IsAnythingUpdatingChanged += UpdatingState_IsAnythingUpdatingChanged;
        }

        private void UpdatingState_IsAnythingUpdatingChanged(object sender, EventArgs e)
        {
            OnDataChanged();
        }

        private void OnPageDataChanged(PageData oldValue, PageData newValue)
        {
            // Detaching from the old page stops its HasChanges notifications from updating this
            // command once the page is replaced.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= PageData_PropertyChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += PageData_PropertyChanged;
            }

            // Assigning ViewData runs OnViewDataChanged, which moves the record handler to the new
            // record and re-runs OnDataChanged.
            ViewData = newValue?.DefaultViewData;
        }

        private void PageData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The record guard is needed because UpdateIsEnabled reads ViewData.Record without a
            // null check.
            if (e.PropertyName == nameof(PageData.HasChanges) && ViewData?.Record != null)
            {
                UpdateIsEnabled();
            }
        }

        private void OnViewDataChanged(ViewData oldValue, ViewData newValue)
        {
            if (oldValue?.Record != null)
            {
                oldValue.Record.DataChanged -= Record_DataChanged;
            }

            if (newValue?.Record != null)
            {
                newValue.Record.DataChanged += Record_DataChanged;
            }

            OnDataChanged();
        }

        private void Record_DataChanged(object sender, EventArgs e)
        {
            OnDataChanged();
        }

        private void OnAttachmentsConfigChanged(CpiAttachments oldValue, CpiAttachments newValue)
        {
            OnDataChanged();
        }

        private void OnDataChanged()
        {
            // The OfflineEnabled expression takes precedence over Enabled when it is set. Clearing
            // _loadedKey here means the next successful pass sees a different key and queries the
            // handlers again.
            if (!_expressionRunner.RunCheck(AttachmentsConfig?.OfflineEnabled ?? AttachmentsConfig?.Enabled, ViewData, true) || !RecordData.HasLoadedExistingRecord(ViewData?.Record))
            {
                _loadedKey = null;
                AttachmentCount = 0;
                IsEnabled = false;
                IsVisible = false;
                return;
            }

            // Runs before the key comparison, so pending-change and updating flags are reapplied
            // on every data change, even when the key is unchanged.
            UpdateIsEnabled();
            Tuple<string, string> key = GetKey();
            // Tuple equality is structural, so a record change that keeps the same entity name and
            // key ref does not query the handlers again.
            if (!Equals(_loadedKey, key))
            {
                _loadedKey = key;
                UpdateStates();
            }
        }

        private Tuple<string, string> GetKey()
        {
            string loadedKeyRef = ViewData?.Record?.ToPrimaryKey()?.ToKeyRef();
            if (loadedKeyRef != null)
            {
                string entityName = ViewData.Record.EntityName;
                CpiEntity entity = ViewData.Record.Metadata.FindEntity(ViewData.Record.ProjectionName, ViewData.Record.EntityName);
                // With the Include sync policy and a non-empty LuName, the pair uses the entity's
                // LuName instead of the record's entity name, giving (LuName, keyRef).
                if (ViewData.Record.Metadata.GetEntitySyncPolicy(ViewData.Record.EntityName) == WelriVio.Metadata.Cpi.EntitySyncPolicy.Include && !string.IsNullOrEmpty(entity?.LuName))
                {
                    entityName = entity.LuName;
                }

                return Tuple.Create(entityName, loadedKeyRef);
            }

            // Null when the record yields no key ref; OnDataChanged stores it, and UpdateStates
            // then hides the command.
            return null;
        }

        public async Task UpdateStates()
        {
            // Captured locally so both handler queries and both counts use the same pair even if
            // _loadedKey is replaced during the awaits.
            Tuple<string, string> key = _loadedKey;
            if (key == null)
            {
                IsVisible = false;
                AttachmentCount = 0;
                return;
            }

            try
            {
                bool mediaAllowed = await _mediaHandler.IsEnabledFor(key.Item1);
                bool documentAllowed = await _documentHandler.IsEnabledFor(key.Item1);
                IsVisible = mediaAllowed || documentAllowed;
                // Re-evaluated here because IsEnabled depends on IsVisible, which was only just
                // computed; the earlier call in OnDataChanged saw the previous visibility.
                UpdateIsEnabled();
                if (CalculateCount)
                {
                    // Counts are fetched only for allowed kinds; for example, media not allowed
                    // and 3 documents gives 0 + 3 = 3.
                    int mediaCount = mediaAllowed ? await _mediaHandler.GetMediaCountAsync(key.Item1, key.Item2) : 0;
                    int documentCount = documentAllowed ? await _documentHandler.GetDocumentCountAsync(key.Item1, key.Item2) : 0;
                    AttachmentCount = mediaCount + documentCount;
                }
                else
                {
                    AttachmentCount = 0;
                }
            }
            catch (Exception)
            {
                // Any handler failure hides the command and clears the count instead of
                // propagating.
                IsVisible = false;
                AttachmentCount = 0;
            }
        }

        private void UpdateIsEnabled()
        {
            // Pending edits on either the page or the record block the command; PageData may be
            // null, but ViewData.Record must not be.
            bool hasPendingChanges = (PageData?.HasChanges ?? false) || ViewData.Record.HasChanges;
            // Enabled only when the command is visible, nothing has pending changes, the record is
            // not new, and nothing is updating.
            IsEnabled = IsVisible && !hasPendingChanges && !ViewData.Record.IsNew() && !UpdatingState.IsAnythingUpdating;
        }

        protected override async Task OnExecuteAsync()
        {
            // State is checked again at execution time; the page argument is null and revisions
            // are enabled.
            if (_loadedKey != null && IsEnabled && IsVisible)
            {
                AttachmentNavParam param = new AttachmentNavParam(null, _loadedKey.Item1, _loadedKey.Item2, true);
                await _navigator.NavigateToAsync(FrameworkLocations.Attachments, param, NavigationMode.Push);
            }
        }
    }
}
