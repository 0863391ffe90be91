/*
 * Stores raw image bytes as media on a record through the injected IMediaHandler and returns an
 * FndMediaKeys holding the new item id. OnExecute reads four arguments (logical-unit name, key
 * reference, bytes, name). It returns null without a call when the handler, name, key or bytes are
 * null. An empty name is replaced by a generated title. The file name is always the title plus
 * ".jpg", and the bytes are wrapped in a MemoryStream for the handler.
 */
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;
using System;
using System.IO;
using System.Text;

namespace WelriVio.AppData.Execution.Procedures.Functions.Attachment
{
	internal sealed class AttachmentCreateAndConnectBinaryMedia : AttachmentFunction
	{
		public const string FunctionName = "CreateAndConnectBinaryMedia";

		/// <summary>
		/// Supplied by the constructor and may be null; OnExecute checks it before use.
		/// </summary>
		private readonly IMediaHandler _mediaHandler;

		public AttachmentCreateAndConnectBinaryMedia(IMediaHandler mediaHandler)
			: base(FunctionName, 4)
		{
			_mediaHandler = mediaHandler;
		}

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string luName = parameters[0].GetString();
			string keyRef = parameters[1].GetString();
			byte[] byteArray = parameters[2].GetByteArray();
			string name = parameters[3].GetString();

			// The name argument is not in this check because an empty or null name falls back to a
			// generated title.
			if (_mediaHandler == null || luName == null || keyRef == null || byteArray == null)
			{
				return null;
			}

			if (!IsValidTitle(name))
			{
				// The generated title joins the localized Strings.Image text, an underscore and
				// the local timestamp from GetTimestamp.
				name = GetTitle();
			}

			// The ".jpg" suffix is added whatever the bytes hold, so a title "scan" gives the file
			// name "scan.jpg".
			string fileName = GetFileName(name);

			MemoryStream stream = new MemoryStream(byteArray);

			return Execute(context, luName, keyRef, name, fileName, stream);
		}

		private object Execute(ProcedureContext context, string luName, string keyRef, string title, string fileName, MemoryStream stream)
		{
			// The title is passed twice, filling two separate handler arguments with the same
			// text.
			MediaInfo mediaInfo = _mediaHandler.AddBinaryMedia(context.DbDataContext, luName, keyRef, title, title, fileName, stream);

			// ItemId stays null when the handler returns no MediaInfo or no MediaItem, so callers
			// get a keys object rather than null in that case.
			return new FndMediaKeys()
			{
				ItemId = mediaInfo?.MediaItem?.ItemId
			};
		}

		private bool IsValidTitle(string title)
		{
			return !string.IsNullOrEmpty(title);
		}

		private string GetTitle()
		{
			string now = this.GetTimestamp();
			return Strings.Image + "_" + now;
		}

		private string GetTimestamp()
		{
			// The format fields are, in order, year, day, month, hour, minute and second, with
			// dashes between them.
			return DateTime.Now.ToString("yyyy-dd-MM-HH-mm-ss");
		}

		private string GetFileName(string title)
		{
			return title + ".jpg";
		}
	}
}
