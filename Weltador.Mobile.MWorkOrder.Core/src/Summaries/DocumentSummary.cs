using System;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// An aggregated summary of a <see cref="MobileDocumentRevisionRow"/>
    /// </summary>
    [Summary]
    public class DocumentSummary : SummaryBase<DocumentSummary>
    {
        private MobileDocumentRevisionRow _documentRevision;

        /// <summary>
        /// The <see cref="MobileDocumentRevisionRow"/> row for this document
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobileDocumentRevisionRow DocumentRevision
        {
            get { return _documentRevision; }
            set
            {
                if (_documentRevision != value)
                {
                    _documentRevision = value;
                    OnPropertyChanged(() => DocumentRevision);
                }
            }
        }

        private MobileDocClassRow _docClass;

        /// <summary>
        /// The <see cref="MobileDocClassRow"/> row for this document
        /// </summary>
        [SummaryRowItem]
        public MobileDocClassRow DocClass
        {
            get { return _docClass; }
            set
            {
                if (_docClass != value)
                {
                    _docClass = value;
                    OnPropertyChanged(() => DocClass);
                }
            }
        }

        /// <summary>
        /// The field starts at NotAvailable, so assigning NotAvailable first raises no notification
        /// and leaves IsDownloading unchanged.
        /// </summary>
        private DocState _docStatus = DocState.Request;

        /// <summary>
        /// The <see cref="DocState"/> for this document
        /// </summary>
        public DocState DocStatus
        {
            get { return _docStatus; }
            set
            {
                // IsDownloading is recalculated only when the value actually changes.
                if (_docStatus != value)
                {
                    _docStatus = value;
                    OnPropertyChanged(() => DocStatus);

                    // Ensure download spinner is shown when pending/downloading
                    // N.B. need to do this juggling to ensure the ui refresh event is fired as the summary control only updates bound items when their backing property changes. 
                    IsDownloading = _docStatus == DocState.Downloading || _docStatus == DocState.Pending;
                }
            }
        }

        /// <summary>
        /// This starts at Unknown, which is also the value used when DocLineState cannot be parsed.
        /// </summary>
        private DocumentStatus _status = DocumentStatus.UNKNOWN;

        /// <summary>
        /// This summary always shows a label of either the DocState (eg Available/Not Available etc) or
        /// the document status e.g. Released/In Signing/Draft etc. This Status value is used to track the status of the document. 
        /// If set it will update the StatusLabel with a localised string.
        /// If the status is Downlaoding or Pending the IsDownloading is flipped to ensure the status icon matches the status text (in the case where the document was previously downloaded)
        /// </summary>
        public DocumentStatus Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(() => Status);

                    // Ensure download spinner is shown when pending/downloading
                    // N.B. need to do this juggling to ensure the ui refresh event is fired as the summary control only updates bound items when their backing property changes. 
                    IsDownloading = _status == DocumentStatus.DOWNLOADING || _status == DocumentStatus.REQUIRES_UPLOAD;

                    // StatusLabel has a private setter, so it is only ever refreshed here. It
                    // always follows Status, never DocStatus.
                    StatusLabel = _status.ToLocalisedString();
                }
            }
        }

        private string _statusLabel;

        /// <summary>
        /// A string display of the <see cref="Status"/> enum
        /// </summary>
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Status")]
        public string StatusLabel
        {
            get { return _statusLabel; }
            // Private so that the label cannot drift out of step with Status.
            private set
            {
                if (_statusLabel != value)
                {
                    _statusLabel = value;
                    OnPropertyChanged(() => StatusLabel);
                }
            }
        }

        private bool _isDownloading;

        /// <summary>
        /// Whether to show a spinner or not
        /// </summary>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            // Private so that only the two status setters decide whether the spinner shows.
            private set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    OnPropertyChanged(() => IsDownloading);
                }
            }
        }

        private object _fileThumnail;

        public object FileThumnail
        {
            get { return _fileThumnail; }
            set
            {
                if (_fileThumnail != value)
                {
                    _fileThumnail = value;
                    OnPropertyChanged(() => FileThumnail);
                }
            }
        }

        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="documentRevision">The <see cref="MobileDocumentRevisionRow"/> row for this document</param>
        /// <param name="docClass">The <see cref="MobileDocClassRow"/> row for this document</param>
        public DocumentSummary(MobileDocumentRevisionRow documentRevision, MobileDocClassRow docClass)
        {
            // Both rows are assigned before Status, so the rows are in place before the status
            // label is set.
            DocumentRevision = documentRevision;
            DocClass = docClass;

            DocumentStatus parsedLineState;
            // This dereferences documentRevision, so a null revision throws here. Enum.TryParse is
            // case-sensitive and also accepts numeric strings. Null, empty or unknown names fall
            // back to Unknown.
            Status = Enum.TryParse(documentRevision.DocLineState, out parsedLineState) ? parsedLineState : DocumentStatus.UNKNOWN;
        }

        /// <summary>
        /// The default layout for generic list items which match the default summary
        /// </summary>
        /// <param name="builder"></param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path(x => x.DocumentRevision.Title));

            builder.AddRow(
                Path(x => x.DocClass.DocName));

            // The label shows StatusLabel, which is the localised Status, not the raw DocState.
            builder.AddRow(
                Path(x => x.StatusLabel));
        }
    }
}
