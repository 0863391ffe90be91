// Stand-in for mustache-sharp's Context (not served): one enclosing tag of a placeholder; nothing here reads it.
namespace Mustache
{
    public sealed class Context
    {
    }
}
