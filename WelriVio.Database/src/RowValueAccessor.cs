/*
 * Reads and writes member values on a row object, and can limit reads to a set of found members.
 */
using System;

namespace WelriVio.Database
{
    public class RowValueAccessor : IAccessValue
    {
        /// <summary>
        /// A null value here means every member counts as found.
        /// </summary>
        private System.Collections.Generic.IEnumerable<IMetaDataMember> m_found;

        public RowValueAccessor()
        {
            m_found = null;
        }

        public bool GetValue(IMetaDataMember member, object row, out object value)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            // A member outside a non-null found set yields false with a null value, rather than
            // throwing.
            if (m_found == null || System.Linq.Enumerable.Contains(m_found, member))
            {
                value = member.GetValue(row);
                return true;
            }
            value = null;
            return false;
        }

        public bool AlwaysFound => m_found == null;
        public bool ReadOnly => false;

        /// <summary>
        /// Writes ignore the found set.
        /// </summary>
        public void SetValue(IMetaDataMember member, object row, object value)
        {
            if (member == null)
                throw new ArgumentNullException(nameof(member));
            if (row == null)
                throw new ArgumentNullException(nameof(row));

            member.SetValue(row, value);
        }

        /// <summary>
        /// Passing null restores the all-found mode that AlwaysFound reports.
        /// </summary>
        public void SetFoundMembers(System.Collections.Generic.IEnumerable<IMetaDataMember> members)
        {
            m_found = members;
        }
    }
}
