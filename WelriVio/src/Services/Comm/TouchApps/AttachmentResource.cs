/*
 * Requests the attachments of one record, named by app, LU name and key reference, and carries the
 * reply. The request body is built by hand from five properties. The reply is deserialized into a
 * fresh instance of this class, which keeps Media and Documents as plain strings. The nested
 * MediaData and DocumentData contracts map snake_case JSON field names onto media and document
 * item properties.
 */
using System;
using System.Text;
using Weltador.Cloud.Client.Entities;
using WelriVio.Database;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Interfaces;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client.Utils;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Messages;


namespace WelriVio.Services.Comm.TouchApps
{     
    [DataContract]
    public class AttachmentResource : AppResource, ICustomResourceSerializer
    {
        public override string ResourceName => $"MobileAttachments.svc/GetAttachments";

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public string LuName { get; set; }

        [DataMember]
        public string KeyRef { get; set; }

        [DataMember]
        public bool IncludeMedia { get; set; }

        [DataMember]
        public bool IncludeDocuments { get; set; }

        [DataMember]
        public int DeviceId { get; set; }

        /// <summary>
        /// Kept as a string rather than as MediaData objects.
        /// </summary>
        [DataMember]
        public string Media { get; set; }

        /// <summary>
        /// Kept as a string rather than as DocumentData objects.
        /// </summary>
        [DataMember]
        public string Documents { get; set; }

        /// <summary>
        /// One media item. ItemId is a 64-bit integer. Latitude, Longitude and MainLibrary are
        /// nullable, so they stay null when the JSON omits them or gives null, instead of reading
        /// as 0 or false.
        /// </summary>
        [DataContract]
        public class MediaData
        {
            [DataMember(Name = "lu_name")]
            public string LuName { get; set; }
            [DataMember(Name = "key_ref")]
            public string KeyRef { get; set; }
            [DataMember(Name = "library_id")]
            public string LibraryId { get; set; }
            [DataMember(Name = "library_item_id")]
            public string LibraryItemId { get; set; }
            [DataMember(Name = "item_id")]
            public Int64 ItemId { get; set; }
            [DataMember(Name = "name")]
            public string Name { get; set; }
            [DataMember(Name = "description")]
            public string Description { get; set; }
            [DataMember(Name = "latitude")]
            public double? Latitude { get; set; }
            [DataMember(Name = "longitude")]
            public double? Longitude { get; set; }
            [DataMember(Name = "media_file")]
            public string MediaFile { get; set; }
            [DataMember(Name = "media_item_type")]
            public string MediaItemType { get; set; }
            [DataMember(Name = "private_media_item")]
            public string PrivateMediaItem { get; set; }
            [DataMember(Name = "default_media")]
            public string DefaultMedia { get; set; }
            [DataMember(Name = "main_library")]
            public bool? MainLibrary { get; set; }
        }

        /// <summary>
        /// One document item. FileNo is a non-nullable long, so a missing file_no leaves it at 0,
        /// and the two access fields are kept as strings rather than booleans.
        /// </summary>
        [DataContract]
        public class DocumentData
        {
            [DataMember(Name = "lu_name")]
            public string LuName { get; set; }
            [DataMember(Name = "key_ref")]
            public string KeyRef { get; set; }
            [DataMember(Name = "doc_class")]
            public string DocClass { get; set; }
            [DataMember(Name = "doc_no")]
            public string DocNo { get; set; }
            [DataMember(Name = "doc_sheet")]
            public string DocSheet { get; set; }
            [DataMember(Name = "doc_rev")]
            public string DocRev { get; set; }
            [DataMember(Name = "file_no")]
            public long FileNo { get; set; }
            [DataMember(Name = "file_name")]
            public string FileName { get; set; }
            [DataMember(Name = "doc_title")]
            public string DocTitle { get; set; }
            [DataMember(Name = "file_type")]
            public string FileType { get; set; }
            [DataMember(Name = "file_ext")]
            public string FileExt { get; set; }
            [DataMember(Name = "doc_type")]
            public string DocType { get; set; }
            [DataMember(Name = "doc_issue_objstate")]
            public string DocIssueObjstate { get; set; }
            [DataMember(Name = "user_view_access")]
            public string UserViewAccess { get; set; }
            [DataMember(Name = "user_admin_access")]
            public string UserAdminAccess { get; set; }
        }



        /// <summary>
        /// Encodes the reply text as UTF-8 bytes for the binary JSON helper. It returns a new
        /// AttachmentResource, not an ExecuteResult as the empty-reply path does, so callers must
        /// handle both result types.
        /// </summary>
        public object DeserializeJsonString(string jsonString)
        {
            return ContentSerializationHelper.DeserializeJsonBinary<AttachmentResource>(Encoding.UTF8.GetBytes(jsonString));
        }

        /// <summary>
        /// A reply with no body maps to ExecuteResult.True or ExecuteResult.False by the success
        /// flag alone.
        /// </summary>
        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;

            return ExecuteResult.True;
        }

        /// <summary>
        /// Only these five members go into the request body; DeviceId, Media and Documents are left
        /// out. Both flags are always written, so with IncludeMedia true and IncludeDocuments false
        /// the body still carries IncludeDocuments=false.
        /// </summary>
        public string SerializeToJsonString()
        {
            JObject obj = new JObject();
            obj.Add("AppName", AppName);
            obj.Add("LuName", LuName);
            obj.Add("KeyRef", KeyRef);
            obj.Add("IncludeDocuments", IncludeDocuments);
            obj.Add("IncludeMedia", IncludeMedia);
            return MessageUtils.JObjectToString(obj);
        }
    }
}
