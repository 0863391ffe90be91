/*
 * Carries navigation requests and their arguments between callers and an INavigator. Typed
 * NavigationParameter objects are serialized to XML strings with DataContractSerializer before
 * they reach the navigator. A target page reads them back through NavigatedToArgs.GetNavParam,
 * which deserializes that string into the expected type. PageAttribute maps page names to types by
 * scanning application assemblies with reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using WelriVio.Utility;

namespace WelriVio.UI.Navigation
{
    public sealed class NavigatedToArgs
    {
        public NavigationMode NavigationMode { get; }
        public string Parameter { get; }

        public NavigatedToArgs(NavigationMode navigationMode, string parameter)
        {
            NavigationMode = navigationMode;
            Parameter = parameter;
        }

        public T GetNavParam<T>()
            where T : NavigationParameter
        {
            // A missing parameter and an unreadable one both come back as null, so callers must
            // check the result.
            return Parameter == null ? null : NavigationParameter.FromNavigationParameter<T>(Parameter);
        }
    }

    public sealed class NavigatingFromArgs
    {
        public NavigationMode NavigationMode { get; }

        public NavigatingFromArgs(NavigationMode navigationMode) { NavigationMode = navigationMode; }
    }

    public abstract class NavigationLocation
    {
        protected NavigationLocation() { }
    }

    public class PageLocation : NavigationLocation
    {
        public string Name { get; }

        public static PageLocation FromName(string name)
        {
            return new PageLocation(name);
        }

        protected PageLocation(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PageAttribute : Attribute
    {
        public string PageName { get; }

        public PageAttribute(string pageName)
        {
            PageName = pageName;
        }

        public static Dictionary<string, Type> FindPageTypes()
        {
            var pageTypes = new Dictionary<string, Type>();
            Assembly[] assemblies = PlatformServices.GetAppAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                string assemblyName = assembly.GetName().Name;
                // Assemblies whose names start with either prefix are not scanned for pages.
                if (assemblyName.StartsWith("WelriVio.", StringComparison.Ordinal) || assemblyName.StartsWith("Weltador.Cloud.", StringComparison.Ordinal)) continue;
                foreach (TypeInfo type in assembly.DefinedTypes)
                {
                    var pageAttribute = type.GetCustomAttribute<PageAttribute>();
                    if (pageAttribute != null)
                    {
                        // If two types declare the same page name, the one scanned later replaces
                        // the earlier entry without error.
                        pageTypes[pageAttribute.PageName] = type.AsType();
                    }
                }
            }

            return pageTypes;
        }
    }

    public static class NavigatorExtensions
    {
        public static System.Threading.Tasks.Task<bool> NavigateToRootAsync(this INavigator navigator, NavigationLocation location, NavigationParameter parameter)
        {
            if (navigator == null) throw new ArgumentNullException(nameof(navigator));
            if (location == null) throw new ArgumentNullException(nameof(location));

            // The root navigation always uses Forward mode; the other two helpers let the caller
            // choose the mode.
            return navigator.NavigateToRootAsync(location, ConvertNavParam(parameter), NavigationMode.Forward);
        }
        public static System.Threading.Tasks.Task<bool> NavigateFromRootAsync(this INavigator navigator, NavigationLocation location, NavigationParameter parameter, NavigationMode navigationMode = NavigationMode.Forward)
        {
            if (navigator == null) throw new ArgumentNullException(nameof(navigator));
            if (location == null) throw new ArgumentNullException(nameof(location));

            return navigator.NavigateFromRootAsync(location, ConvertNavParam(parameter), navigationMode);
        }

        public static System.Threading.Tasks.Task<bool> NavigateToAsync(this INavigator navigator, NavigationLocation location, NavigationParameter parameter, NavigationMode navigationMode = NavigationMode.Forward)
        {
            if (navigator == null) throw new ArgumentNullException(nameof(navigator));
            if (location == null) throw new ArgumentNullException(nameof(location));

            return navigator.NavigateToAsync(location, ConvertNavParam(parameter), navigationMode);
        }

        private static string ConvertNavParam(NavigationParameter parameter)
        {
            if (parameter == null) return null;
            try { return parameter.ToNavigationParameter(); }
            catch (Exception ex)
            {
                // Any serialization failure surfaces to the navigation caller as an
                // ArgumentException, with the original exception kept as the inner exception.
                throw new ArgumentException("NavParam must be convertable to string using ToNavigationParameter", ex);
            }
        }
    }

    [DataContract]
    public abstract class NavigationParameter
    {
        protected NavigationParameter()
        {
        }

        /// <summary>
        /// Serializes the runtime type rather than the declared base, so derived members are
        /// written; FromNavigationParameter must then be called with that same type.
        /// </summary>
        public virtual string ToNavigationParameter()
        {
            MemoryStream stream = null;
            try
            {
                stream = new MemoryStream();
                var serializer = new DataContractSerializer(GetType());
                serializer.WriteObject(stream, this);
                // Rewinds to the start so the reader sees the XML just written.
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    // Disposing the StreamReader at the end of the using block also disposes the
                    // stream, so the finally block skips it. If the StreamReader constructor
                    // throws first, the finally block still disposes the stream.
                    stream = null;
                    return reader.ReadToEnd();
                }
            }
            finally
            {
                stream?.Dispose();
            }
        }

        public static T FromNavigationParameter<T>(object navigationParameter)
            where T : NavigationParameter
        {
            if (navigationParameter == null) return null;
            // A value that is already a T is returned as-is, without a serialization round trip.
            if (navigationParameter is T t) return t;

            try
            {
                TextReader stringReader = null;
                try
                {
                    // An argument that is neither T nor a string throws InvalidCastException here,
                    // which the SerializationException handler below does not catch.
                    stringReader = new StringReader((string)navigationParameter);
                    // CheckCharacters is off so text holding characters that XML forbids can still
                    // be read.
                    using (var reader = XmlReader.Create(stringReader, new XmlReaderSettings { CheckCharacters = false }))
                    {
                        stringReader = null;
                        var serializer = new DataContractSerializer(typeof(T));
                        // With verifyObjectName set, the root element must match T's data contract
                        // name. Otherwise a SerializationException is thrown and the method
                        // returns null.
                        return (T)serializer.ReadObject(reader, verifyObjectName: true);
                    }
                }
                finally
                {
                    stringReader?.Dispose();
                }
            }
            catch (SerializationException)
            {
                return null;
            }
        }
    }
}
