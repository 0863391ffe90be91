/*
 * Supplies the JSON settings and the serializer used for resources. RequestContent writes bodies
 * with Settings, and CloudResourceProxy reads replies with Serializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Weltador.Cloud.Client.Entities;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// Resources travel as their DataMember properties only, also in resource types that lack a
    /// DataContract attribute of their own.
    /// </summary>
    internal sealed class ResourceContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// DateParseHandling.None keeps date-like strings as strings when this serializer reads raw
        /// JSON.
        /// </summary>
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new ResourceContractResolver(),
            DateParseHandling = DateParseHandling.None,
        };

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);
            // Only types deriving from BaseResource are filtered. Other types, such as nested
            // values, keep Json.NET's default choice of properties.
            if (typeof(BaseResource).GetTypeInfo().IsAssignableFrom(type.GetTypeInfo()))
            {
                // DataMember attributes declared on base members count too, because the lookup
                // passes true for inherited attributes.
                properties = properties.Where(p => p.AttributeProvider.GetAttributes(typeof(DataMemberAttribute), true).Count > 0).ToList();
            }
            return properties;
        }
    }
}
