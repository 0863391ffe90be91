using System.IO;

namespace Mustache
{
    /// <summary>
    /// Writes the text for one template scope into a TextWriter.
    /// </summary>
    internal interface IGenerator
    {
        /// <summary>
        ///     Produces the text for this scope
        ///     Position of the key/context scope has already been advanced to the scope
        ///     in which this section or inverse is rooted.
        /// </summary>
        void GetText(Scope keyScope, TextWriter writer, Scope contextScope);

    }

    /// <summary>
    /// A named template argument whose value is looked up from the key and context scopes.
    /// </summary>
    public interface IArgument
    {
        string GetKey();

        object GetValue(Scope keyScope, Scope contextScope);
    }
}
