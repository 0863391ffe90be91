/*
 * Wraps a work order picture row for display in a list, and derives a download flag and a
 * localised status label from the picture's file status. The constructor parses the row's status
 * text into a DocumentStatus. The Status setter then recomputes IsDownloading and StatusLabel,
 * whose setters are private so that they only ever follow Status. The two layouts differ only by
 * the status row, and DefaultSort orders pictures by sequence number.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.UI.Summaries;
using System;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class PictureSummary : SummaryBase<PictureSummary>
    {
        public const string WithStatusLayoutName = "WithStatus";
        private MobileWorkOrderPictureRow _picture;
        private string _statusLabel;
        private bool _isDownloading;
        private object _fileThumnail;
        private string _description;

        [SummaryRowItem(IsPrimary = true)]
        public MobileWorkOrderPictureRow Picture
        {
            get { return _picture; }
            set
            {
                _picture = value;
                OnPropertyChanged(() => Picture);
            }
        }

        /// <summary>
        /// Starts as UNKNOWN, so assigning UNKNOWN later counts as no change and leaves StatusLabel
        /// null and IsDownloading false.
        /// </summary>
        private DocumentStatus _status = DocumentStatus.UNKNOWN;
        public DocumentStatus Status
        {
            get { return _status; }
            set 
            { 
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(() => Status);

                    // A running download and a pending one both count as downloading; any other
                    // status, including Notfound, clears the flag.
                    IsDownloading = _status == DocumentStatus.DOWNLOADING || _status == DocumentStatus.REQUIRES_DOWNLOAD;
                    // Completed and UNKNOWN show an empty label, and every other status shows its
                    // localised text; for example, Notfound appears when the stored status could
                    // not be parsed.
                    StatusLabel = _status == DocumentStatus.Completed || _status == DocumentStatus.UNKNOWN ? String.Empty : _status.ToLocalisedString();
                }
            }
        }

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.Status))]
        public string StatusLabel 
        { 
            get { return _statusLabel; } 
            private set 
            { 
                if (_statusLabel != value) 
                {
                    _statusLabel = value;
                    OnPropertyChanged(() => StatusLabel);
                }
            }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            private set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    OnPropertyChanged(() => IsDownloading);
                }
            }
        }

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

        public string Description
        {
            get { return _description; }
            set 
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(() => Description);
                }
            }
        }

        public PictureSummary(MobileWorkOrderPictureRow picture)
        {
            Picture = picture;
            Description = picture.Description;
            DocumentStatus status;
            // TryParse is case-sensitive here and also accepts numeric strings, and a null or
            // unmatched PictureFileStatus falls through to Notfound. The picture argument must not
            // be null, because its Description has already been read.
            if (Enum.TryParse<DocumentStatus>(picture.PictureFileStatus, out status))
            {
                Status = status;
            }
            else
            {
                Status = DocumentStatus.Notfound;
            }
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Picture.Description));
            builder.AddRow(Path(x => x.Picture.CreatedDate));

            builder.SetMaxLines(Path(x => x.Picture.Description), 0); 
        }

        [SummaryLayout(Name = WithStatusLayoutName)]
        public static void WithStatusLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Picture.Description));
            builder.AddRow(Path(x => x.Picture.CreatedDate));
            builder.AddRow(Path(x => x.StatusLabel));

            builder.SetMaxLines(Path(x => x.Picture.Description), 0); 
        }

        /// <summary>
        /// Sorts ascending by the picture row's SeqNo and returns a negative value when a comes
        /// before b, so it fits a Comparison&lt;PictureSummary&gt;.
        /// </summary>
        public static int DefaultSort(PictureSummary a, PictureSummary b)
        {
            return a.Picture.SeqNo.CompareTo(b.Picture.SeqNo);
        }
    }
}
