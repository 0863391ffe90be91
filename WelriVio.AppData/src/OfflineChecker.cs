/*
 * Decides, while the app is offline, whether showing or running something would fail. Each public
 * WillFailAsOffline overload returns false at once when the online data handler reports online.
 * Otherwise it collects entity names from a data source, command groups, element contents, a
 * single command or a tree, and returns true as soon as EntityFinder reports that a function or
 * command needs an online call. The gathered names then go through the entity-name overload, which
 * fails on the first entity that has the NoSyncOffline policy or whose cache the cache preparer
 * says is not ready. The gather helpers all fill one HashSet passed down to them, so a duplicate
 * name is checked only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.AppData.Cache;
using WelriVio.AppData.Online;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.AppData
{
    public sealed class OfflineChecker : IOfflineChecker
    {
        readonly IMetadata _metadata;
        readonly IOnlineDataHandler _onlineDataHandler;
        readonly ICachePreparer _cachePreparer;

        public OfflineChecker(IMetadata metadata, IOnlineDataHandler onlineDataHandler, ICachePreparer cachePreparer)
        {
            _metadata = metadata;
            _onlineDataHandler = onlineDataHandler;
            _cachePreparer = cachePreparer;
        }

        /// <summary>
        /// The data source is gathered first, then the commands, then the elements. The first of
        /// these that needs an online call ends the check with true before any cache is queried.
        /// Null command groups or element contents add nothing.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> WillFailAsOffline(EntityDataSource dataSource, IEnumerable<CpiCommandGroup> commandGroups, IEnumerable<CpiElementContent> elementsContent)
        {
            if (_onlineDataHandler.IsOnline)
            {
                return false;
            }

            HashSet<string> entities = new HashSet<string>();

            GatherEntitiesFromDataSource(dataSource, entities, out var usedOnlineCall);
            if (usedOnlineCall)
            {
                return true;
            }

            GatherEntitiesFromCommands(dataSource.ProjectionName, commandGroups, entities, out usedOnlineCall);
            if (usedOnlineCall)
            {
                return true;
            }

            GatherEntitiesFromElements(dataSource, elementsContent, entities, out usedOnlineCall);
            if (usedOnlineCall)
            {
                return true;
            }

            // Reached only when no online call was found, so the gathered names alone decide the
            // result.
            return await WillFailAsOffline(dataSource.ProjectionName, entities);
        }

        /// <summary>
        /// Adds the data source's own entity and, for a function data source, every entity
        /// EntityFinder finds in that function. A null data source adds nothing and reports no
        /// online call.
        /// </summary>
        void GatherEntitiesFromDataSource(EntityDataSource dataSource, HashSet<string> into, out bool usedOnlineCall)
        {
            usedOnlineCall = false;
            if (dataSource != null)
            {
                into.Add(dataSource.EntityName);
                if (dataSource is FunctionDataSource functionDataSource)
                {
                    foreach (string entityName in EntityFinder.FindInFunction(_metadata, dataSource.ProjectionName, functionDataSource.FunctionName, out usedOnlineCall))
                    {
                        into.Add(entityName);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every element, even after one has needed an online call, so all entities are still
        /// collected. The flag is true if any element needed an online call.
        /// </summary>
        void GatherEntitiesFromElements(EntityDataSource dataSource, IEnumerable<CpiElementContent> elementsContent, HashSet<string> into, out bool usedOnlineCall)
        {
            usedOnlineCall = false;
            if (elementsContent != null)
            {
                foreach (CpiElementContent elementContent in elementsContent)
                {
                    GatherEntitiesFromElement(dataSource, elementContent, into, out bool usedOnlineCallTmp);
                    if (usedOnlineCallTmp)
                    {
                        usedOnlineCall = true;
                    }
                }
            }
        }

        void GatherEntitiesFromElement(EntityDataSource dataSource, CpiElementContent elementContent, HashSet<string> into, out bool usedOnlineCall)
        {
            usedOnlineCall = false;
            if (elementContent.Arrange != null)
            {
                // Nested arranged elements are handled first. An online call found in a child
                // is kept even when this element has its own function.
                GatherEntitiesFromElements(dataSource, elementContent.Arrange, into, out usedOnlineCall);
            }

            // The element's entity comes from the first of these that applies: its data source
            // function's return type, the entity of its entity set, or the page data source's
            // entity.
            string entityName = null;
            if (!string.IsNullOrEmpty(elementContent.DatasourceFunction))
            {
                bool usedOnlineCallFn;
                foreach (string entity in EntityFinder.FindInFunction(_metadata, dataSource.ProjectionName, elementContent.DatasourceFunction, out usedOnlineCallFn))
                {
                    into.Add(entity);
                }

                if (usedOnlineCallFn)
                {
                    usedOnlineCall = true;
                }

                CpiFunction function = _metadata.FindFunction(dataSource.ProjectionName, elementContent.DatasourceFunction);
                // Only a Collection or Entity return type names an entity in SubType. For example,
                // a function returning a collection of X makes X the element's entity, while a
                // scalar return leaves entityName null, so only the function's own entities are
                // added.
                if (function?.ReturnType != null)
                {
                    if (function.ReturnType.DataType == CpiDataType.Collection
                        || function.ReturnType.DataType == CpiDataType.Entity)
                    {
                        entityName = function.ReturnType.SubType;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(elementContent.DatasourceEntitySet))
            {
                // An entity set that metadata cannot resolve leaves entityName null, so this
                // element adds no entity of its own.
                entityName = _metadata.FindContains(dataSource.ProjectionName, elementContent.DatasourceEntitySet)?.Entity;
            }
            else
            {
                entityName = dataSource?.EntityName;
            }

            if (entityName != null)
            {
                // A bound element shows an array of the entity, so the array's target entity is
                // added in place of the entity itself. When metadata has no such array, nothing is
                // added for this element.
                if (elementContent.Binding?.Property != null)
                {
                    CpiArray array = _metadata.FindArray(dataSource.ProjectionName, entityName, elementContent.Binding.Property);
                    if (array != null)
                    {
                        into.Add(array.Target);
                        return;
                    }
                }
                else
                {
                    into.Add(entityName);
                }
            }
        }

        /// <summary>
        /// Command names that metadata cannot find are skipped, and a null group list or a group
        /// with no names adds nothing. Every command is walked even after one needs an online call.
        /// </summary>
        void GatherEntitiesFromCommands(string projectionName, IEnumerable<CpiCommandGroup> commandGroups, HashSet<string> into, out bool usedOnlineCall)
        {
            usedOnlineCall = false;
            if (commandGroups == null)
            {
                return;
            }

            foreach (CpiCommandGroup group in commandGroups)
            {
                if (group.CommandNames != null)
                {
                    foreach (string commandName in group.CommandNames)
                    {
                        CpiCommand command = _metadata.FindCommand(projectionName, commandName);
                        if (command != null)
                        {
                            bool usedOnlineCallTmp;
                            foreach (string entity in EntityFinder.FindInCommand(_metadata, projectionName, command, out usedOnlineCallTmp))
                            {
                                into.Add(entity);
                            }

                            if (usedOnlineCallTmp)
                            {
                                usedOnlineCall = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same check for a single command. Its entities come from EntityFinder, and an
        /// online call found there fails the check before any cache is queried.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> WillFailAsOffline(string projectionName, CpiCommand command)
        {
            if (_onlineDataHandler.IsOnline)
            {
                return false;
            }

            HashSet<string> entityNames = new HashSet<string>();

            string[] commandEntityNames = EntityFinder.FindInCommand(_metadata, projectionName, command, out bool usedOnlineCall);
            if (usedOnlineCall)
            {
                return true;
            }
            foreach (string name in commandEntityNames)
            {
                entityNames.Add(name);
            }

            return await WillFailAsOffline(projectionName, entityNames);
        }

        /// <summary>
        /// Entities are checked in enumeration order, and the first failing one ends the loop. The
        /// sync policy is checked before the cache, so a NoSyncOffline entity never waits on the
        /// cache preparer. An empty set means nothing can fail, so the result is false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> WillFailAsOffline(string projectionName, IEnumerable<string> entityNames)
        {
            if (_onlineDataHandler.IsOnline)
            {
                return false;
            }

            foreach (string entityName in entityNames)
            {
                if (_metadata.GetEntitySyncPolicy(entityName) == EntitySyncPolicy.NoSyncOffline)
                {
                    return true;
                }

                if (!await _cachePreparer.IsCacheReadyAsync(projectionName, entityName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null tree throws even when online, because that check comes first. Without a given
        /// root node, the tree's node flagged Root is used. When there is no such node, or no nodes
        /// at all, the result is false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> WillFailAsOffline(string projectionName, CpiTree tree, CpiTreeNode rootNode)
        {
            if (tree == null)
            {
                throw new ArgumentNullException("tree");
            }

            if (_onlineDataHandler.IsOnline || tree.Nodes == null)
            {
                return false;
            }

            if (rootNode == null)
            {
                rootNode = tree.Nodes.Select(x => x.Node).FirstOrDefault(x => x?.Root ?? false);
            }

            if (rootNode == null)
            {
                return false;
            }

            HashSet<string> entities = new HashSet<string>();
            HashSet<string> checkedNodes = new HashSet<string>();

            // A root with no entity gathers nothing, which leaves an empty set and a false result.
            if (rootNode.Entity != null)
            {
                entities.Add(rootNode.Entity);
                GatherEntities(projectionName, tree, rootNode.Entity, rootNode, entities, checkedNodes);
            }

            return await WillFailAsOffline(projectionName, entities);
        }

        /// <summary>
        /// Recursively follows the connections from node. baseEntity is the entity whose arrays the
        /// connections' bind names are looked up on, and it falls back to the node's own entity
        /// only when null.
        /// </summary>
        void GatherEntities(string projectionName, CpiTree tree, string baseEntity, CpiTreeNode node,
            HashSet<string> entities, HashSet<string> checkedNodes)
        {
            // Nodes are tracked by name, so a cycle of connections ends. A node reached again by
            // another path is not walked again, even if the base entity differs.
            if (checkedNodes.Contains(node.Name))
            {
                return;
            }
            checkedNodes.Add(node.Name);

            if(node.Entity != null)
            {
                entities.Add(node.Entity);
            }

            if (node.Connections != null)
            {
                foreach (CpiTreeConnection connection in node.Connections.Select(x => x.Connection).Where(x => x != null))
                {
                    // Each connection starts again from the base entity, so one connection's array
                    // does not carry into the next.
                    string currEntity = baseEntity ?? node.Entity;
                    if (connection?.Binding?.BindName != null)
                    {
                        // A bind name that names an array adds the array's target and makes that
                        // target the base entity for the connected node. For example, root entity
                        // A with an array targeting B makes B the base for the child.
                        CpiArray array = _metadata.FindArray(projectionName, currEntity, connection.Binding.BindName);
                        if (array != null)
                        {
                            entities.Add(array.Target);
                            currEntity = array.Target;
                        }
                    }
                    if (connection?.Binding?.Property != null)
                    {
                        // The binding property names the child node. A name that matches no node
                        // ends that branch.
                        CpiTreeNode subnode = tree.Nodes.Select(x => x.Node).FirstOrDefault(x => x?.Name == connection.Binding.Property);
                        if (subnode != null)
                        {
                            GatherEntities(projectionName, tree, currEntity, subnode, entities, checkedNodes);
                        }
                    }
                }
            }
        }
    }
}
