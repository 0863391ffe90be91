using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace WelriVio.UI
{
    /// <summary>
    /// Provides a base class from which navigation parameters are derived. This
    /// exposes methods to serialise and deserialse itself.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DataContract]
    public abstract class NavigationParameter<T> where T : NavigationParameter<T>
    {
        /// <summary>
        /// Serialises the object the XML representation of the object.
        /// </summary>
        /// <returns></returns>
        public virtual object ToNavigationParameter()
        {
            // The stream is tracked here only so that the finally block can dispose it if a step
            // fails before the StreamReader takes it over.
            MemoryStream xmlStream = null;
            try
            {
                xmlStream = new MemoryStream();
                // GetType() serialises the runtime derived type, so its data members are written.
                // FromNavigationParameter reads with typeof(T), and the constraint makes T that
                // same derived class.
                DataContractSerializer dataContractSerializer = new DataContractSerializer(this.GetType());
                dataContractSerializer.WriteObject(xmlStream, this);
                // Rewinds after writing; without this ReadToEnd starts at the end and returns an
                // empty string.
                xmlStream.Position = 0;
                using (StreamReader sr = new StreamReader(xmlStream))
                {
                    // The StreamReader now owns and disposes the stream, so clearing the variable
                    // stops the finally block disposing it a second time.
                    xmlStream = null;
                    return sr.ReadToEnd();
                }
            }
            finally
            {
                if (xmlStream != null) xmlStream.Dispose();
            }
        }

        /// <summary>
        /// Deserialises the object from the XML representation in the 
        /// navigation parameter
        /// </summary>
        /// <param name="navigationParameter"></param>
        /// <returns></returns>
        public static T FromNavigationParameter(object navigationParameter)
        {
            if (navigationParameter == null)
            {
                return null;
            }

            // A value that is already a T is returned as the same instance.
            if (navigationParameter is T)
            {
                return (T)navigationParameter;
            }
            try
            {
                StringReader reader = null;
                try
                {
                    // A value that is neither a T nor a string fails this cast with
                    // InvalidCastException, which is not caught below.
                    reader = new StringReader((string)navigationParameter);
                    using (var xreader = XmlReader.Create(reader))
                    {
                        reader = null;
                        // With verifyObjectName set, the root element must match T's data contract
                        // name and namespace, or ReadObject throws.
                        return (T)(new DataContractSerializer(typeof(T)).ReadObject(xreader, true));
                    }
                }
                finally
                {
                    if (reader != null) reader.Dispose();
                }

            }
            catch (SerializationException)
            {
                // Content the serialiser rejects gives null, the same result as a null parameter.
                return null;
            }
            
        }
    }
}
