/*
 * Turns JSON, given as a response body, raw bytes or an encoded string, into data-contract objects
 * with DataContractJsonSerializer.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Weltador.Cloud.Client.Comm;

namespace Weltador.Cloud.Client.Utils
{
    public static class ContentSerializationHelper
    {
        /// <summary>
        /// Shared serializer that reads a JSON string literal in DeserializeJsonString.
        /// </summary>
        private static readonly DataContractJsonSerializer
            StringJsonSerializer = new DataContractJsonSerializer(typeof(string));

        /// <summary>
        /// A null response gives default(T). Otherwise the body is read in full and the response is
        /// disposed before parsing, so callers must not use the response afterwards.
        /// </summary>
        internal static async Task<T> DeserializeResponseAsync<T>(CallResponse response)
        {
            if (response != null)
            {
                var binary = await response.GetBinaryContent();
                response.Dispose();
                return DeserializeJsonBinary<T>(binary);
            }
            return default(T);
        }

        /// <summary>
        /// Decodes twice, because content is a JSON string literal whose text is itself JSON. For
        /// example, "\"{\\\"value\\\":\\\"x\\\"}\"" first becomes {"value":"x"}, which is then read
        /// as T.
        /// </summary>
        internal static T DeserializeJsonString<T>(string content)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                ms.Position = 0;
                var s = StringJsonSerializer.ReadObject(ms) as string;
                var ser = new DataContractJsonSerializer(typeof(T));
                using (var dm = new MemoryStream(Encoding.UTF8.GetBytes(s)))
                {
                    dm.Position = 0;
                    return (T) ser.ReadObject(dm);
                }
            }
        }

        public static T DeserializeJsonBinary<T>(byte[] content)
        {
            using (var ms = new MemoryStream(content))
            {
                ms.Position = 0;
                // Builds a new serializer on each call for the requested T.
                var ser = new DataContractJsonSerializer(typeof(T));
                return (T) ser.ReadObject(ms);
            }
        }
    }
}
