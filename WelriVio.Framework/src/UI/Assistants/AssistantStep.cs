/*
 * Wraps a metadata step with the step's elements and commands, and decides whether the step is
 * enabled and valid by running the step's expressions against view data through the expression
 * runner it is given.
 */
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Commands;
using WelriVio.Framework.UI.Elements;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Assistants
{
    /// <summary>
    /// One step of an assistant: its elements and commands, and whether it is enabled and valid
    /// for the assistant's record.
    /// </summary>
    public sealed class AssistantStep
    {
        private readonly AppData.Expressions.IExpressionRunner _expressionRunner;

        public CpiAssistantStep CpiStep { get; }
        public string Name => CpiStep.Name;
        public string Label => CpiStep.Label;
        public string Description => CpiStep.Description;
        public ElementList Elements { get; }
        public CommandBlock Commands { get; }

        public AssistantStep(CpiAssistantStep cpiStep, ElementList elements, CommandBlock commands, AppData.Expressions.IExpressionRunner expressionRunner)
        {
            CpiStep = cpiStep;
            Elements = elements;
            Commands = commands;
            _expressionRunner = expressionRunner;
        }

        /// <summary>
        /// The offline expression takes precedence; the plain Enabled expression is used only when
        /// OfflineEnabled is null.
        /// </summary>
        public bool IsEnabled(ViewData viewData) => Check(CpiStep.OfflineEnabled ?? CpiStep.Enabled, viewData);

        /// <summary>
        /// Same precedence as IsEnabled: OfflineValid first, Valid only when it is null.
        /// </summary>
        public bool IsValid(ViewData viewData) => Check(CpiStep.OfflineValid ?? CpiStep.Valid, viewData);

        private bool Check(CpiExpression expression, ViewData viewData)
        {
            // A step with no expression counts as passing, so a null expression yields true
            // without calling the runner.
            return expression == null || _expressionRunner.RunCheck(expression, viewData, true);
        }
    }
}
