/*
 * Collects the names of the entities a command, function or procedure depends on, by walking it
 * with the metadata visitor. Names come from parameter and variable types, create calls, query
 * calls, query where clauses and order-by attributes. Each static Find method caches its result on
 * the CPI object itself, so the walk runs once per object; command and function results also
 * record whether any visited action or function has an online sync policy. During one walk the
 * visitor keeps state: the target set, the procedures already entered, the online flag, and the
 * entity and alias of the where clause being visited.
 */
using System;
using WelriVio.Metadata.Cpi;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WelriVio.Metadata
{
    public sealed class EntityFinder : MetadataVisitor
    {
        /// <summary>
        /// Target set for one walk; the Find methods pass a HashSet, so each name is kept once.
        /// </summary>
        private readonly ICollection<string> _into;

        private HashSet<CpiProc> _visitedProcedures;

        private bool _usedOnlineCall;

        private EntityFinder(IMetadata metadata, ICollection<string> into) : base(metadata)
        {
            _into = into;
        }

        /// <summary>
        /// A non-null DependantEntities means an earlier walk already ran, so the cached names and
        /// UsesOnlineCall flag are returned without visiting again. Each return is a fresh array
        /// copy, so callers cannot alter the cached array.
        /// </summary>
        public static string[] FindInCommand(IMetadata metadata, string projectionName, CpiCommand command, out bool usedOnlineCall)
        {
            usedOnlineCall = false;

            if (command == null)
                return new string[0];

            if (command.DependantEntities != null)
            {
                usedOnlineCall = command.UsesOnlineCall;
                return command.DependantEntities.ToArray();
            }


            var into = new HashSet<string>();
            var finder = new EntityFinder(metadata, into);
            finder.VisitCommand(projectionName, command);

            command.DependantEntities = into.ToArray();
            command.UsesOnlineCall = finder._usedOnlineCall;
            usedOnlineCall = command.UsesOnlineCall;

            return command.DependantEntities.ToArray();
        }

        public static string[] FindInFunction(IMetadata metadata, string projectionName, string functionName, out bool usedOnlineCall)
        {
            usedOnlineCall = false;

            // A function the metadata cannot find yields an empty list with usedOnlineCall false.
            var function = metadata.FindFunction(projectionName, functionName);

            if (function == null)
                return new string[0];

            if (function.DependantEntities != null)
            {
                usedOnlineCall = function.UsesOnlineCall;
                return function.DependantEntities.ToArray();
            }


            var into = new HashSet<string>();
            var finder = new EntityFinder(metadata, into);
            finder.VisitFunction(projectionName, function, functionName);

            function.DependantEntities = into.ToArray();
            function.UsesOnlineCall = finder._usedOnlineCall;
            usedOnlineCall = function.UsesOnlineCall;

            return function.DependantEntities.ToArray();
        }

        protected override void VisitAction(string projectionName, CpiAction action, string name)
        {
            // A missing sync policy compares as null, and a missing Type defaults to Offline, so
            // only an explicit Online sets the flag; nothing resets the flag within a walk.
            if (action.SyncPolicy?.Type.GetValueOrDefault(ProcSyncPolicy.Offline) == ProcSyncPolicy.Online)
                _usedOnlineCall = true;

            base.VisitAction(projectionName, action, name);
        }

        protected override void VisitFunction(string projectionName, CpiFunction function, string name)
        {
            if (function.SyncPolicy?.Type.GetValueOrDefault(ProcSyncPolicy.Offline) == ProcSyncPolicy.Online)
                _usedOnlineCall = true;

            base.VisitFunction(projectionName, function, name);
        }

        /// <summary>
        /// Caches only the entity names; unlike the other two entry points, it reports no
        /// online-call flag.
        /// </summary>
        public static string[] FindInProcedure(IMetadata metadata, string projectionName, CpiProc proc)
        {
            if (proc == null)
                return new string[0];

            if (proc.DependantEntities != null)
                return proc.DependantEntities.ToArray();

            var into = new HashSet<string>();
            var finder = new EntityFinder(metadata, into);
            finder.VisitProcedure(projectionName, proc);

            proc.DependantEntities = into.ToArray();

            return proc.DependantEntities.ToArray();
        }

        /// <summary>
        /// Each procedure object is entered at most once per walk, so a procedure reached again
        /// through another call is not walked a second time.
        /// </summary>
        protected override void VisitProcedure(string projectionName, CpiProc proc)
        {
            if (_visitedProcedures == null)
                _visitedProcedures = new HashSet<CpiProc>();

            if (!_visitedProcedures.Contains(proc))
            {
                _visitedProcedures.Add(proc);
                base.VisitProcedure(projectionName, proc);
            }
        }

        /// <summary>
        /// Only structure and entity parameters name a record type, which is held in SubType.
        /// </summary>
        protected override void VisitProcedureParameter(CpiProc proc, CpiParam parameter)
        {
            if (parameter.DataType == CpiDataType.Structure || parameter.DataType == CpiDataType.Entity)
            {
                VisitEntityName(parameter.SubType);
            }
        }

        protected override void VisitProcedureVar(CpiProc proc, CpiProcLayer layer, CpiParam var)
        {
            if (var.DataType == CpiDataType.Structure || var.DataType == CpiDataType.Entity)
            {
                VisitEntityName(var.SubType);
            }
        }

        protected override void VisitProcCallCreate(CpiProc proc, CpiCreateCallArgs args)
        {
            VisitEntityName(args.Entity);
        }

        /// <summary>
        /// Resolves the entity the query reads from. A plain name (Name, or Entity when Name is
        /// empty) is looked up with FindContains. A dotted name is set aside and, if Name has
        /// exactly two parts, read as parameter-or-variable dot member. For "order.Lines", a
        /// parameter or layer var "order" of structure or entity type with SubType "OrderStruct"
        /// leads to FindReference(projection, "OrderStruct", "Lines"), and to FindArray when no
        /// reference matches.
        /// </summary>
        protected override void VisitProcCallQuery(string projectionName, CpiProc proc, CpiProcLayer layer, CpiQueryCallArgs args)
        {
            string entity = null;
            var query = string.IsNullOrEmpty(args.Name) ? args.Entity : args.Name;

            if (query != null && query.IndexOf('.') >= 0)
                query = null;

            
            if (!string.IsNullOrEmpty(query))
            {
                var cpiContains = Metadata?.FindContains(projectionName, query);
                if (!string.IsNullOrEmpty(cpiContains?.Entity))
                {
                    entity = cpiContains.Entity;
                    VisitEntityName(cpiContains.Entity);
                }
            }
            else
            {
                var nameParts = args.Name?.Split(new char[] { '.' });
                if (nameParts != null && nameParts.Length == 2)
                {
                    var paramName = nameParts[0];
                    var paramType = proc.Parameters?.FirstOrDefault(x => x.Name == paramName);

                    // A procedure parameter takes precedence over a variable of the current layer
                    // with the same name.
                    if (paramType == null)
                    {
                        if (layer?.Vars != null)
                            paramType = layer.Vars.FirstOrDefault(x => x.Name == paramName);
                    }

                    if (paramType != null && (paramType.DataType == CpiDataType.Structure ||
                                              paramType.DataType == CpiDataType.Entity))
                    {
                        if (!string.IsNullOrEmpty(paramType.SubType))
                        {
                            var structName = paramType.SubType;
                            var reference = Metadata.FindReference(projectionName, structName, nameParts[1]);
                            if (reference != null)
                            {
                                entity = reference.Target;
                                VisitEntityName(reference.Target);
                            }
                            else
                            {
                                var array = Metadata.FindArray(projectionName, structName, nameParts[1]);
                                entity = array?.Target;
                                VisitEntityName(array?.Target);
                            }
                        }
                    }
                }
            }

            // The where clause and order-by are walked only when the query entity was resolved,
            // because attribute paths are looked up relative to that entity.
            if (args.Where != null && entity != null)
            {
                // These fields make VisitExpressionVar treat variables as attributes of this
                // entity; they are cleared afterwards so that expressions outside the where clause
                // are not read that way.
                _whereEntity = entity;
                _whereAlias = args.Alias;
                VisitExpressionToken(projectionName, args.Where);
                _whereEntity = null;
                _whereAlias = null;
            }

            if (args.OrderBy != null && entity != null)
            {
                foreach (var order in args.OrderBy)
                {
                    var attrName = order.Key;
                    VisitAttributeName(projectionName, attrName, entity, args.Alias);
                }
            }
        }

        private string _whereEntity;
        private string _whereAlias;

        /// <summary>
        /// Inside a where clause, each variable token is taken as an attribute path of the query
        /// entity.
        /// </summary>
        protected override void VisitExpressionVar(string projectionName, JToken token)
        {
            base.VisitExpressionVar(projectionName, token);

            if (_whereEntity != null)
            {
                var attrName = (string)token;
                VisitAttributeName(projectionName, attrName, _whereEntity, _whereAlias);
            }
        }

        /// <summary>
        /// Strips the query alias prefix, then follows two-part paths only, through a reference.
        /// Example: with alias "o", the path "o.Customer.Name" becomes "Customer.Name", and the
        /// target of reference "Customer" on the entity is added. A one-part "Name" or a three-part
        /// path adds nothing.
        /// </summary>
        private void VisitAttributeName(string projectionName, string attributeName, string entity, string alias)
        {
            if (attributeName != null && entity != null)
            {
                alias = alias != null ? alias + "." : null;
                if (alias != null && attributeName.StartsWith(alias))
                {
                    attributeName = attributeName.Substring(alias.Length);
                }
                var nameParts = attributeName.Split(new char[] { '.' });
                if (nameParts != null && nameParts.Length == 2)
                {
                    var reference = Metadata.FindReference(projectionName, entity, nameParts[0]);
                    VisitEntityName(reference?.Target);
                }
            }
        }

        /// <summary>
        /// Null or empty names, such as an unresolved reference target, are skipped.
        /// </summary>
        private void VisitEntityName(string entityName)
        {
            if (!string.IsNullOrEmpty(entityName))
            {
                _into.Add(entityName);
            }
        }
    }
}
