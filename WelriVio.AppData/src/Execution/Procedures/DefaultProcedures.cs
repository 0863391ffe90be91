/*
 * Builds default procedure definitions for save, delete and perform-action operations, each with
 * one layer that holds one execute step. The save and delete procedures take a single parameter
 * named Record and pass it by that name to the matching call with Send set. The action procedure
 * takes its parameter names from a dictionary and adds no call arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Execution.Procedures;

static class DefaultProcedures
{
    /// <summary>
    /// The insert flag only picks the procedure type, Insert when true and Update when false; the
    /// layer and its Save call are the same for both.
    /// </summary>
    public static CpiProc CreateSaveProc(string name, bool insert) =>
        new()
        {
            Name = name,
            Type = insert ? ProcedureType.Insert : ProcedureType.Update,
            Parameters = new[] { new CpiParam { Name = "Record" } },
            Layers = new[]
            {
                new CpiProcLayer
                {
                    Execute = new[]
                    {
                        new CpiExecute
                        {
                            Call = new CpiExecuteCall
                            {
                                Method = CpiExecuteCallMethod.Save,
                                Args = new CpiSaveCallArgs { Name = "Record", Send = true }
                            }
                        }
                    }
                }
            }
        };

    public static CpiProc CreateDeleteProc(string name) =>
        new()
        {
            Name = name,
            Type = ProcedureType.Delete,
            Parameters = new[] { new CpiParam { Name = "Record" } },
            Layers = new[]
            {
                new CpiProcLayer
                {
                    Execute = new[]
                    {
                        new CpiExecute
                        {
                            // The argument name must match the declared parameter name Record so
                            // the call can find the record among the procedure's variables.
                            Call = new CpiExecuteCall
                            {
                                Method = CpiExecuteCallMethod.Delete,
                                Args = new CpiDeleteCallArgs { Name = "Record", Send = true }
                            }
                        }
                    }
                }
            }
        };

    /// <summary>
    /// Only the dictionary keys are used, each becoming a parameter name; the values are ignored
    /// here, and a null dictionary gives an empty parameter list.
    /// </summary>
    public static CpiProc CreatePerformActionProc(string name, IReadOnlyDictionary<string, object>? parameters) =>
        new()
        {
            Name = name,
            Type = ProcedureType.PerformAction,
            Parameters = (parameters?.Keys.ToArray() ?? Array.Empty<string>()).Select(x => new CpiParam { Name = x }).ToArray(),
            Layers = new[]
            {
                new CpiProcLayer
                {
                    // Unlike the save and delete calls, this PerformAction call is given no Args.
                    Execute = new[]
                    {
                        new CpiExecute { Call = new CpiExecuteCall { Method = CpiExecuteCallMethod.PerformAction } }
                    }
                }
            }
        };
}
