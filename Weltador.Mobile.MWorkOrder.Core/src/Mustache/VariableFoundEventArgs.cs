/*
 * Name, Alignment and Formatting have public setters, while Context is fixed at construction,
 * which only code in this assembly can call.
 */
namespace Mustache
{
    public class VariableFoundEventArgs : System.EventArgs
    {

        internal VariableFoundEventArgs(string name, string alignment, string formatting, Context[] context)
        {
            Name = name;
            Alignment = alignment;
            Formatting = formatting;
            Context = context;
        }

        public string Name { get; set; }
        public string Alignment { get; set; }
        public string Formatting { get; set; }
        public Context[] Context { get; private set; }
    }
}
