/*
 * Picks a XAML data template for a field by matching its type string against entries filled in
 * from markup. An entry may hold an editable and a read-only template, and the field's
 * ActualIsReadOnly chooses between them.
 */
using WelriVio.UI.Model;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;

namespace WelriVio.UI.Fields
{
    public class FieldTemplate
    {
        public string FieldType { get; set; }
        public DataTemplate DataTemplate { get; set; }
        public DataTemplate ReadOnlyDataTemplate { get; set; }
    }

    [ContentProperty(Name = "Templates")]
    public class FieldTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Filled from XAML as the content property and searched in order.
        /// </summary>
        public ObservableCollection<FieldTemplate> Templates { get; set; }

        public FieldTemplateSelector()
        {
            Templates = new ObservableCollection<FieldTemplate>();
        }

        public FieldTemplate SelectTemplate(string fieldType)
        {
            // The first entry with an equal type string wins; null when none matches.
            return Templates.FirstOrDefault(x => x.FieldType == fieldType);
        }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            Field field = item as Field;
            // Items that aren't a Field leave fieldType null and get no template.
            string fieldType = field?.FieldType;
            if (field is TextField tf)
            {
                // Hack to allow setting field type to "PasswordField" through the template engine
                if (tf.ContentType == ContentType.Password)
                {
                    // Password text fields look up the "PasswordField" entry instead of their own
                    // type.
                    fieldType = "PasswordField";
                }
            }
            var templateInfo = fieldType == null ? null : SelectTemplate(fieldType);
            if (templateInfo != null)
            {
                if (templateInfo.DataTemplate == null)
                {
                    // An entry with no editable template shows its read-only one even for editable
                    // fields.
                    return templateInfo.ReadOnlyDataTemplate;
                }
                else
                {
                    // field is non-null here, because a null field gives a null fieldType and no
                    // entry.
                    if (field.ActualIsReadOnly)
                    {
                        return templateInfo.ReadOnlyDataTemplate;
                    }
                    else
                    {
                        return templateInfo.DataTemplate;
                    }
                }
            }
            else
            {
                return null;
            }
        }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            // The container is ignored; the choice depends only on the item.
            return SelectTemplateCore(item);
        }
    }
}
