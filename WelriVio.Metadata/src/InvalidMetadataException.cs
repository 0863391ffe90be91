using System;

namespace WelriVio.Metadata
{
    /// <summary>
    /// Raised when the metadata describes something that cannot be used, such as a query with a
    /// bad alias or an attribute that does not resolve.
    /// </summary>
    public class InvalidMetadataException : Exception
    {
        public InvalidMetadataException(string message) : base(message)
        {
        }
    }
}
