using System;

namespace WelriVio.Framework.Metadata.Attributes
{
    /// <summary>
    /// Marks form data classes that are built on the client only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ClientAttribute : Attribute
    {
    }
}
