/*
 * Holds the execution state of one procedure layer and links it to the context that created it. A
 * root context is built with a data context provider and has no procedure. Sub-contexts for called
 * procedures and super-contexts for the next lower layer share one SharedData with their parent.
 * That shared object holds the data context, the committed change set, the cancellation token and
 * the transaction nesting counter. While any transaction is open, changes go to a separate change
 * set and post actions are queued. Both are flushed only when the outermost transaction completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData.Execution.Procedures;

public sealed class ProcedureContext : ExecutionContext
{
    private readonly ProcedureContext? _parentContext;
    /// <summary>
    /// Shared by reference across every context descended from the same root, so nested procedures
    /// see one transaction state.
    /// </summary>
    private readonly SharedData _sharedData;

    // metadata
    public CpiProc? Procedure { get; }

    public string? ProcedureName => Procedure?.GetFullName();
    public CpiProcLayer? Layer { get; }
    public int? LayerNo { get; }

    // context
    public string? ActionName { get; private set; }

    public bool BoundAction { get; private set; }

    // other stuff
    public FwDataContext DbDataContext => _sharedData.DbDataContext;

    /// <summary>
    /// Parameters are added first and layer vars second, so a var with the same name as a parameter
    /// replaces its storage.
    /// </summary>
    private static IReadOnlyDictionary<string, VariableStorage> CombineParamsAndVars(IMetadata metadata, CpiProc proc, CpiProcLayer? layer)
    {
        var list = new Dictionary<string, VariableStorage>();
        if (proc.Parameters is not null)
        {
            foreach (var item in proc.Parameters)
            {
                list[item.Name] = new VariableStorage(metadata, item.Name, item);
            }
        }

        if (layer?.Vars is not null)
        {
            foreach (var item in layer.Vars)
            {
                list[item.Name!] = new VariableStorage(metadata, item.Name!, item);
            }
        }

        return list;
    }

    /// <summary>
    /// Inside a transaction, changes are collected apart from the committed set and merged into it
    /// only when the outermost transaction finishes.
    /// </summary>
    public DataChangeSet DataChangeSet => !InTransaction ? _sharedData.DataChangeSet : _sharedData.TransactionChangeSet!;
    public DataChangeSet CommittedDataChangeSet => _sharedData.DataChangeSet;

    public CancellationToken CancelToken => _sharedData.CancelToken;
    
    public bool InTransaction => _sharedData.TransactionCounter > 0;

    /// <summary>
    /// Root context: no procedure, layer or variables, and it creates the SharedData that every
    /// descendant context reuses.
    /// </summary>
    internal ProcedureContext(string projectionName, IMetadata metadata, IExpressionRunner expressionRunner,
        IDataContextProvider db, CancellationToken cancelToken)
        : base(projectionName, metadata, expressionRunner, null)
    {
        if (db is null)
        {
            throw new ArgumentNullException(nameof(db));
        }

        _sharedData = new SharedData(db, cancelToken);
        _parentContext = null;
    }

    ProcedureContext(string projectionName, IMetadata metadata, IExpressionRunner expressionRunner, ProcedureContext parentContext,
        CpiProc proc, int? layerNo, CpiProcLayer? layer) : 
        base(projectionName, metadata, expressionRunner, proc.GetFullName(), CombineParamsAndVars(metadata, proc, layer))
    {
        if (proc is null)
        {
            throw new ArgumentNullException(nameof(proc));
        }

        if (parentContext is null)
        {
            throw new ArgumentNullException(nameof(parentContext));
        }

        Procedure = proc;
        Layer = layer;
        LayerNo = layerNo;
        _parentContext = parentContext;
        // The child takes the parent's shared state rather than creating its own, so transactions
        // and change sets span the call tree.
        _sharedData = _parentContext._sharedData;
    }

    protected override ExecutionException NewException(string message) => new ProcedureException(message);

    /// <summary>
    /// Starts at the procedure's top layer because layerNo begins as null; each entry of parameters
    /// is then assigned as a variable in the new context.
    /// </summary>
    public ProcedureContext CreateSubContext(CpiProc proc, IReadOnlyDictionary<string, object> parameters)
    {
        int? layerNo = default;
        var layer = GetLayer(proc, ref layerNo);
        
        var newContext = new ProcedureContext(ProjectionName, Metadata, ExpressionRunner, this, proc, layerNo, layer);
        foreach (var item in parameters)
        {
            newContext.Assign(item.Key, item.Value);
        }
        
        // The procedure is an action: save the action name in the context.
        if (proc.Type == ProcedureType.PerformAction)
        {
            newContext.ActionName = proc.Name;
            // A dot in the action name marks the action as bound.
            newContext.BoundAction = proc.Name!.Contains(".");
        }

        return newContext;
    }

    public ProcedureContext CreateSuperContext(IReadOnlyDictionary<string, object> parameters)
    {
        // Steps one layer down, for example from layer 2 of three to layer 1; from layer 0 this
        // gives -1 and a context with no layer.
        int? layerNo1 = LayerNo - 1;
        var layer = GetLayer(Procedure!, ref layerNo1);
        var newContext = new ProcedureContext(ProjectionName, Metadata, ExpressionRunner, this, Procedure!, layerNo1, layer);
        newContext.ActionName = ActionName;
        newContext.BoundAction = BoundAction;
        foreach (var item in parameters)
        {
            newContext.Assign(item.Key, item.Value);
        }

        return newContext;
    }

    private static CpiProcLayer? GetLayer(CpiProc proc, ref int? layerNo)
    {
        if (proc is null)
        {
            throw new ArgumentNullException(nameof(proc));
        }

        if (proc.Layers is null || proc.Layers.Length == 0)
        {
            layerNo = -1;
            return null;
        }

        // A null number selects the last layer, so with three layers it becomes 2.
        layerNo ??= proc.Layers.Length - 1;
        if (layerNo < 0)
        {
            layerNo = -1;
            return null;
        }

        return proc.Layers[layerNo.Value];
    }

    /// <summary>
    /// Parameters are searched before layer vars, so a name found in both returns the parameter's
    /// info; null means neither declares it.
    /// </summary>
    public CpiParam? GetVarInfo(string name)
    {
        // search procedure parameters
        if (Procedure!.Parameters is not null)
        {
            foreach (var item in Procedure.Parameters)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
        }

        // search layer vars
        if (Layer?.Vars is not null)
        {
            foreach (var item in Layer.Vars)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
        }

        return null;
    }

    public void WithTransaction(Action action) => _sharedData.WithTransaction(action);

    /// <summary>
    /// Outside a transaction the action runs at once; inside one it waits until the outermost
    /// transaction has finished.
    /// </summary>
    public void AddPostTransactionAction(Action action)
    {
        if (InTransaction)
        {
            _sharedData.PostTransactionActions ??= new();
            _sharedData.PostTransactionActions.Add(action);
        }
        else
        {
            action();
        }
    }

    /// <summary>
    /// Mutable state shared by a whole tree of contexts; TransactionCounter counts the nesting
    /// depth of WithTransaction calls.
    /// </summary>
    sealed class SharedData
    {
        public FwDataContext DbDataContext { get; }
        public DataChangeSet DataChangeSet { get; }
        
        public CancellationToken CancelToken { get; }
        
        public List<Action>? PostTransactionActions { get; set; }

        public int TransactionCounter { get; private set; }
        public DataChangeSet? TransactionChangeSet { get; private set; }
        
        public SharedData(IDataContextProvider db, CancellationToken cancelToken)
        {
            DbDataContext = db.CreateDataContext();
            DataChangeSet = new DataChangeSet();
            CancelToken = cancelToken;
        }
        
        public void WithTransaction(Action action)
        {
            var counterReleased = false;
            try
            {
                TransactionCounter++;
                // Nested calls reuse the change set opened by the outermost call, so all levels
                // record into one set.
                if (TransactionChangeSet is null)
                {
                    TransactionChangeSet = new DataChangeSet();
                }

                DbDataContext.ExecuteInTransaction(action);
                TransactionCounter--;
                counterReleased = true;
                // Only the outermost level publishes changes and runs queued actions. An exception
                // from a post action skips the reset below; the catch then clears the pending state.
                if (TransactionCounter == 0)
                {
                    DataChangeSet.AddChangeSet(TransactionChangeSet);
                    PostTransactionActions?.ForEach(x => x());
                    TransactionChangeSet = null;
                    PostTransactionActions?.Clear();
                }
            }
            // if any exception was thrown
            catch
            {
                // The flag keeps the counter from being decremented twice when the failure comes
                // after the decrement, such as from a post action.
                if (!counterReleased)
                {
                    TransactionCounter--;
                }
                // Pending state is discarded only once no outer transaction remains; an outer
                // level still sees its own change set.
                if (TransactionCounter == 0)
                {
                    TransactionChangeSet = null;
                    PostTransactionActions?.Clear();
                }

                throw;
            }
        }
    }
}
