namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Supplies the values, raw or formatted for display, that an interpolated string reads.
    /// </summary>
    public interface IStringExpressionValueProvider
    {
        bool TryGetFormattedValue(string propertyName, out string value);

        bool TryGetValue(string propertyName, out object value);
    }
}
