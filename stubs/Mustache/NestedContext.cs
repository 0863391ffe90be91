// Stand-in for mustache-sharp's NestedContext (not served): where one pass over a content tag's body is rendered.
using System.IO;

namespace Mustache
{
    public sealed class NestedContext
    {
        public Scope KeyScope { get; set; }

        public TextWriter Writer { get; set; }

        public bool WriterNeedsConsidated { get; set; }
    }
}
