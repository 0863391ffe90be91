namespace Weltador.Cloud.Client.Interfaces
{
    /// <summary>
    /// A resource that writes its own request body and reads its own reply.
    /// </summary>
    public interface ICustomResourceSerializer
    {
        string SerializeToJsonString();

        object DeserializeJsonString(string jsonString);

        /// <summary>
        /// The result to give when the reply has no body.
        /// </summary>
        object EmptyResponseHandling(bool isSuccess);
    }
}
