using System;
using WelriVio.Utility;

namespace WelriVio.Data
{
    /// <summary>
    /// Used to define a server name for a given value/member of an enum
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ServerValueAttribute : Attribute
    {
        #region Variables

        /// <summary>
        /// The server name
        /// </summary>
        private string m_name;

        #endregion

        /// <summary>
        /// Constructs a new instance of the server attribute
        /// </summary>
        /// <param name="name">
        /// The server-side name of the enum member
        /// </param>
        public ServerValueAttribute(string name)
        {
            // The name is stored as given, and null is accepted.
            m_name = name;
        }

        /// <summary>
        /// The server-side name of the enum member
        /// </summary>
        public string Name
        {
            // Returns the name exactly as given to the constructor.
            get { return m_name; }
        }
    }

    /// <summary>
    /// Used to define a server name for an enum type
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class EnumServerValueAttribute : Attribute
    {
        /// <summary>
        /// Constructs a new empty instance of the server attribute
        /// </summary>
        public EnumServerValueAttribute()
        {
        }

        /// <summary>
        /// A specific enum value to server name
        /// </summary>
        public object EnumValue { get; set; }

        /// <summary>
        /// The server-side name for the enum value.
        /// </summary>
        public string ServerName { get; set; }
    }

    /// <summary>
    /// Converts names to a given naming convention
    /// </summary>
    public static class NamingConventionExtensions
    {
        /// <summary>
        /// Converts from one naming convention to another
        /// </summary>
        /// <param name="convention">
        /// The naming convention to convert the <paramref name="source"/> to.
        /// </param>
        /// <param name="source">
        /// The string for converting
        /// </param>
        /// <returns>
        /// The string converted to the new naming convention.
        /// </returns>
        public static string Convert(this NamingConvention convention, string source)
        {
            // Only UpperCase and LowerCase pass a null source straight through as null.
            switch (convention)
            {
                case NamingConvention.UpperCase:
                    return source?.ToUpperInvariant();
                case NamingConvention.TitleCaseUnderscore:
                    return source.ToTitleCaseUnderscore();
                case NamingConvention.TitleCase:
                    return source.ToTitleCase();
                case NamingConvention.TitleCaseSpace:
                    return source.ToTitleCaseSpace();
                case NamingConvention.LowerCaseUnderscore:
                    return source.ToLowerCaseUnderscore();
                case NamingConvention.LowerCase:
                    return source?.ToLowerInvariant();
                case NamingConvention.CamelCase:
                    return source.ToCamelCase();
                case NamingConvention.PascalCase:
                    return source.ToPascalCase();
                // The default label shares the UpperCaseUnderscore branch. Any value outside the
                // listed members, such as a cast integer, converts as upper case with underscores.
                default:
                case NamingConvention.UpperCaseUnderscore:
                    return source.ToUpperCaseUnderscore();
            }
        }
    }

    /// <summary>
    /// Used to define a server naming convention for an enum
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class ServerNamingAttribute : Attribute
    {
        #region Variables

        /// <summary>
        /// The server naming     
        /// </summary>
        private NamingConvention m_convention;

        #endregion

        /// <summary>
        /// Constructs a new instance of the server naming attribute
        /// </summary>
        /// <param name="convention">
        /// The server-side naming convention
        /// </param>
        public ServerNamingAttribute(NamingConvention convention)
        {
            // Applied to an enum, this sets the convention used for every member of that enum.
            m_convention = convention;
        }

        /// <summary>
        /// The server-side naming convention
        /// </summary>
        public NamingConvention Convention
        {
            get { return m_convention; }
        }
    }

    /// <summary>
    /// Used to define a server naming convention for an enum type
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class EnumServerNamingAttribute : Attribute
    {
        /// <summary>
        /// Constructs a new empty instance of the server attribute
        /// </summary>
        public EnumServerNamingAttribute()
        {
        }

        /// <summary>
        /// A specific enum type to server name
        /// </summary>
        public Type EnumType { get; set; }

        /// <summary>
        /// The server-side naming convention to use for the enum.
        /// </summary>
        public NamingConvention Convention { get; set; }
    }
}
