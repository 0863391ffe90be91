/*
 * Requests the branding property list for one context and maps each returned property's code,
 * theme, value, type and CSS fields.
 */
using System;
using System.Runtime.Serialization;

namespace WelriVio.Services.Comm.TouchApps
{
    [DataContract]
    public class ThemeData : Weltador.Cloud.Client.Entities.AppResource
    {
        string _context;
        /// <summary>
        /// The context is held for ResourceName and is not a DataMember, so it is not serialized.
        /// </summary>
        public ThemeData(string context)
        {
            _context = context;
        }

        /// <summary>
        /// The context is placed inside single quotes unchanged, e.g. "Main" gives
        /// GetBrandingPropertyList(Context='Main').
        /// </summary>
        public override string ResourceName => $"MobileClientRuntime.svc/GetBrandingPropertyList(Context='{_context}')";

        [DataMember(Name = "Code")]
        public string Code { get; set; }

        [DataMember(Name = "Property")]
        public string Property { get; set; }

        [DataMember(Name = "Theme")]
        public string ThemeName { get; set; }

        [DataMember(Name = "Value")]
        public string Value { get; set; }

        /// <summary>
        /// The JSON field "Type" maps to ValueType.
        /// </summary>
        [DataMember(Name = "Type")]
        public string ValueType { get; set; }

        [DataMember(Name = "CssProperty")]
        public string CssProperty { get; set; }

        [DataMember(Name = "CssOverride")]
        public string CssOverride { get; set; }
    }
}
