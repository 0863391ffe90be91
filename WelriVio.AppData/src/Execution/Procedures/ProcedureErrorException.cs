/*
 * Procedure exception that also records the name of the procedure involved and an optional
 * parameter name.
 */
namespace WelriVio.AppData.Execution.Procedures;

public class ProcedureErrorException : ProcedureException
{
    public string? ProcedureName { get; }
    public string? Parameter { get; }

    public ProcedureErrorException(string? procedureName, string? message, string? parameter) : base(message)
    {
        ProcedureName = procedureName;
        Parameter = parameter;
    }
}
