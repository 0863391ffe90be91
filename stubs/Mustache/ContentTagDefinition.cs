// Stand-in for mustache-sharp's ContentTagDefinition (not served): a section tag whose body is rendered into the writers its child contexts name.
using System.Collections.Generic;
using System.IO;

namespace Mustache
{
    public abstract class ContentTagDefinition
    {
        protected ContentTagDefinition(string tagName)
        {
            Name = tagName;
        }

        public string Name { get; }

        public abstract string ConsolidateWriter(TextWriter writer, Dictionary<string, object> arguments);

        public abstract IEnumerable<TagParameter> GetChildContextParameters();

        public abstract IEnumerable<NestedContext> GetChildContext(TextWriter writer, Scope keyScope, Dictionary<string, object> arguments, Scope contextScope);

        internal object Render(object view, string body, System.Func<string, string> render)
        {
            var keyScope = new Scope(view);
            // Tag arguments are never parsed from the template in this stub, so this dictionary
            // stays empty, while mustache-sharp fills it from the tag's parameters.
            var arguments = new Dictionary<string, object>();
            var output = new StringWriter();
            foreach (var context in GetChildContext(output, keyScope, arguments, new Scope(arguments)))
            {
                var writer = context.Writer ?? output;
                writer.Write(context.KeyScope == null || context.KeyScope == keyScope ? render(body) : Generator.Renderer.Render(body, context.KeyScope.Source));
                if (context.WriterNeedsConsidated)
                {
                    output.Write(ConsolidateWriter(writer, arguments));
                }
            }

            return output.ToString();
        }
    }
}
