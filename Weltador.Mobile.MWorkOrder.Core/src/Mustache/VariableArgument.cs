/*
 * Resolves a name by searching only the context scope; the key scope is ignored, and GetKey always
 * returns null.
 */
namespace Mustache
{
    public class VariableArgument : IArgument
    {
        private readonly string _name;

        public VariableArgument(string name)
        {
            _name = name;
        }

        public string GetKey()
        {
            return null;
        }

        public object GetValue(Scope keyScope, Scope contextScope)
        {
            return contextScope.Find(_name);
        }
    }
}
