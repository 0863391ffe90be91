using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.AppData.Execution.Procedures;

/// <summary>
/// Runs the procedures of the metadata.
/// </summary>
public interface IProcedureExecutor
{
    Task<ExecuteResult> CallEventAsync(string projectionName, string eventName, IReadOnlyDictionary<string, object> parameters);
}
