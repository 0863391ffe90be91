/*
 * Exposes localised strings as static properties. Most of them look up a resource named after the
 * property itself, while a few read from the Properties.Resources class instead. The resource
 * loader is created on first use and reused after that.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Resources;

namespace WelriVio.UI.Resources
{
    internal class LocalisedStrings
    {
        private static ResourceLoader _loader;

        private static ResourceLoader GetLoader()
        {
            // GetForCurrentView ties the loader to the view that is current at the first call; the
            // map name is the assembly name followed by "/Resources", so an assembly named Foo
            // reads Foo/Resources.
            return _loader ?? (_loader = ResourceLoader.GetForCurrentView(typeof(LocalisedStrings).GetTypeInfo().Assembly.GetName().Name+ "/Resources"));
        }

        /// <summary>
        /// Each property's name is the resource key: GetString receives it through
        /// CallerMemberName, so renaming a property changes the key it looks up.
        /// </summary>
        public static string Label => GetString();
        public static string LabelWrapper => GetString();
        public static string Remove => GetString();

        public static string MakeEditable => GetString();

        public static string MakeReadOnly => GetString();

        public static string MakeRequired => GetString();

        public static string MakeOptional => GetString();

        public static string Other => GetString();
        public static string Design => GetString();

        public static string HeaderName => GetString();
        public static string Hour => GetString();
        public static string Min => GetString();
        public static string Ok => WelriVio.UI.Properties.Resources.Ok;
        public static string Cancel => WelriVio.UI.Properties.Resources.Cancel;
        public static string Clear => GetString();

        public static string Close => GetString();

        public static string Camera => GetString();

        public static string Duration => GetString();

        public static string RecordingStopped => GetString();
        public static string File => GetString();

        public static string Mic => GetString();

        public static string Hrs => GetString();

        public static string Minu => GetString();

        public static string Sec => GetString();

        public static string Year => GetString();
        public static string Month => GetString();

        public static string Date => GetString();

        public static string Examples => WelriVio.UI.Properties.Resources.Examples;
        public static string Layout => WelriVio.UI.Properties.Resources.Layout;
        public static string LayoutItems => WelriVio.UI.Properties.Resources.LayoutItems;

        public static string SummaryDesigner => WelriVio.UI.Properties.Resources.SummaryDesigner;

        private static string GetString([CallerMemberName] string name = null)
        {
            return GetLoader().GetString(name);
        }
        /// <summary>
        /// Takes the key explicitly, for names known only at run time.
        /// </summary>
        public static string GetResourceString(string name)
        {
            return GetLoader().GetString(name);
        }
    }
}
