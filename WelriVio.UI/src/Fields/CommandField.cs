/*
 * Holds an ICommand together with a CanExecute flag kept in step with it, plus a symbol and icon
 * for display. Assigning Command moves the CanExecuteChanged subscription from the old command to
 * the new one and reads the new command's state at once. SetCommandAction wraps an action either
 * unconditionally or in ValueCheckCommand, which is enabled only while the field HasValue.
 * OnValueChanged raises that command's change event, so CanExecute is re-read after each value
 * change.
 */
using System;
using System.Windows.Input;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Fields
{
   public class CommandField : Field
   {
      private ICommand _command;
      private bool _canExecute;
      private UmaImage _icon;
      private CommandSymbol _symbol;

      public ICommand Command
      {
         get
         {
            return _command;
         }
         set
         {
            if (!ReferenceEquals(_command, value))
            {
               // Unsubscribing stops a replaced command from still updating this field's
               // CanExecute.
               if (_command != null)
               {
                  _command.CanExecuteChanged -= Command_CanExecuteChanged;
               }
               _command = value;
               if (Command != null)
               {
                  // The flag is refreshed only for a non-null command; setting Command to null
                  // leaves the last CanExecute value in place.
                  CanExecute = Command.CanExecute(null);
                  Command.CanExecuteChanged += Command_CanExecuteChanged;
               }
               OnPropertyChanged(nameof(Command));
            }
         }
      }

      private void Command_CanExecuteChanged(object sender, EventArgs e)
      {
         CanExecute = Command.CanExecute(null);
      }

      public bool CanExecute
      {
         get
         {
            return _canExecute;
         }
         set
         {
            if (_canExecute != value)
            {
               _canExecute = value;
               OnPropertyChanged(nameof(CanExecute));
            }
         }
      }

      public CommandSymbol Symbol
      {
         get
         {
            return _symbol;
         }
         set
         {
            if (_symbol != value)
            {
               _symbol = value;
               OnPropertyChanged(nameof(Symbol));
            }
         }
      }

      public UmaImage Icon
      {
         get
         {
            return _icon;
         }
         set
         {
            if (!ReferenceEquals(_icon, value))
            {
               _icon = value;
               OnPropertyChanged(nameof(Icon));
            }
         }
      }

      public CommandField()
      {
         FieldType = "CommandField";
      }

      /// <summary>
      /// With allowIfEmptyValue false, the action is enabled only while the field has a value.
      /// </summary>
      public void SetCommandAction(Action action, bool allowIfEmptyValue = false)
      {
         if (allowIfEmptyValue)
         {
            Command = WelriVio.UI.Command.FromMethod(action);
         }
         else
         {
            Command = new ValueCheckCommand(this, action);
         }
      }

      protected override void OnValueChanged(ValueChangedSource source, object oldValue, object newValue)
      {
         base.OnValueChanged(source, oldValue, newValue);
         // Only a ValueCheckCommand is notified here; a command built by Command.FromMethod, or
         // one assigned directly, is not re-queried on value changes.
         if (Command is ValueCheckCommand valueCheckCommand)
         {
            valueCheckCommand.RaiseCanExecuteChanged();
         }
      }

      class ValueCheckCommand : ICommand
      {
         private CommandField _commandField;
         private Action _action;

         public ValueCheckCommand(CommandField commandField, Action action)
         {
            _commandField = commandField;
            _action = action;
         }

         public event EventHandler CanExecuteChanged;

         /// <summary>
         /// The parameter is ignored, and the answer follows the owning field's HasValue.
         /// </summary>
         public bool CanExecute(object parameter)
         {
            return _commandField.HasValue;
         }

         public void Execute(object parameter)
         {
            _action.Invoke();
         }

         internal void RaiseCanExecuteChanged()
         {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
         }
      }
   }
}
