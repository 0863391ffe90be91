/*
 * Row type for fnd$doc_issue. The constructor passes the table name to RemoteRow and sets
 * EntitySetName to DocIssues.
 */
using System.ComponentModel.DataAnnotations;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Database;

namespace WelriVio.AppData.Model
{
    public partial class DocIssue : RemoteRow
    {
        public const string DbTableName = "fnd$doc_issue";
        public DocIssue() : base(DbTableName)
        {
            EntitySetName = "DocIssues";
        }

    }
}
