/*
 * Creates media and links it to a record through MediaHandler.CreateAndConnectMedia. The
 * two-argument and three-argument registrations share the name "CreateAndConnectMedia" and differ
 * only in whether a name is passed. The shared static method records a new library only when one
 * was created, always records the library item, and records the media item when the handler
 * returned one. The returned FndMediaKeys takes its ItemId from the media item when present, and
 * otherwise from the library item.
 */
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Metadata.Cpi;
using System.Text;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
    internal sealed class AttachmentCreateAndConnectMedia : AttachmentFunction
    {
        public const string FunctionName = "CreateAndConnectMedia";

        public AttachmentCreateAndConnectMedia()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            string luName = parameters[0].GetString();
            string keyRef = parameters[1].GetString();
            // Null name or key gives null without calling the handler; the name is null in this
            // form.
            return luName == null || keyRef == null ? null :  CreateAndConnectMedia(context, luName, keyRef, null);
        }

		/// <summary>
		/// Latitude and longitude default to null, and neither registration here passes them.
		/// </summary>
		internal static object CreateAndConnectMedia(ProcedureContext context, string luName, string keyRef, string name, double? latitude = null, double? longitude = null)
        {
			MediaLibrary mediaLibrary;
			MediaLibraryItem mediaLibraryItem;
			MediaItem mediaItem;
			bool libraryCreated;
			// The single name value fills three handler arguments.
			MediaHandler.CreateAndConnectMedia(context.DbDataContext, luName, keyRef, name, name, name, latitude, longitude, out mediaLibrary, out mediaLibraryItem, out mediaItem, out libraryCreated);
			if (libraryCreated)
				context.DataChangeSet.AddRow(context.Metadata.MetaModel, mediaLibrary);
			context.DataChangeSet.AddRow(context.Metadata.MetaModel, mediaLibraryItem);
			FndMediaKeys mediaKeys = new FndMediaKeys();
			// When a media item comes back, its id is returned and its row is recorded after the
			// library item.
			if (mediaItem != null)
			{
				mediaKeys.ItemId = mediaItem.ItemId;
				context.DataChangeSet.AddRow(context.Metadata.MetaModel, mediaItem);
			}
			else
			{
				// Without a media item, the id falls back to the library item's ItemId, so the
				// keys object is still filled.
				mediaKeys.ItemId = mediaLibraryItem.ItemId;
			}
			return mediaKeys;
        }
    }

	/// <summary>
	/// Shares its name with the two-argument class; the third argument supplies the media name,
	/// which may be null.
	/// </summary>
	internal sealed class AttachmentCreateAndConnectMedia3 : AttachmentFunction
	{
		public AttachmentCreateAndConnectMedia3()
			: base(AttachmentCreateAndConnectMedia.FunctionName, 3)
		{
		}

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string luName = parameters[0].GetString();
			string keyRef = parameters[1].GetString();
			if (luName == null || keyRef == null)
			{
				return null;
			}
			string name = parameters[2].GetString();
			return AttachmentCreateAndConnectMedia.CreateAndConnectMedia(context, luName, keyRef, name);
		}
	}
}
