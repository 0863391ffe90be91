// Stand-in for mustache-sharp's TagParameter (not served): the name of one argument of a tag.
namespace Mustache
{
    public sealed class TagParameter
    {
        public TagParameter(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
