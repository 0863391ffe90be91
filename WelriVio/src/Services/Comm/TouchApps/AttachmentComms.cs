/*
 * Adapts the connection's TouchApps comms object to the attachment interface: it reports online
 * status and the device id, and downloads or uploads files for one row. Both transfers turn the
 * parameter dictionary into a parameter string and wrap it in parentheses after the resource name.
 * That gives the key segment the comms calls receive.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Comm;
using Weltador.Cloud.Client.Utils;
using WelriVio.Services.Attachments;

namespace WelriVio.Services.Comm.TouchApps
{
    public sealed class AttachmentComms : IAttachmentComms
    {
        private readonly TouchAppsCommsBase _comms;

        public AttachmentComms(IWeltadorConnection connection)
        {
            _comms = connection.TouchAppsComms;
        }

        public bool IsOnline
        {
            // Waits synchronously on the async availability check, so the caller's thread blocks,
            // and a faulted check surfaces here as an AggregateException.
            get { return _comms.IsAvailable().Result; }
        }

        public int DeviceId => _comms.DeviceId;

        public async Task<ReponseStream> DownloadFile(string resourceName, Dictionary<string,object> queryParams)
        {
            var query = queryParams.ToParamString();
            // Only the stream of the reply is carried into the returned ReponseStream; any other
            // parts of the CallResponseStream are dropped.
            CallResponseStream response = await _comms.GetFileAsResponseStream(resourceName, "(" + query + ")");
            return new ReponseStream()
            {
                Stream = response.Stream
            };
        }

        public async Task UploadFile(string resourceName,Dictionary<string,object> queryParams, string binaryColumn,System.IO.Stream stream, string eTag, bool offline = true, string fileName = null)
        {
            var query = queryParams.ToParamString();
            
            // The file goes as the binary column of the row the keys name.
            await _comms.UploadDocumentFile(resourceName, "(" + query + ")/" + binaryColumn, stream);
        }
    }
}
