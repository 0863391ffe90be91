/*
 * Tracks the table aliases visible while a query is translated to SQL and resolves dotted
 * attribute paths into column specs. Scopes form a chain through CreateChild; alias lookup walks
 * from a scope up to its ancestors. A path that goes through a reference ("alias.ref.member")
 * registers an implicit join on the scope that owns the alias. That scope's GetImplicitJoins later
 * turns the registrations into left outer joins. Column paths therefore need to be resolved before
 * GetImplicitJoins is called, or their joins are missing.
 */
namespace WelriVio.AppData.Database
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using WelriVio.Database;
    using WelriVio.Metadata;

    internal class QueryScope
    {
        /// <summary>
        /// Aliases and reference names may contain only ASCII letters, digits, underscore and
        /// dollar sign. Matching is limited to a ten-second timeout.
        /// </summary>
        private static readonly Regex IdentifierRegex = new Regex("^[0-9a-zA-Z_$]+$", System.Text.RegularExpressions.RegexOptions.None, new System.TimeSpan(0, 0, 10));

        private readonly QueryScope _parent;
        private readonly Dictionary<string, IMetaTable> _aliases = new Dictionary<string, IMetaTable>();
        /// <summary>
        /// Entries have the form "alias.refName"; as a set, repeated paths through one reference
        /// yield a single join.
        /// </summary>
        private readonly HashSet<string> _implicitJoins = new HashSet<string>();

        private readonly string _projectionName;

        public string Name { get; }

        public IMetadata Metadata { get; }

        /// <summary>
        /// A scope's own value wins. When it is unset, the nearest ancestor's value is used, so a
        /// child can inherit the entity alias.
        /// </summary>
        public string EntityQueryAlias { get => _entityQueryAlias ?? _parent?.EntityQueryAlias; set => _entityQueryAlias = value; }

        private string _entityQueryAlias;

        public QueryScope(string projectionName, string name, IMetadata metadata)
        {
            _projectionName = projectionName;
            this.Name = name;
            this.Metadata = metadata ?? throw new ArgumentNullException(nameof(metadata));
        }

        /// <summary>
        /// A child shares the projection, name and metadata of its parent but starts with no
        /// aliases or implicit joins of its own.
        /// </summary>
        private QueryScope(string projectionName, string name, IMetadata metadata, QueryScope parent) : this(projectionName, name, metadata)
        {
            _parent = parent;
        }

        public void AddAlias(string alias, IMetaTable table)
        {
            if (string.IsNullOrWhiteSpace(alias))
            {
                throw new ArgumentNullException(nameof(alias));
            }

            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            if (!this.ValidateIdentifier(alias))
            {
                throw new InvalidMetadataException($"Query '{RemoteNaming.ToEntityName(table.TableName)}' contains invalid alias identifier '{alias}'");
            }

            // Duplicates are checked only within this scope. A child may reuse a parent's alias,
            // and TryGetAlias then finds the child's table first.
            if (_aliases.ContainsKey(alias))
            {
                throw new InvalidMetadataException($"Query '{RemoteNaming.ToEntityName(table.TableName)}' contains duplicate alias '{alias}'");
            }

            _aliases.Add(alias, table);
        }

        public string GetFullAlias(string alias)
        {
            return alias;
        }

        /// <summary>
        /// Returns null rather than an empty sequence when no join qualifies. Only aliases held by
        /// this scope are resolved, matching where RegisterOrGetImplicitJoinAlias stores them.
        /// </summary>
        public IEnumerable<IJoinSpec> GetImplicitJoins()
        {
            List<IJoinSpec> joins = null;

            foreach (var reference in _implicitJoins)
            {               
                var parts = reference.Split('.');
                if (parts.Length < 2)
                {
                    continue;
                }

                var tableAlias = parts[0];
                var refName = parts[1];

                if (_aliases.TryGetValue(tableAlias, out var table))
                {
                    var entityName = RemoteNaming.ToEntityName(table.TableName);
                    var cpiReference = this.Metadata.FindReference(_projectionName, entityName, refName);
                    if (cpiReference != null)
                    {
                        // The join alias is built the same way as in
                        // RegisterOrGetImplicitJoinAlias. For example, "o" and "Customer" give
                        // "o$Customer", so columns resolved earlier refer to this joined table.
                        var refAlias = this.GetFullAlias(tableAlias + "$" + refName);
                        var targetTable = this.Metadata.GetTableForEntityName(cpiReference.Target);
                        var target = TableSpec.Create(targetTable.TableName, refAlias);
                        var targetColumns = new List<IJoinColumn>();

                        // Each mapping pairs a source property (key) on the aliased table with a
                        // target property (value) on the referenced table. Each pair becomes one
                        // join column.
                        foreach (var mapping in cpiReference.Mapping)
                        {
                            var targetColumn = targetTable.FindMemberByPropertyName(mapping.Value);
                            var sourceColumn = table.FindMemberByPropertyName(mapping.Key);
                            targetColumns.Add(JoinColumn.Create(target.TableAlias, targetColumn.ColumnName, tableAlias, sourceColumn.ColumnName));
                        }
                        if (targetColumns.Count > 0)
                        {
                            if (joins == null)
                            {
                                joins = new List<IJoinSpec>();
                            }
                            // A left outer join keeps source rows whose reference has no match,
                            // with null reference columns.
                            joins.Add(JoinSpec.Create(EJoinType.LeftOuter, target, targetColumns));
                        }
                    }
                }
            }

            return joins;
        }
        internal QueryScope CreateChild()
        {
            return new QueryScope(_projectionName, this.Name, this.Metadata, this);
        }

        /// <summary>
        /// "alias.member" resolves to a column of the aliased table. "alias.ref.member" resolves to
        /// a column of the referenced table and registers the implicit join; parts after the third
        /// are ignored. Fewer than two parts, an unknown alias or an unknown member gives null.
        /// </summary>
        internal ISelectColumnSpec GetColumnSpec(string attributePath)
        {
            var parts = attributePath.Split('.');
            if (parts.Length < 2)
            {
                return null;
            }

            var alias = parts[0];

            if (!this.TryGetAlias(alias, out var table, out var scope))
            {
                return null;
            }

            if(parts.Length == 2)
            {
                var memberName = parts[1];
                var column = table.FindMemberByPropertyName(memberName);
                if (column != null)
                {
                    return ColumnSpec.Create(column.ColumnName, this.GetFullAlias(alias), null);
                }
            }
            else
            {
                var refName = parts[1];
                var memberName = parts[2];

                // This registers the join as a side effect even when the member is later not
                // found.
                this.RegisterOrGetImplicitJoinAlias(alias, refName, out var joinedTable, out var joinedAlias);

                var column = joinedTable?.FindMemberByPropertyName(memberName);
                if (column != null)
                {
                    return ColumnSpec.Create(column.ColumnName, this.GetFullAlias(joinedAlias), null);
                }
            }

            return null;
        }

        internal ISelectColumnSpec GetColumnSpec(AttributePathInfo attribute)
        {
            var alias = this.EntityQueryAlias;
            if (alias == null)
            {
                return null;
            }

            // The entity query alias is prefixed to the relative path; with alias "t", the path
            // "Name" becomes "t.Name". Null is returned when no scope in the chain has an alias.
            return this.GetColumnSpec(alias + "." + attribute.Path);
        }

        /// <summary>
        /// Returns the scope that owns the alias as well as its table. This lets implicit joins be
        /// recorded where that alias is declared, not in the child that asked.
        /// </summary>
        private bool TryGetAlias(string alias, out IMetaTable table, out QueryScope scope)
        {
            if (_aliases.TryGetValue(alias, out table))
            {
                scope = this;
                return true;
            }

            if (_parent != null)
            {
                return _parent.TryGetAlias(alias, out table, out scope);
            }

            scope = null;
            return false;
        }

        /// <summary>
        /// Both outputs stay null when the alias, the reference or the target table cannot be
        /// resolved. The reference name is validated only after it resolves, because it becomes
        /// part of a SQL alias.
        /// </summary>
        private void RegisterOrGetImplicitJoinAlias(string tableAlias, string refName, out IMetaTable refTable, out string refAlias)
        {
            refTable = null;
            refAlias = null;

            if (!this.TryGetAlias(tableAlias, out var table, out var ownerScope))
            {
                return;
            }

            var entityName = RemoteNaming.ToEntityName(table.TableName);
            var reference = this.Metadata.FindReference(_projectionName, entityName, refName);

            if (reference == null)
            {
                return;
            }

            refTable = this.Metadata.GetTableForEntityName(reference.Target);
            if (refTable == null)
            {
                return;
            }

            if (!this.ValidateIdentifier(refName))
            {
                throw new InvalidMetadataException($"Query '{ownerScope.Name}' contains invalid reference identifier '{refName}'");
            }

            refAlias = tableAlias + "$" + refName;

            // Registration goes to the owning scope, so it is that scope's GetImplicitJoins that
            // later emits the join.
            ownerScope._implicitJoins.Add(tableAlias + "." + refName);
        }

        public bool ValidateIdentifier(string identifier)
        {
            return IdentifierRegex.IsMatch(identifier);
        }
    }
}
