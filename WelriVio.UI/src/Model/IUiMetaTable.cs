/*
 * Table metadata with a display name, the default group name, and its data members.
 */
using System.Collections.Generic;

namespace WelriVio.UI.Model
{
    /// <summary>
    /// IUiMetaTable interface
    /// </summary>
    public interface IUiMetaTable
    {
        string DisplayName { get; }
        IEnumerable<IUiMetaDataMember> DataMembers { get; }
    }
}
