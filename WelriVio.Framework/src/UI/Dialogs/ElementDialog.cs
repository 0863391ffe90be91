/*
 * Hosts a metadata dialog. The constructor creates page data of its own, an element list and a
 * command bar, and listens to the commands. Load fills the title, an empty record, the elements
 * and the commands from the dialog metadata. A command that succeeds with a value, or any caller
 * of Close, stores the result and raises Closed.
 */
using System;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Commands;
using WelriVio.Framework.UI.Elements;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Dialogs
{
    /// <summary>
    /// A metadata dialog: elements over a record of its own and a command bar. A command that ends
    /// with a result (exit OK, CANCEL ...) closes the dialog with that result.
    /// </summary>
    public class ElementDialog : ObservableBase
    {
        private readonly IMetadata _metadata;
        private string _title;

        public event EventHandler Closed;

        public PageData Data { get; }
        public ElementList Elements { get; }
        public CommandBlock Commands { get; }
        public object Result { get; private set; }

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        public ElementDialog(IMetadata metadata, IDataHandler data, ILogger logger, IElementCreator elementCreator, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner)
        {
            _metadata = metadata;
            // The dialog's record lives in this new PageData, separate from the page that opened
            // it.
            Data = new PageData(logger, metadata, data);
            Elements = new ElementList(elementCreator);
            Commands = new CommandBlock(null, metadata, commandExecutor, expressionRunner);
            // Any executed command is checked, so a command can end the dialog.
            Commands.CommandExecuted += Commands_CommandExecuted;
        }

        public void Load(string projectionName, CpiDialog dialog)
        {
            Title = dialog.Label;
            // The record is an empty one of the dialog's structure, or of its entity when no
            // structure is given.
            Data.DefaultViewData.Record.LoadEmptyRecord(projectionName, dialog.Structure ?? dialog.Entity);
            Elements.Load(projectionName, dialog.Content);
            // Elements and commands are bound to the dialog's page data after their content has
            // been loaded.
            Elements.PageData = Data;
            // The three flags are passed to the command block as they are; their meaning lies in
            // CommandBlock.
            Commands.Load(projectionName, dialog.CommandGroups, false, false, true);
            Commands.PageData = Data;
        }

        public void Close(object result)
        {
            // Result is set before Closed is raised, so handlers can read it.
            Result = result;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        private void Commands_CommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            // Closes only when a command succeeded and returned a value. Failed or valueless
            // results leave the dialog open. The whole ExecuteResult, not only its Value, becomes
            // the dialog's Result.
            if (e.Result != null && !e.Result.Failed && e.Result.Value != null)
            {
                Close(e.Result);
            }
        }
    }
}
