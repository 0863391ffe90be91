/*
 * Loads one queued change row, its stored field values and its parent transition, then lets the
 * caller inspect, edit, resend or delete it. FromTransitionRowId is the only way to build an
 * instance and returns null when loading fails, so the other methods assume TransitionRow and the
 * cached field rows are set. Resend with edits replaces the stored field rows. It copies key edits
 * of an inserted row into later queued changes for the same record, and writes back to the local
 * data row those fields that no later change overrides, all in one submit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    public class TransitionData: DataAccessor<DataContext>
    {
        private Transition _transition;
        /// <summary>
        /// Cached field rows for TransitionRow; Resend swaps in the new set after submitting, so a
        /// later Resend or Delete removes the current rows.
        /// </summary>
        private TransitionRowField[] _transitionRowFields;
        private IDataContextProvider _db;
        private ILogger _logger;

        public TransitionRow TransitionRow { get; private set; }

        /// <summary>
        /// Private, so instances only come from FromTransitionRowId, which loads the row first.
        /// </summary>
        private TransitionData(IDataContextProvider db, ILogger logger): base(db, logger, null)
        {
            _db = db;
            _logger = logger;
        }

        /// <summary>
        /// A missing row makes LoadTransitionRow return false, and any exception is logged as
        /// diagnostics; both cases give null instead of throwing.
        /// </summary>
        public static async Task<TransitionData> FromTransitionRowId(IDataContextProvider db, ILogger logger, long transitionRowId)
        {
            var ft = new TransitionData(db, logger);
            try
            {
                if (await ft.LoadTransitionRow(transitionRowId))
                    return ft;
            }
            catch (Exception e)
            {
                logger.HandleException(ExceptionType.Diagnostics, e);
            }

            return null;
        }

        private async Task<bool> LoadTransitionRow(long transitionRowId)
        {
            return await WithDataContextAsync(ctx =>
                {
                    TransitionRow = ctx.TransitionRows.FirstOrDefault(x => x.RowId == transitionRowId);
                    // No row with this id means no instance, and the transition and fields are
                    // left unset.
                    if (TransitionRow == null)
                        return false;
                    // _transition stays null if no transition has this id.
                    _transition = ctx.Transitions.FirstOrDefault(x => x.TransitionId == TransitionRow.TransitionId);
                    _transitionRowFields = ctx.TransitionChanges.Where(x => x.TransitionRowId == TransitionRow.RowId).ToArray();
                    return true;
                },
                "LoadTransitionRow");
        }

        public async Task Resend()
        {
            await WithDataContextAsync(ctx =>
                {
                    // TransitionRow was loaded in an earlier context, so it is attached here
                    // before PrepareForResend, letting SubmitChanges save what that call changes.
                    ctx.TransitionRows.Attach(TransitionRow);
                    TransitionRow.PrepareForResend();
                    ctx.SubmitChanges(false);
                },
                "Resend");
        }

        public async Task Resend(IEnumerable<TransitionChange> changes)
        {
            await WithDataContextAsync(ctx =>
                {
                    
                    // All old field rows are deleted and rebuilt from the given changes, so a
                    // field left out of changes is dropped from the queued row.
                    ctx.TransitionChanges.DeleteAllOnSubmit(_transitionRowFields);
                    var changesList = new List<TransitionRowField>();
                    foreach (TransitionChange change in changes)
                    {
                        var fieldRow = new TransitionRowField();
                        fieldRow.TransitionRowId = TransitionRow.RowId;
                        fieldRow.FieldName = change.FieldName;
                        // ByteData serializes the server form of enum values.
                        fieldRow.NewValue = change.ByteData;
                        changesList.Add(fieldRow);
                    }
                    ctx.TransitionChanges.InsertAllOnSubmit(changesList);
                    // Runs against the same context, so later field rows it alters are saved by
                    // the single SubmitChanges below.
                    UpdateFuturePrimaryKeys(ctx, changes);
                    ctx.TransitionRows.Attach(TransitionRow);
                    TransitionRow.PrepareForResend();
                    UpdateDataRow(ctx, changes);
                    ctx.SubmitChanges(false);
                    // Reached only if the submit did not throw, so a failed submit keeps the
                    // previous cache.
                    _transitionRowFields = changesList.ToArray();
                },
                "Resend");
        }

        private void UpdateFuturePrimaryKeys(DataContext ctx, IEnumerable<TransitionChange> changes)
        {
            if (TransitionRow.Operation != OperationType.Insert) return; //Only update new rows

            try
            {
                var table = _db.GetMetaModel().GetTable(TransitionRow.TableName);
                if(table != null)
                {
                    foreach (var change in changes)
                    {
                        // A change built without a member is matched by column name; only members
                        // flagged ServerPrimaryKey have their new bytes copied into later field
                        // rows of the same name.
                        var member = change.Member ?? table.DataMembers.FirstOrDefault(x => x.ColumnName == change.FieldName);
                        if (member?.ServerPrimaryKey ?? false)
                            foreach(var futureChange in GetFutureChanges(ctx, change.FieldName))
                            {
                                ctx.TransitionChanges.Attach(futureChange);
                                futureChange.NewValue = change.ByteData;
                            }
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so the resend still goes ahead.
                _logger.HandleException(ExceptionType.Diagnostics, exception);
            }
        }
        
        private IEnumerable<TransitionRowField> GetFutureChanges(DataContext ctx, string fieldName)
        {
            // Later means the field row's queued row targets the same table and record and has a
            // higher RowId. Example: editing row 10 updates the matching field of rows 11 and 12
            // for that record, but not of row 9.
            return ctx.TransitionChanges.Join(ctx.TransitionRows, tc => tc.TransitionRowId, tr => tr.RowId, 
                (tc, tr) => new {tc, tr})
                .Where(h => h.tr.TableName == TransitionRow.TableName && h.tr.ModifiedRowId == TransitionRow.ModifiedRowId &&
                    h.tr.RowId > TransitionRow.RowId)
                        .Where(h => h.tc.FieldName == fieldName)
                .Select(h => h.tc).ToArray();
        }

        private void UpdateDataRow(DataContext ctx, IEnumerable<TransitionChange> changes)
        {
            try
            {
                var table = _db.GetMetaModel().GetTable(TransitionRow.TableName);
                if (table != null)
                {
                    var laterChanges = ctx.TransitionChanges.Join(ctx.TransitionRows, tc => tc.TransitionRowId, tr => tr.RowId, 
                        (tc, tr) => new {tc, tr})
                .Where(h => h.tr.TableName == TransitionRow.TableName && h.tr.ModifiedRowId == TransitionRow.ModifiedRowId &&
                    h.tr.RowId > TransitionRow.RowId);
                    // Fields set by any later queued row for the same record are skipped, so the
                    // local row keeps the later value. Example: if row 12 also sets Name, editing
                    // Name in row 10 changes only the queued bytes.
                    var laterChangedFields = laterChanges.Select(h => h.tc.FieldName).Distinct().ToArray();

                    var filteredChanges = changes.Where(x => !laterChangedFields.Contains(x.FieldName)).ToArray();
                    if (filteredChanges.Any())
                    {
                        var row = GetAndAttachDataRow(ctx, table);
                        if(row != null)
                        {
                            foreach (var change in filteredChanges)
                            {
                                // Falls back to a lookup by column name; fields with no matching
                                // member are skipped.
                                var member = change.Member;
                                if (member == null)
                                    member = table.DataMembers.FirstOrDefault(x => x.ColumnName == change.FieldName);
                                if (member != null)
                                    row[member.PropertyName] = change.Value;
                            }
                            // The tracked update finds the record by its key, which may be the
                            // edited one; the record is written by its row id.
                            ctx.ExecuteInTransaction(command => ctx.CreateDbRowHandlerCache(command, new RowValueAccessor(), KeyChoice.AutoIncrementKey).GetHandler(table).Update(row));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.HandleException(ExceptionType.Diagnostics, exception);
            }
        }

        private RowBase GetAndAttachDataRow(DataContext ctx, IMetaTable metaTable)
        {
            var table = ctx.GetTable(metaTable);
            // Only tables whose rows derive from RowBase can be searched by RowId; otherwise null
            // is returned and nothing is written.
            if (table is IQueryable<RowBase> q)
            {
                var row = q.FirstOrDefault(x => x.RowId == TransitionRow.ModifiedRowId);
                if (row != null)
                {
                    // Attached so the field assignments made by UpdateDataRow are tracked against
                    // this row.
                    table.Attach(row);
                    return row;
                }
            }
            return null;
        }
        
        public async Task Delete()
        {
            await WithDataContextAsync(ctx =>
                {
                    // Removes the queued row and its field rows; the parent transition goes as
                    // well when no other row in it is still unacknowledged.
                    ctx.TransitionRows.DeleteOnSubmit(TransitionRow);
                    ctx.TransitionChanges.DeleteAllOnSubmit(_transitionRowFields);
                    // Example: a transition with rows 5 and 6 where row 6 is SentAcknowledged;
                    // deleting row 5 leaves no other open row, so the transition is deleted too.
                    if (!ctx.TransitionRows.Where(x => x.TransitionId == TransitionRow.TransitionId && 
                        x.SyncState != SyncState.SentAcknowledged && x.RowId != TransitionRow.RowId).Any())
                    {
                        ctx.Transitions.DeleteOnSubmit(_transition);
                    }
                    ctx.SubmitChanges(false);
                },
                "Delete");
        }

        public IEnumerable<TransitionChange> GetTransitionChanges()
        {
            var table = _db.GetMetaModel().GetTable(TransitionRow.TableName);
            var retList = new List<TransitionChange>();
            // Each stored field becomes a TransitionChange; with a matching member the bytes
            // decode with enum mapping, otherwise a name-only change is built without it, as every
            // field is when the table is missing.
            foreach (var field in _transitionRowFields) {
                var member = table?.DataMembers.FirstOrDefault(x => x.ColumnName == field.FieldName);    
                var change = member == null? new TransitionChange(field.FieldName) : new TransitionChange(member);
                change.ByteData = field.NewValue;
                retList.Add(change);
            }

            return retList;
        }

        public string GetTransitionName(IMetaModel metaModel)
        {
            return GetTransitionName(TransitionRow, metaModel);
        }

        public static string GetTransitionName(TransitionRow transitionRow, IMetaModel metaModel)
        {
            // Example: an Insert into a table with no display name gives the Add string, a space,
            // then the bracketed title-cased table name.
            return GetOperationName(transitionRow) + " " + GetTableDisplayName(metaModel, transitionRow);
        }

        private static string GetOperationName(TransitionRow transitionRow)
        {
            switch(transitionRow.Operation)
            {
                case OperationType.Insert:
                    return Strings.Add;
                case OperationType.Delete:
                    return Strings.Delete;
                default:
                    // Any operation other than Insert or Delete is labelled as an update.
                    return Strings.Update;
            }
        }

        private static string GetTableDisplayName(IMetaModel metaModel, TransitionRow transitionRow)
        {
            var table = metaModel.GetTable(transitionRow.TableName);
            // A table missing from the model falls back to the raw stored table name.
            if (table != null)
            {
                if (!string.IsNullOrEmpty(table.DisplayName))
                    return table.DisplayName;
                else
                    return $"[{StringExtensions.ToTitleCaseSpace(table.TableName)}]";
            }
            else
                return transitionRow.TableName;
        }

    }
}
