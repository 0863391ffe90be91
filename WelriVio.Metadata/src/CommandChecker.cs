/*
 * Decides whether a CPI command could change data by walking it with the metadata visitor and
 * flagging execute steps whose call is not a pure UI or flow call. Check runs one visit on a fresh
 * checker and returns it, so CouldChangeData reflects only that command.
 */
using System.Collections.Generic;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    public sealed class CommandChecker : MetadataVisitor
    {
        /// <summary>
        /// Calls in this set never raise the flag; every other call method does, except Set, which
        /// is handled below.
        /// </summary>
        private static readonly HashSet<CpiExecuteCallMethod> NonDataChangingCalls
            = new HashSet<CpiExecuteCallMethod>
            {
                CpiExecuteCallMethod.Navigate,
                CpiExecuteCallMethod.If,
                CpiExecuteCallMethod.Toast,
                CpiExecuteCallMethod.Inquire,
                CpiExecuteCallMethod.Alert,
                CpiExecuteCallMethod.Confirm
            };

        public bool CouldChangeData { get; private set; }

        private CommandChecker(IMetadata metadata) : base(metadata)
        {
        }

        public static bool CouldCommandChangeData(IMetadata metadata, string projectionName, CpiCommand command)
        {
            var checker = Check(metadata, projectionName, command);
            return checker.CouldChangeData;
        }

        public static CommandChecker Check(IMetadata metadata, string projectionName, CpiCommand command)
        {
            if (command == null)
                throw new System.ArgumentNullException(nameof(command));

            var checker = new CommandChecker(metadata);
            checker.VisitCommand(projectionName, command);
            return checker;
        }

        /// <summary>
        /// The base visit runs first, and a step with no call never sets the flag. A Set call
        /// counts only when its assign target is not one of the command's own vars, so assigning a
        /// local var is not treated as a data change.
        /// </summary>
        protected override void VisitCommandExecute(string projectionName, CpiCommand command, CpiExecute execute)
        {
            base.VisitCommandExecute(projectionName, command, execute);

            if (execute.Call != null && !NonDataChangingCalls.Contains(execute.Call.Method))
            {
                if (execute.Call.Method == CpiExecuteCallMethod.Set)
                {
                    if (!IsVariableAssign(projectionName, command, execute.Assign))
                    {
                        CouldChangeData = true;
                    }
                }
                else
                {
                    CouldChangeData = true;
                }
            }
        }

        /// <summary>
        /// False when there is no assign target or the command declares no vars.
        /// </summary>
        private bool IsVariableAssign(string projectionName, CpiCommand command, string assign)
        {
            return assign != null
                && command.Vars != null
                && command.Vars.ContainsKey(assign);
        }
    }
}
