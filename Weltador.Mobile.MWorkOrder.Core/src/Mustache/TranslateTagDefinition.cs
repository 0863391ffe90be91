/*
 * A Mustache content tag whose body is rendered into its own string writer and then replaced by
 * the localised resource string named by that rendered text. The tag takes no parameters.
 */
using System.Collections.Generic;
using System.IO;
using Mustache;

namespace Weltador.Mobile.MWorkOrder.Core.Mustache
{
    public class TranslateTagDefinition : ContentTagDefinition
    {
        public TranslateTagDefinition(string tagName) : base(tagName)
        {
        }

        public override string ConsolidateWriter(TextWriter writer, Dictionary<string, object> arguments)
        {
            // The rendered body text is the resource key; a key with no resource gives null from
            // ResourceManager.GetString.
            return Localisation.Properties.Resources.ResourceManager.GetString(writer.ToString());
        }

        public override IEnumerable<TagParameter> GetChildContextParameters()
        {
            return new List<TagParameter>();
        }

        public override IEnumerable<NestedContext> GetChildContext(TextWriter writer, Scope keyScope, Dictionary<string, object> arguments, Scope contextScope)
        {
            // WriterNeedsConsidated marks this fresh writer for consolidation, so its rendered
            // text is handed to ConsolidateWriter.
            yield return new NestedContext
            {
                KeyScope = keyScope, Writer = new StringWriter(), WriterNeedsConsidated = true
            };
        }
    }
}
