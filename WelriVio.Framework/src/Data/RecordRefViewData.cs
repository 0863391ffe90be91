/*
 * Shows a referenced record as a read-only child view, loading the reference's row into a new
 * record created from the parent view's record. The constructor fills in a missing projection name
 * from the page's data source, subscribes to the reference's RecordLoaded event, then loads at
 * once; later loads happen only when the row changes.
 */
using WelriVio.AppData;
using WelriVio.Data;
using System;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// Specialized ViewData for record reference
    /// Creates <see cref="ViewData.Record"/> of the same type as the parent
    /// record data.
    /// </summary>
    internal class RecordRefViewData : ViewData
    {
        private readonly RecordRef _recordRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordRefViewData"/> class.
        /// </summary>
        public RecordRefViewData(PageData pageData, ViewData parent, RecordRef recordRef) :
            base(pageData, CreateRecordData(parent))
        {
            // The base call has already run CreateRecordData, so a null parent is reported before
            // a null recordRef.
            if (recordRef == null)
            {
                throw new ArgumentNullException(nameof(recordRef));
            }

            Parent = parent;
            CanEdit = false;
            _recordRef = recordRef;
            // This writes onto the shared reference object, so other holders of it see the
            // filled-in name.
            if (string.IsNullOrEmpty(_recordRef.ProjectionName))
            {
                _recordRef.ProjectionName = pageData.DataSource.ProjectionName;
            }
            _recordRef.RecordLoaded += RecordRef_RecordChanged;
            LoadRecord();
        }

        private static RecordData CreateRecordData(ViewData parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(nameof(parent));
            }

            // The new record is created from the parent's record, so it must exist.
            if (parent.Record == null)
            {
                throw new ArgumentException(nameof(parent));
            }

            return parent.Record.CreateNew();
        }

        private void RecordRef_RecordChanged(object sender, EventArgs e)
        {
            // Skips the reload when the referenced row is the one already loaded.
            if (_recordRef.Row != Record.GetRemoteRow())
            {
                LoadRecord();
            }
        }

        private void LoadRecord()
        {
            // A missing row clears the record, with no projection and no entity.
            if (_recordRef.Row == null)
            {
                Record.LoadRecord(null, null);
            }
            else
            {
                var er = new EntityRecord(_recordRef.Row, null);
                Record.LoadRecord(_recordRef.ProjectionName, er);
            }
        }

    }
}
