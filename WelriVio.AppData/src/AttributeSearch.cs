/*
 * Turns a free-text search over named attributes into one attribute expression that matches when
 * any of the attributes matches. Each attribute is resolved against the data source's metadata and
 * skipped if unknown or unsearchable. Otherwise it contributes either equality tests on
 * enumeration values or a contains-style Like, and all parts are ORed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.AppData.AttributeExpressions;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.AppData
{
    public class AttributeSearch
    {
        public IEnumerable<string> Attributes { get; }
        public string SearchTerm { get; }

        public AttributeSearch(IEnumerable<string> attributes, string searchTerm)
        {
            if(attributes == null)
                throw new ArgumentNullException(nameof(attributes));

            if(searchTerm == null)
                throw new ArgumentNullException(nameof(searchTerm));

            // Copying into an array fixes the attribute list, so later changes to the caller's
            // collection have no effect.
            Attributes = attributes.ToArray();
            SearchTerm = searchTerm;
        }

        internal AttributeExpression ToAttributeExpression(EntityDataSource dataSource)
        {
            AttributeExpression result = null;

            EntityInfo entityInfo = EntityInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName);

            foreach(var attName in Attributes)
            {
                var att = AttributePathInfo.Get(dataSource.Metadata, dataSource.ProjectionName, dataSource.EntityName, attName);
                if(att == null)
                    continue;

                if(!CanSearchOnAttribute(att, entityInfo))
                    continue;

                AttributeExpression attResult = null;

                // For enumerated strings the term is matched, ignoring case in the current
                // culture, against each display name, or the server value when there is none. The
                // query then compares the matching server values. With term "op" and a value
                // displayed "Open", that value's server value gets an equality test.
                if(att.Member.ColumnType == typeof(string) && att.Member.Enumeration != null)
                {
                    var matchedServerValues = att.Member.Enumeration.Values
                        .Where(x => (x.DisplayName ?? x.ServerValue).IndexOf(SearchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        .Select(x => x.ServerValue)
                        .ToArray();

                    foreach(string serverValue in matchedServerValues)
                    {
                        AttributeExpression exp = AttributeExpression.Compare(attName, AttributeCompareOperator.Equals, serverValue);
                        attResult = (attResult == null) ? exp : AttributeExpression.Or(attResult, exp);
                    }
                }
                else
                {
                    attResult = AttributeExpression.Like(attName, "%" + SearchTerm + "%");
                }

                // An enumeration with no matching values yields null and adds nothing. If no
                // attribute contributes, the whole method returns null.
                if(attResult != null)
                    result = (result == null) ? attResult : AttributeExpression.Or(result, attResult);
            }

            return result;
        }

        private static bool CanSearchOnAttribute(AttributePathInfo attribute, EntityInfo entityInfo)
        {
            if(attribute.Member.ColumnType == typeof(byte[]))
                return false;

            // Nullable date-time attributes are excluded only on entities whose sync policy is
            // Removed; byte arrays are excluded for every entity.
            if(entityInfo != null && entityInfo.SyncPolicy == EntitySyncPolicy.Removed && attribute.Member.ColumnType == typeof(DateTime?))
                return false;

            return true;
        }
    }
}
