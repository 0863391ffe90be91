// Stand-in for the Prism namespaces the code only imports (Prism.Ioc, Prism.Logging, Prism.Mvvm): no member of them is called, so they hold no public type.
namespace Prism.Ioc
{
    internal static class ImportedNamespace
    {
    }
}

namespace Prism.Logging
{
    internal static class ImportedNamespace
    {
    }
}

namespace Prism.Mvvm
{
    internal static class ImportedNamespace
    {
    }
}
