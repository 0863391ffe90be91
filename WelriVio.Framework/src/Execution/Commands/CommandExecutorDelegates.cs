/*
 * Two async delegate signatures that take view data, a command and its options, and return an
 * execute result.
 */
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.Framework.Data;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Execution.Commands
{
    public delegate Task<ExecuteResult> BeforeCommandDelegate(ViewData data, CpiCommand command, CommandOptions options);
    /// <summary>
    /// Unlike the first, also takes an existing execute result.
    /// </summary>
    public delegate Task<ExecuteResult> AfterCommandDelegate(ViewData data, CpiCommand command, CommandOptions options, ExecuteResult result);
}
