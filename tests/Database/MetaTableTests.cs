/*
 * A table is built from the attribute-mapped WorkItemRow model with an extra null entry added to
 * its member list. The test then checks that key lookup, lookup of a member by property name, row
 * cloning and change detection still behave as they do on the mapped table.
 */
using System.Linq;
using WelriVio.Data;
using WelriVio.Database;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Database
{
    public class MetaTableTests
    {
        [Fact]
        public void ATableMadeWithANullMemberEntryWorksOnItsOtherMembers()
        {
            var source = new AttributeMappingSource(null, null, null).GetModel(typeof(WorkContext)).GetTable(typeof(WorkItemRow));
            var table = MetaTable.Create("work_item", null, MetaTableClass.Table, TableImplementation.Physical, source.Model, typeof(WorkItemRow),
                source.DataMembers.Concat(new IMetaDataMember[] { null }), source.Indexes, null, null);
            var item = new WorkItemRow { Code = "A1", Description = "Pump" };

            Assert.Equal(source.Key(KeyChoice.DefaultKey), table.Key(KeyChoice.DefaultKey));
            Assert.Equal("code", table.FindMemberByPropertyName("Code").ColumnName);
            var copy = (WorkItemRow)table.CloneRow(item);
            Assert.Equal("Pump", copy.Description);
            // A fresh clone compares as unmodified against the row it was copied from.
            Assert.False(table.IsModified(copy, item));
        }
    }
}
