using System.Xml;

namespace WelriVio.Utility
{
        /// <summary>
    /// Enables an object to write its attribute and subelement values
    /// </summary>
    public interface IWriteAttributes
    {
        /// <summary>
        /// Writes the attribute and subelement values of this object to the XML writer.
        /// </summary>
        /// <param name="writer">Writer to write the attribute and subelement values to</param>
        void WriteAttributes(XmlWriter writer);
    }
}
