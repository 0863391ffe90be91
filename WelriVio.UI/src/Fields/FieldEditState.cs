/*
 * Field edit states: ReadOnly (the zero default), Insert or Update.
 */
namespace WelriVio.UI.Fields
{
    public enum FieldEditState
    {
        ReadOnly = 0,
        Insert,
        Update,
    }
}
