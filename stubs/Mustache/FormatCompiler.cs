// Stand-in for mustache-sharp's FormatCompiler (not served): collects the content tags a template may use and compiles it.
using System.Collections.Generic;
using System.Linq;

namespace Mustache
{
    public sealed class FormatCompiler
    {
        private readonly Dictionary<string, ContentTagDefinition> _tags = new Dictionary<string, ContentTagDefinition>();

        public void RegisterTag(ContentTagDefinition definition)
        {
            _tags[definition.Name] = definition;
        }

        public Generator Compile(string format)
        {
            return new Generator(format, _tags.Values.ToArray());
        }
    }
}
