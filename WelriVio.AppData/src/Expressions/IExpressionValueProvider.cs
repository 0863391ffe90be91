namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Supplies variable values and method calls to a running expression.
    /// </summary>
    public interface IExpressionValueProvider
    {
        bool TryGetValue(string propertyName, out object value);

        bool TryCallMethod(string methodName, object[] args, out object result);

        bool Assign(string name, object value);
    }
}
