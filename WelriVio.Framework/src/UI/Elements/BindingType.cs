namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// What an element's binding property names: nothing, a record (or a reference of it), or an array of child records.
    /// </summary>
    public enum BindingType
    {
        None,
        Reference,
        Array,
    }
}
