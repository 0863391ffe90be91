using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Types;
using Weltador.Cloud.Client.Utils;
using WelriVio.Comm.TouchApps;
using WelriVio.Services.Attachments;

namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// Passes attachment file transfers through to the connection's TouchApps comms.
    /// </summary>
    public sealed class AttachmentComms : IAttachmentComms
    {
        private readonly TouchAppsComms _comms;

        public AttachmentComms(IWeltadorConnection connection)
        {
            _comms = connection.TouchAppsComms;
        }

        public bool IsOnline
        {
            get { return _comms.IsAvailable(); }
        }

        public int DeviceId => _comms.DeviceId;

        public async Task<ReponseStream> DownloadFile(string resourceName, Dictionary<string,object> queryParams)
        {
            var query = queryParams.ToParamString();
            // Only the stream is copied out of the response, so the caller owns it and must
            // dispose of it.
            CallResponseStream response = await _comms.GetStream(resourceName, query);
            ReponseStream reponseStream = new ReponseStream()
            {
                Stream = response.Stream
            };
            return reponseStream;
        }

        public async Task UploadFile(string resourceName,Dictionary<string,object> queryParams, string binaryColumn,System.IO.Stream stream, string eTag, bool offline = true, string fileName = null)
        {
            var query = queryParams.ToParamString();
            
            // The upload is sent as binary with the caller's eTag for concurrency, while the 1L is
            // passed as is.
            await _comms.PatchStream(resourceName, query, binaryColumn, stream, DataFormat.Binary, eTag, 1L, offline, fileName);
        }
    }
}
