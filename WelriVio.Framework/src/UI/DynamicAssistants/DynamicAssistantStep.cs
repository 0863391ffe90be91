using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using WelriVio.Data;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.DynamicAssistants
{
    /// <summary>
    /// One step of a dynamic assistant, as the assistant's setup function describes it: the value
    /// it asks for (into the record attribute of its name), its label, description and type.
    /// </summary>
    public sealed class DynamicAssistantStep : ObservableBase
    {
        private object _value;

        public string Name { get; }
        public string Label { get; }
        public string Description { get; }
        public string Datatype { get; }
        public bool Required { get; }

        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public bool IsValid => !Required || (Value != null && !(Value is string text && text.Length == 0));

        public DynamicAssistantStep(string name, string label, string description, string datatype, bool required, object value)
        {
            Name = name;
            Label = label ?? name;
            Description = description;
            Datatype = datatype;
            Required = required;
            _value = value;
        }

        /// <summary>
        /// Reads a step from one item of the setup function's result: a row, a dictionary or an object.
        /// </summary>
        public static DynamicAssistantStep FromItem(object item)
        {
            return new DynamicAssistantStep(
                Read(item, "Name")?.ToString(),
                Read(item, "Label")?.ToString(),
                Read(item, "Description")?.ToString(),
                Read(item, "Datatype")?.ToString(),
                IsTrue(Read(item, "Required")),
                Read(item, "Value"));
        }

        private static bool IsTrue(object value)
        {
            return value is bool flag ? flag : value != null && (value.ToString() == "TRUE" || value.ToString() == "true" || value.ToString() == "1");
        }

        private static object Read(object item, string name)
        {
            switch (item)
            {
                case null:
                    return null;
                case RowBase row:
                    return row[name];
                case IDictionary<string, object> values:
                    return values.TryGetValue(name, out var value) ? value : null;
                case IDictionary dictionary:
                    return dictionary.Contains(name) ? dictionary[name] : null;
                default:
                    return item.GetType().GetRuntimeProperty(name)?.GetValue(item);
            }
        }
    }
}
