/*
 * Holds per-run command settings: variables, whether actions may run, and a lowercase CRUD
 * operation name that can only be set through SetCrudOperation.
 */
using System;
using System.Collections.Generic;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Execution.Commands
{

    public sealed class CommandOptions
    {
        public IReadOnlyDictionary<string, object> Vars { get; set; }
        public string CrudOperation { get; private set; }
        public bool ActionsAllowed { get; set; } = true;

        /// <summary>
        /// Maps the enum to lowercase text. None clears the value to null, and any value other than
        /// the four listed throws.
        /// </summary>
        public void SetCrudOperation(CpiCrudType operation)
        {
            switch (operation)
            {
                case CpiCrudType.Create: CrudOperation = "create"; break;
                case CpiCrudType.Update: CrudOperation = "update"; break;
                case CpiCrudType.Delete: CrudOperation = "delete"; break;
                case CpiCrudType.None: CrudOperation = null; break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(operation));
            }
        }
    }

}
