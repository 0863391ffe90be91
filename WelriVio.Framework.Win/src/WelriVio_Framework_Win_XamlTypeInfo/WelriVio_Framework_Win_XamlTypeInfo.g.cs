#pragma warning disable 1591

namespace WelriVio.Framework.WelriVio_Framework_Win_XamlTypeInfo
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::Windows.UI.Xaml;
    using global::Windows.UI.Xaml.Automation.Peers;
    using global::Windows.UI.Xaml.Controls;
    using global::Windows.UI.Xaml.Controls.Primitives;
    using global::Windows.UI.Xaml.Data;
    using global::Windows.UI.Xaml.Input;
    using global::Windows.UI.Xaml.Markup;
    using global::Windows.UI.Xaml.Media;
    using global::Windows.UI.Xaml.Media.Animation;
    using global::Windows.UI.Xaml.Navigation;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal delegate object Activator();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal delegate void AddToCollection(object instance, object item);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal delegate void AddToDictionary(object instance, object key, object item);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal delegate object Getter(object instance);

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal delegate void Setter(object instance, object value);
}
#pragma warning restore 1591
