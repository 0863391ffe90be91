/*
 * Base exception for procedure execution errors, derived from ExecutionException with the three
 * usual constructors.
 */
using System;

namespace WelriVio.AppData.Execution.Procedures;

public class ProcedureException : ExecutionException
{
    public ProcedureException()
    {
    }

    public ProcedureException(string message) : base(message)
    {
    }

    public ProcedureException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
