namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// The kinds of node that extend the standard expression tree.
    /// </summary>
    public enum WeltadorExpressionType
    {
        VarAccess,
        Column,
        Method,
        In,
        Like,
        Query,
        From,
        Join,
        Sort,
        ResultColumn,
        Exists,
        DbColumnSpec,
        DbSelectSpec
    }
}
