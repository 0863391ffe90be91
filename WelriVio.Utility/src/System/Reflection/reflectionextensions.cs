#region Using directives

using System.IO;
using System.Reflection;

#endregion

namespace System.Reflection
{
    /// <summary>
    /// Extension methods for <see cref="System.Reflection" /> classes.
    /// </summary>
    public static class ReflectionExtensions
    {
        #region Methods

        /// <summary>
        /// Loads the assembly resource as string. The assembly for the type is identifed
        /// and the resource name appended to form a full path.
        /// </summary>
        /// <param name="type">The type that identifies the assembly</param>
        /// <param name="resourceName">The resource name appended to the assembly name</param>
        public static string LoadAssemblyResourceAsString(this Type type, string resourceName)
        {
            return LoadResourceAsString(type.GetTypeInfo().Assembly, resourceName);
        }

        /// <summary>
        /// Loads the assembly resource as string. The assembly is processed by removing
        /// the suffixes .Win, .iOS, .Android, .Tests and finally reading the resource.
        /// The assembly name is case-sensitive. The resource name should a full path of the resource
        /// including resources's path.
        /// </summary>
        /// <param name="assembly">The assembly that holds the resource.</param>
        /// <param name="resourceName">Name of the resource.</param>
        public static string LoadResourceAsString(this Assembly assembly, string resourceName)
        {
            // The plain assembly name is tried first, so a resource embedded under a
            // platform-specific name wins over the shared one.
            string baseAssembly = assembly.GetName().Name;
            string resourceContent = LoadResourceAsString(assembly, baseAssembly, resourceName);
            if (resourceContent != null)
                return resourceContent;

            // Only one trailing suffix is stripped per call, in this order; "Lib.Android.Tests"
            // loses ".Tests" but keeps ".Android".
            baseAssembly = TrimEnd(baseAssembly, ".Win");
            baseAssembly = TrimEnd(baseAssembly, ".iOS");
            baseAssembly = TrimEnd(baseAssembly, ".Android");
            baseAssembly = TrimEnd(baseAssembly, ".Tests");

            // Returns null when neither name finds the resource.
            return LoadResourceAsString(assembly, baseAssembly, resourceName);
        }

        /// <summary>
        /// Loads the assembly resource as string. The resource is searched
        /// by concatenating root namespace, a dot, and resource name.
        /// The root namespace and the resource name are case-sensitive.
        /// </summary>
        /// <param name="assembly">The assembly that holds the resource.</param>
        /// <param name="rootNamespace">The root namespace.</param>
        /// <param name="resourceName">Name of the resource.</param>
        public static string LoadResourceAsString(this Assembly assembly, string rootNamespace, string resourceName)
        {
            string content;
            // The manifest name is root namespace, a dot and the resource name, e.g. "App" and
            // "Data.json" give "App.Data.json"; the lookup is case-sensitive.
            using (Stream stream = assembly.GetManifestResourceStream(rootNamespace + "." + resourceName))
            {
                // A missing resource gives a null stream, which is reported as null content rather
                // than thrown.
                if (stream == null)
                    return null;

                // StreamReader detects a byte order mark and otherwise reads UTF-8.
                using (StreamReader reader = new StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }
            }
            return content;
        }

        private static string TrimEnd(string str, string end)
        {
            // EndsWith here uses the current culture's comparison, not an ordinal one.
            if (!str.EndsWith(end))
                return str;

            return str.Substring(0, str.Length - end.Length);
        }
        #endregion
    }

}
