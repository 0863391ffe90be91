// Stand-in for mustache-sharp's Scope (not served): the object a template's keys are looked up in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mustache
{
    public sealed class Scope
    {
        public Scope(object source)
        {
            Source = source;
        }

        public object Source { get; }

        /// <summary>
        /// Finds a dotted name ("Customer.Name"); null when a part is missing.
        /// </summary>
        public object Find(string name)
        {
            // A missing part gives null and no parent scope is searched in this stub, unlike
            // mustache-sharp, which looks in enclosing scopes and otherwise throws
            // KeyNotFoundException.
            return name.Split('.').Aggregate(Source, Get);
        }

        private static object Get(object source, string member)
        {
            if (source == null || member == "this")
            {
                return source;
            }

            var dictionaryType = source.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>) && i.GetGenericArguments()[0] == typeof(string));
            if (dictionaryType != null)
            {
                var upcast = (IDictionary<string, object>)Activator.CreateInstance(typeof(UpcastDictionary<>).MakeGenericType(dictionaryType.GetGenericArguments()[1]), source);
                return upcast.TryGetValue(member, out var value) ? value : null;
            }

            if (source is IDictionary dictionary)
            {
                return dictionary[member];
            }

            var type = source.GetType();
            return type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance)?.GetValue(source)
                ?? type.GetField(member, BindingFlags.Public | BindingFlags.Instance)?.GetValue(source);
        }
    }
}
