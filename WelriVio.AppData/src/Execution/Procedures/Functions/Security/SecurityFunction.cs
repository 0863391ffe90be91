/*
 * Base for functions registered under the "Security" namespace; subclasses supply only a name and
 * an argument count.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.Security
{
	internal abstract class SecurityFunction : FwFunction
	{
		public const string FunctionNamespace = "Security";

		public SecurityFunction(string name, int argCount) : base(FunctionNamespace, name, argCount) { }
	}
}
