// Stand-in for mustache-sharp's Generator (not served): renders a compiled template through Stubble.Core, the registered content tags as section lambdas.
using System;
using System.Collections.Generic;
using Stubble.Core;
using Stubble.Core.Builders;

namespace Mustache
{
    public sealed class Generator
    {
        private const string SourceKey = "__source";

        internal static readonly StubbleVisitorRenderer Renderer = new StubbleBuilder().Build();

        private readonly string _format;
        private readonly ContentTagDefinition[] _tags;

        internal Generator(string format, ContentTagDefinition[] tags)
        {
            _format = format;
            _tags = tags;
        }

        public string Render(object source)
        {
            // The source is the one item of an outer section, so its members are looked up first and the tags after them.
            var view = new Dictionary<string, object> { [SourceKey] = new[] { source } };
            foreach (var tag in _tags)
            {
                view[tag.Name] = new Func<object, string, Func<string, string>, object>(tag.Render);
            }

            return Renderer.Render("{{#" + SourceKey + "}}" + _format + "{{/" + SourceKey + "}}", view);
        }
    }
}
