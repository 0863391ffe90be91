/*
 * Turns a metadata command into a sequence of awaited calls against a CommandContext built from
 * the view, the command and its options. ExecuteAsync creates the context and passes the command's
 * execute list to RunAsync, which runs the calls in order, stores their values and follows result
 * branches recursively. ExecuteCallAsync maps each call method to the base's common handling, the
 * data handler, an assistant, the navigator, a dialog or toast, or the record. Exceptions raised
 * inside, including those built by Fail, are logged and returned as a result instead of
 * propagating. GetStates is separate: it judges visibility and enablement from the command's
 * expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Framework.UI.Navigation;
using WelriVio.Framework.UI.Pages;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.Execution.Commands
{
    /// <summary>
    /// Runs the execute calls of a metadata command against a view's record: the common calls
    /// (if, set, return, exit), actions and functions through the data handler, assistants,
    /// navigation, dialogs and toasts, and saving or deleting the record.
    /// </summary>
    public class CommandExecutor : Executor<CommandContext>, ICommandExecutor
    {
        private const string CreateCommandSuffix = "_Create";

        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly INavigator _navigator;
        private readonly IDialogService _dialogService;
        private readonly IToastService _toastService;
        private readonly IResolver _resolver;
        /// <summary>
        /// Built once here and shared by every assistant call this executor runs.
        /// </summary>
        private readonly ExecuteAssistant _executeAssistant;

        /// <summary>
        /// Assigned by the caller. Refresh calls act on it only when it is an ElementPage and do
        /// nothing otherwise.
        /// </summary>
        public PageBase Page { get; set; }

        public CommandExecutor(ILogger logger, IExpressionRunner expressionRunner, IMetadata metadata, IDataHandler data, IResolver resolver,
            INavigator navigator, IDialogService dialogService, IToastService toastService, IAssistantDialogService assistantDialogService)
            : base(logger, expressionRunner)
        {
            _metadata = metadata;
            _data = data;
            _navigator = navigator;
            _dialogService = dialogService;
            _toastService = toastService;
            _resolver = resolver;
            _executeAssistant = new ExecuteAssistant(resolver, navigator, assistantDialogService);
        }

        /// <summary>
        /// The name of the command that creates a record of the given page.
        /// </summary>
        public static string GetPageCreateCommandName(string pageName) => pageName + CreateCommandSuffix;

        /// <summary>
        /// A command whose only call navigates to another page: it is listed with the related pages.
        /// </summary>
        public static bool IsRelatedPageCommand(CpiCommand command)
        {
            // Requires exactly one execute entry whose call is Navigate; an entry without a call
            // does not count.
            return command?.Execute != null && command.Execute.Length == 1 &&
                   command.Execute[0].Call?.Method == CpiExecuteCallMethod.Navigate;
        }

        public void GetStates(string projectionName, ViewData viewData, CpiCommand command, bool enabledOnEmpty, out bool isVisible, out bool isEnabled)
        {
            // The offline expression replaces the online one when present, and a missing
            // expression counts as true.
            isVisible = RunCheck(command.OfflineVisible ?? command.Visible, viewData, true);
            var hasRecord = viewData?.Record?.GetRemoteRow() != null;
            var needsRecord = command.Selection == CpiCommandSelection.SingleRecord || command.Selection == CpiCommandSelection.SelectedRecords;
            // Enablement needs visibility, then a record if the selection requires one, then the
            // enabled check. A SingleRecord command on a view with no remote row is disabled
            // unless enabledOnEmpty is set, and its Enabled expression is then not even run.
            isEnabled = isVisible && (hasRecord || enabledOnEmpty || !needsRecord) &&
                        RunCheck(command.OfflineEnabled ?? command.Enabled, viewData, true);
        }

        private bool RunCheck(CpiExpression expression, IExpressionValueProvider values, bool nullValue)
        {
            // A null expression skips the runner and returns the given default.
            return expression == null ? nullValue : ExpressionRunner.RunCheck(expression, values, nullValue);
        }

        public async Task<ExecuteResult> ExecuteAsync(string projectionName, ViewData data, CpiCommand command, CommandOptions options = null)
        {
            // A null command throws before the try block, so, unlike other errors, it reaches the
            // caller.
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            try
            {
                // Missing options are replaced with default ones, so later steps read
                // context.Options without a null check.
                var context = new CommandContext(projectionName, _metadata, ExpressionRunner, data, command, options ?? new CommandOptions());
                var result = await RunAsync(context, command.Execute);
                // A result from a Return call is rewrapped from its value alone before it leaves
                // the executor.
                return result.Returning ? new ExecuteResult(result.Value) : result;
            }
            catch (Exception ex)
            {
                // Any exception from the run, including those thrown through Fail, is logged as
                // handled and turned into a result built from the exception.
                Logger.HandleException(ExceptionType.Handled, ex);
                return new ExecuteResult(ex);
            }
        }

        private async Task<ExecuteResult> RunAsync(CommandContext context, CpiExecute[] executes)
        {
            // A null execute list succeeds with Ok, and a call that yields no result below is
            // treated as None.
            var result = ExecuteResult.Ok;
            if (executes == null)
            {
                return result;
            }

            foreach (var execute in executes)
            {
                result = await ExecuteCallAsync(context, execute.Call) ?? ExecuteResult.None;
                // Failure or Return stops the list at once, skipping this entry's assignment and
                // branches.
                if (result.Failed || result.Returning)
                {
                    return result;
                }

                // The call's value is stored under the Assign name through the context's routed
                // Assign, so it may land in a variable or in the view's record.
                if (execute.Assign != null)
                {
                    ((IExpressionValueProvider)context).Assign(execute.Assign, result.Value);
                }

                // Branches are keyed by the value's ToString text. A branch runs in the same
                // context, and unless it fails or returns, the outer list moves on to the next
                // entry while this call's result, not the branch's, stays the running result.
                if (execute.Result != null && result.Value != null &&
                    execute.Result.TryGetValue(result.Value.ToString(), out var branch))
                {
                    var branchResult = await RunAsync(context, branch);
                    if (branchResult.Failed || branchResult.Returning)
                    {
                        return branchResult;
                    }
                }
            }

            return result;
        }

        private async Task<ExecuteResult> ExecuteCallAsync(CommandContext context, CpiExecuteCall call)
        {
            if (call == null)
            {
                return ExecuteResult.None;
            }

            switch (call.Method)
            {
                case CpiExecuteCallMethod.If:
                case CpiExecuteCallMethod.Return:
                case CpiExecuteCallMethod.Exit:
                case CpiExecuteCallMethod.Set:
                case CpiExecuteCallMethod.Break:
                    return ExecuteCommonCall(context, call.Method, call.Args);

                case CpiExecuteCallMethod.Assistant:
                    // Assistants and actions both require the options to allow actions; the
                    // exception from Fail is caught in ExecuteAsync.
                    if (!context.Options.ActionsAllowed)
                    {
                        throw Fail(context, "Assistants are not allowed here");
                    }
                    return await _executeAssistant.ExecuteAsync(context, (CpiAssistantCallArgs)call.Args);

                case CpiExecuteCallMethod.Action:
                    return await PerformActionAsync(context, (CpiActionCallArgs)call.Args);

                case CpiExecuteCallMethod.Function:
                    var function = (CpiFunctionCallArgs)call.Args;
                    // Functions fall back to the command's projection and read their params in
                    // this context. Unlike actions, they are not checked against ActionsAllowed.
                    return await _data.PerformFunctionAsync(function.Projection ?? context.ProjectionName, function.Name, ReadParams(context, function.Params));

                case CpiExecuteCallMethod.Dialog:
                    return await ShowDialogAsync(context, (CpiDialogCallArgs)call.Args);

                case CpiExecuteCallMethod.Navigate:
                    return await NavigateAsync(context, (CpiNavigateCallArgs)call.Args);

                case CpiExecuteCallMethod.Toast:
                    var toast = (CpiToastCallArgs)call.Args;
                    // With no toast service registered the message is dropped, yet the call still
                    // returns Ok.
                    _toastService?.Show(ToToastType(toast.Type), context.InterpolateString(toast.Message, true));
                    return ExecuteResult.Ok;

                case CpiExecuteCallMethod.Alert:
                    await _dialogService.Alert(string.Empty, context.InterpolateString(((CpiAlertCallArgs)call.Args).Message, true));
                    return ExecuteResult.Ok;

                case CpiExecuteCallMethod.Confirm:
                    // Confirm maps the answer to Ok or Cancel, and Inquire below maps it to Yes or
                    // No, so a result branch can tell the two kinds apart.
                    var ok = await _dialogService.Confirm(string.Empty, context.InterpolateString(((CpiConfirmCallArgs)call.Args).Message, true), Strings.Ok, ConfirmationType.OkCancel);
                    return ok ? ExecuteResult.Ok : ExecuteResult.Cancel;

                case CpiExecuteCallMethod.Inquire:
                    var yes = await _dialogService.Confirm(string.Empty, context.InterpolateString(((CpiInquireCallArgs)call.Args).Message, true), Strings.Yes, ConfirmationType.YesNo);
                    return yes ? ExecuteResult.Yes : ExecuteResult.No;

                case CpiExecuteCallMethod.Save:
                    // With no record to act on, Save and Delete return None instead of failing.
                    return context.ViewData?.Record == null ? ExecuteResult.None : await context.ViewData.Record.SaveRecordAsync();

                case CpiExecuteCallMethod.Delete:
                    return context.ViewData?.Record == null ? ExecuteResult.None : await context.ViewData.Record.DeleteRecordAsync();

                case CpiExecuteCallMethod.Refresh:
                    await RefreshPageAsync();
                    return ExecuteResult.Ok;

                default:
                    // Any other method is rejected through Fail, which ExecuteAsync turns into a
                    // result.
                    throw Fail(context, $"Call '{call.Method}' is not supported in commands");
            }
        }

        /// <summary>
        /// Refresh: the registered page loads its record again and its elements reload their data.
        /// </summary>
        private async Task RefreshPageAsync()
        {
            if (Page is ElementPage page)
            {
                // The record reload is awaited before the elements reload their data; ReloadData
                // itself is not awaited.
                if (page.Elements.PrimaryElement is UI.Elements.RecordLoaderElement loader)
                    await loader.ReloadRecordAsync();
                page.Elements.ReloadData();
            }
        }

        private async Task<ExecuteResult> PerformActionAsync(CommandContext context, CpiActionCallArgs action)
        {
            if (!context.Options.ActionsAllowed)
            {
                throw Fail(context, "Actions are not allowed here");
            }

            var name = action.Name;
            // A bound action with an unqualified name gets the entity name in front, so "Approve"
            // on entity Order becomes "Order.Approve". A name that already contains a dot is kept
            // as given.
            if (action.Bound && context.ViewData?.Record?.EntityName != null && name.IndexOf('.') < 0)
            {
                name = context.ViewData.Record.EntityName + "." + name;
            }

            return await _data.PerformActionAsync(action.Projection ?? context.ProjectionName, name, ReadParams(context, action.Params));
        }

        private static IReadOnlyDictionary<string, object> ReadParams(CommandContext context, Dictionary<string, string> parameters)
        {
            // A missing parameter map gives an empty one. Each value goes through ReadParamValue,
            // so a lone "${Name}" keeps its type while mixed text becomes a string.
            return parameters == null
                ? new Dictionary<string, object>()
                : parameters.ToDictionary(x => x.Key, x => context.ReadParamValue(x.Value));
        }

        private async Task<ExecuteResult> NavigateAsync(CommandContext context, CpiNavigateCallArgs args)
        {
            // Client takes precedence over Projection, which takes precedence over the command's
            // own projection.
            var projectionName = args.Client ?? args.Projection ?? context.ProjectionName;
            MetadataPageNavParam navParam;
            if (args.Assistant != null)
            {
                navParam = new MetadataPageNavParam(projectionName, args.Assistant, args.Action, PageValues.FromNavArgs(args.Parameters, context));
            }
            else
            {
                // Column values take precedence over filters when both are given.
                var filter = args.Columns != null ? PageValues.FromColumnValues(args.Columns, context) : PageValues.FromNavArgs(args.Filters, context);
                // The selector opens only when an expression is given and passes its check, with
                // false passed as the default.
                var openSelector = args.OpenSelector != null && RunCheck(args.OpenSelector, context, false);
                navParam = new MetadataPageNavParam(projectionName, args.Page ?? args.Tree ?? args.PageName, openSelector, filter);
            }

            var navigated = await _navigator.NavigateToAsync(FrameworkLocations.MetadataPage, navParam);
            // Navigation that returns false reports Cancel rather than a failure.
            return navigated ? ExecuteResult.Ok : ExecuteResult.Cancel;
        }

        private async Task<ExecuteResult> ShowDialogAsync(CommandContext context, CpiDialogCallArgs args)
        {
            var projectionName = args.Projection ?? context.ProjectionName;
            // An unknown dialog name, or a context without an element dialog service, fails before
            // anything is shown.
            var cpiDialog = _metadata.FindDialog(projectionName, args.Name) ?? throw Fail(context, "Could not open dialog " + args.Name);
            if (!_resolver.TryResolve<IElementDialogService>(out var dialogService))
            {
                throw Fail(context, "Dialogs cannot be shown here");
            }

            var dialog = _resolver.Resolve<ElementDialog>();
            dialog.Load(projectionName, cpiDialog);
            var record = dialog.Data.DefaultViewData.Record;
            if (args.Input != null)
            {
                // Input is copied into the dialog's default record before the dialog is shown,
                // with each value read in this command's context.
                context.ReadParamsInto(args.Input, record);
            }

            // A null dialog result counts as Cancel. Output is copied back from the dialog record
            // only when the dialog neither failed nor was cancelled.
            var result = await dialogService.ShowAsync(dialog) ?? ExecuteResult.Cancel;
            if (!result.Failed && !result.Is(ExecuteResult.Cancel) && args.Output != null)
            {
                context.Assign(args.Output, record);
            }

            return result;
        }

        private static ToastType ToToastType(string type)
        {
            // Matching ignores case, and a null or unknown type falls back to Info.
            return Enum.TryParse(type, true, out ToastType toastType) ? toastType : ToastType.Info;
        }
    }
}
