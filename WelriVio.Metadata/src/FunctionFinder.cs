/*
 * Lists the distinct names of the functions a command reaches, by walking it with the metadata
 * visitor; a null command gives an empty list.
 */
using WelriVio.Metadata.Cpi;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Metadata
{
    public sealed class FunctionFinder : MetadataVisitor
    {
        private readonly ICollection<string> _into;

        private FunctionFinder(IMetadata metadata, ICollection<string> into) : base(metadata)
        {
            _into = into;
        }

        public static string[] FindInCommand(IMetadata metadata, string projectionName, CpiCommand command)
        {
            if (command == null)
                return new string[0];

            var into = new HashSet<string>();
            var finder = new FunctionFinder(metadata, into);
            finder.VisitCommand(projectionName, command);

            return into.ToArray();
        }

        /// <summary>
        /// Records the name and does not call the base method.
        /// </summary>
        protected override void VisitFunction(string projectionName, CpiFunction function, string name)
        {
            _into.Add(name);
        }
    }
}
