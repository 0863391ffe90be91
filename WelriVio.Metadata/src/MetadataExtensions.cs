using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    /// <summary>
    /// Lookups into the loaded metadata by projection and name. A projection is found by its name
    /// or by the name of its client; a null projection name means the first client. Names that are
    /// not found give null.
    /// </summary>
    public static class MetadataExtensions
    {
        public static CpiProjection FindProjection(this IMetadata metadata, string projectionName)
        {
            var clients = metadata?.CpiMetaData?.Clients;
            if (clients == null)
                return null;

            if (projectionName == null)
                return clients.FirstOrDefault()?.Projection;

            // A projection-name match in any client takes precedence over an earlier client whose
            // own name matches. Both comparisons are ordinal.
            return clients.FirstOrDefault(x => x?.Projection?.Name == projectionName)?.Projection
                ?? clients.FirstOrDefault(x => x?.Name == projectionName)?.Projection;
        }

        private static CpiLayout FindLayout(IMetadata metadata, string projectionName)
        {
            var clients = metadata?.CpiMetaData?.Clients;
            if (clients == null)
                return null;

            if (projectionName == null)
                return clients.FirstOrDefault()?.Layout;

            // This follows the same rule as FindProjection but returns the client's layout.
            return (clients.FirstOrDefault(x => x?.Projection?.Name == projectionName)
                ?? clients.FirstOrDefault(x => x?.Name == projectionName))?.Layout;
        }

        /// <summary>
        /// TryGetValue would throw on a null key, so a null name gives null instead. Matching
        /// follows the dictionary's own comparer.
        /// </summary>
        private static T Find<T>(Dictionary<string, T> dictionary, string name) where T : class
        {
            if (dictionary == null || name == null)
                return null;
            return dictionary.TryGetValue(name, out var value) ? value : null;
        }

        public static CpiEntity FindEntity(this IMetadata metadata, string projectionName, string entityName)
            => Find(metadata.FindProjection(projectionName)?.Entities, entityName);

        public static CpiStructure FindStructure(this IMetadata metadata, string projectionName, string structureName)
            => Find(metadata.FindProjection(projectionName)?.Structures, structureName);

        public static CpiContains FindContains(this IMetadata metadata, string projectionName, string entitySetName)
            => Find(metadata.FindProjection(projectionName)?.Contains, entitySetName);

        public static CpiProc FindProcedure(this IMetadata metadata, string projectionName, string procedureName)
        {
            var procedures = metadata.FindProjection(projectionName)?.Procedures;
            // If the key does not match, the procedure is looked up by its full name, such as
            // "Function<GetTotal>", by scanning every procedure.
            return Find(procedures, procedureName) ?? procedures?.Values.FirstOrDefault(x => x?.GetFullName() == procedureName);
        }

        /// <summary>
        /// An entity takes precedence over a structure of the same name.
        /// </summary>
        private static ICpiTable FindTable(IMetadata metadata, string projectionName, string name)
            => (ICpiTable)metadata.FindEntity(projectionName, name) ?? metadata.FindStructure(projectionName, name);

        public static Dictionary<string, CpiReference> FindReferences(this IMetadata metadata, string projectionName, string entityName)
            => FindTable(metadata, projectionName, entityName)?.References;

        public static CpiReference FindReference(this IMetadata metadata, string projectionName, string entityName, string referenceName)
            => Find(FindTable(metadata, projectionName, entityName)?.References, referenceName);

        public static CpiArray FindArray(this IMetadata metadata, string projectionName, string entityName, string arrayName)
            => Find(FindTable(metadata, projectionName, entityName)?.Arrays, arrayName);

        public static CpiAttribute FindAttribute(this IMetadata metadata, string projectionName, string entityName, string attributeName)
            => Find(FindTable(metadata, projectionName, entityName)?.Attributes, attributeName);

        /// <summary>
        /// "Entity.Function" names a function bound to an entity.
        /// </summary>
        public static CpiFunction FindFunction(this IMetadata metadata, string projectionName, string functionName)
        {
            if (functionName == null)
                return null;

            // Only exactly two parts mean a bound function. "A.B.C" is looked up whole as an
            // unbound name, and "Order." looks up an empty function name on Order.
            var parts = functionName.Split('.');
            return parts.Length == 2
                ? metadata.FindBoundFunction(projectionName, parts[0], parts[1])
                : Find(metadata.FindProjection(projectionName)?.Functions, functionName);
        }

        public static CpiFunction FindBoundFunction(this IMetadata metadata, string projectionName, string entityName, string functionName)
            => Find(metadata.FindEntity(projectionName, entityName)?.Functions, functionName);

        /// <summary>
        /// "Entity.Action" names an action bound to an entity.
        /// </summary>
        public static CpiAction FindAction(this IMetadata metadata, string projectionName, string actionName)
        {
            if (actionName == null)
                return null;

            // The same split rule applies as for functions: only "Entity.Action" is bound.
            var parts = actionName.Split('.');
            return parts.Length == 2
                ? metadata.FindBoundAction(projectionName, parts[0], parts[1])
                : Find(metadata.FindProjection(projectionName)?.Actions, actionName);
        }

        public static CpiAction FindBoundAction(this IMetadata metadata, string projectionName, string entityName, string actionName)
            => Find(metadata.FindEntity(projectionName, entityName)?.Actions, actionName);

        public static CpiCommand FindCommand(this IMetadata metadata, string projectionName, string commandName)
            => Find(FindLayout(metadata, projectionName)?.Commands, commandName);

        public static CpiStateIndicator FindStateIndicator(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.StateIndicators, name);

        public static CpiProcessViewer FindProcessViewer(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.ProcessViewers, name);

        public static CpiLineChart FindLineChart(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.LineCharts, name);

        public static CpiImageViewer FindImageViewer(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.ImageViewers, name);

        public static CpiAssistant FindAssistant(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Assistants, name);

        public static CpiPage FindPage(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Pages, name);

        public static CpiList FindList(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Lists, name);

        public static CpiCard FindCard(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Cards, name);

        public static CpiGroup FindGroup(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Groups, name);

        public static CpiSelector FindSelector(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Selectors, name);

        public static CpiSingleton FindSingleton(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Singletons, name);

        public static CpiTree FindTree(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Trees, name);

        public static CpiWorkflow FindWorkflow(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Workflows, name);

        public static CpiDialog FindDialog(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Dialogs, name);

        public static CpiMap FindMap(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Maps, name);

        public static CpiCalendar FindCalendar(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.Calendars, name);

        public static CpiRepeatingSection FindRepeatingSection(this IMetadata metadata, string projectionName, string name)
            => Find(FindLayout(metadata, projectionName)?.RepeatingSections, name);

        public static CpiContactWidgetMappingDataSource FindContactWidgetMappingDataSource(this IMetadata metadata, string name)
            => Find(metadata?.CpiMetaData?.App?.ContactWidgetMappings?.DataSources, name);

        public static StatusIndicator GetStatusIndicator(this IMetadata metadata)
            => metadata?.CpiMetaData?.App?.StatusIndicators?.Values.FirstOrDefault();

        /// <summary>
        /// metadata and functionName must not be null, because neither is guarded here.
        /// </summary>
        public static string GetFirstProjectionWithFunction(this IMetadata metadata, string functionName)
            => metadata.CpiMetaData.GetProjections().FirstOrDefault(x => x?.Functions?.ContainsKey(functionName) == true)?.Name;

        public static string GetFirstProjectionWithAction(this IMetadata metadata, string actionName)
            => metadata.CpiMetaData.GetProjections().FirstOrDefault(x => x?.Actions?.ContainsKey(actionName) == true)?.Name;

        public static PageClassification GetPageClassification(this IMetadata metadata, string projectionName, string pageName)
        {
            var layout = FindLayout(metadata, projectionName);
            if (layout == null || pageName == null)
                return PageClassification.None;
            // A name found in several collections is classified by the first check that matches,
            // so Pages take precedence over Assistants, Trees, Workflows and ProcessViewers.
            if (layout.Pages?.ContainsKey(pageName) == true)
                return PageClassification.Detail;
            if (layout.Assistants?.ContainsKey(pageName) == true)
                return PageClassification.Assistant;
            if (layout.Trees?.ContainsKey(pageName) == true)
                return PageClassification.Tree;
            if (layout.Workflows?.ContainsKey(pageName) == true)
                return PageClassification.Workflow;
            if (layout.ProcessViewers?.ContainsKey(pageName) == true)
                return PageClassification.ProcessViewer;
            return PageClassification.None;
        }

        /// <summary>
        /// The app's sync entry for the entity wins over the projections' own policies; with
        /// neither the entity is synced in batch.
        /// </summary>
        public static EntitySyncPolicy GetEntitySyncPolicy(this IMetadata metadata, string entityName)
        {
            if (entityName == null)
                return EntitySyncPolicy.Batch;

            CpiEntity appEntity = null;
            // A missing entry leaves appEntity null and falls through to the projections.
            metadata?.CpiMetaData?.App?.SyncEntities?.Entities?.TryGetValue(entityName, out appEntity);
            var policy = appEntity?.SyncPolicy?.Type;
            if (policy == null && metadata?.CpiMetaData != null)
            {
                // The first projection that sets a policy for the entity decides it. Projections
                // with no policy are skipped.
                policy = metadata.CpiMetaData.GetProjections()
                    .Select(x => Find(x?.Entities, entityName)?.SyncPolicy?.Type)
                    .FirstOrDefault(x => x != null);
            }

            return policy ?? EntitySyncPolicy.Batch;
        }

        public static IMetaTable GetTableForEntityName(this IMetadata metadata, string entityName)
        {
            if (entityName == null)
                return null;
            // The table name is derived the same way CpiMetaModel names entity tables.
            return metadata?.MetaModel?.GetTable(RemoteNaming.ToTableName(entityName));
        }

        /// <summary>
        /// The key of the array's rows that belong to the parent row: each mapped child attribute
        /// takes the value of its parent attribute.
        /// </summary>
        public static ObjKey CreateObjKey(this IMetadata metadata, string projectionName, CpiArray array, RemoteRow row)
        {
            // An array without a mapping gives no key rather than a key over all rows.
            if (array?.Mapping == null || row == null)
                return null;

            var parentTable = metadata.MetaModel?.GetTable(row.TableName);
            var childTable = metadata.GetTableForEntityName(array.Target);
            if (parentTable == null || childTable == null)
                return null;

            var values = new List<KeyValuePair<string, object>>();
            foreach (var mapping in array.Mapping)
            {
                var parentMember = parentTable.FindMemberByPropertyName(mapping.Key);
                var childMember = childTable.FindMemberByPropertyName(mapping.Value);
                // One unresolved member makes the whole key null, never a partial key.
                if (parentMember == null || childMember == null)
                    return null;
                // The child's column takes the parent's value. With the mapping OrderId →
                // ParentId, the key has ParentId equal to the row's OrderId.
                values.Add(new KeyValuePair<string, object>(childMember.ColumnName, parentMember.GetValue(row)));
            }

            return ObjKey.FromValues(childTable, values);
        }

        /// <summary>
        /// For example "Function&lt;GetTotal&gt;" for a function procedure named GetTotal.
        /// </summary>
        public static string GetFullName(this CpiProc proc) => proc.Type + "<" + proc.Name + ">";

        /// <summary>
        /// Converts a value to the CLR type that holds the data type: string for text, double for
        /// numbers, long for integers, DateTime for dates and times, bool for booleans. Records and
        /// other values pass unchanged. Null converts to null.
        /// </summary>
        public static bool TryConvertToType(CpiDataType dataType, object input, out object output)
        {
            // Setting output first means a null input, and every false return, leaves output equal
            // to the input.
            output = input;
            if (input == null)
                return true;

            try
            {
                switch (dataType)
                {
                    case CpiDataType.Text:
                    case CpiDataType.LongText:
                    case CpiDataType.Enumeration:
                    case CpiDataType.Lookup:
                        // A DateTime becomes round-trip ISO 8601 text, so the result does not
                        // depend on the current culture.
                        output = input is string ? input : Convert.ToString(input is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture) : input, CultureInfo.InvariantCulture);
                        return true;
                    case CpiDataType.Number:
                        // Strings are parsed in the invariant culture with no thousands
                        // separators. "1.5" gives 1.5, while "1,5" throws FormatException and
                        // returns false.
                        output = input is string sn ? double.Parse(sn, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDouble(input, CultureInfo.InvariantCulture);
                        return true;
                    case CpiDataType.Integer:
                        if (input is string si)
                            output = long.Parse(si, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        else if (input is double || input is float || input is decimal)
                        {
                            var value = Convert.ToDouble(input, CultureInfo.InvariantCulture);
                            if (Math.Truncate(value) != value)
                                return false;
                            output = (long)value;
                        }
                        else
                            output = Convert.ToInt64(input, CultureInfo.InvariantCulture);
                        return true;
                    case CpiDataType.Boolean:
                        if (input is string sb)
                        {
                            // bool.TryParse accepts only "true" or "false" in any case. "1" and
                            // "yes" return false.
                            if (!bool.TryParse(sb, out var b))
                                return false;
                            output = b;
                        }
                        else
                            output = Convert.ToBoolean(input, CultureInfo.InvariantCulture);
                        return true;
                    case CpiDataType.Timestamp:
                    case CpiDataType.TimestampUtc:
                    case CpiDataType.Date:
                    case CpiDataType.Time:
                        // A DateTime passes unchanged even for Date, so its time of day is kept.
                        // Only converted values are cut to the date.
                        if (input is DateTime)
                            return true;
                        if (input is DateTimeOffset dto)
                            output = dto.DateTime;
                        else if (input is string sd)
                            output = DateTime.Parse(sd, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        else
                            return false;
                        if (dataType == CpiDataType.Date)
                            output = ((DateTime)output).Date;
                        return true;
                    default:
                        // Binary, Stream and record values pass unchanged.
                        return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }

            output = input;
            return false;
        }
    }
}
