/*
 * Base for functions in the "System" namespace; each subclass supplies only its name and argument
 * count.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.System
{
    internal abstract class SystemFunction : FwFunction
    {
        public const string FunctionNamespace = "System";

        public SystemFunction(string name, int argCount) : base(FunctionNamespace, name, argCount)
        {

        }
    }
}
