/*
 * Field with no added behaviour beyond FieldType "HtmlField".
 */
using WelriVio.UI.Controls;

namespace WelriVio.UI.Fields
{
    public class HtmlField : Field
    {
        public HtmlField() : base()
        {
            FieldType = "HtmlField";
        }
    }
}
