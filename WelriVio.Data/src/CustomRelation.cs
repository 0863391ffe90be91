using System;
using WelriVio.Database;

namespace WelriVio.Data
{
    /// <summary>
    /// Provides information on an existing relation between two tables (entities).
    /// </summary>
    /// <remarks>The data is stored at the database.</remarks>
    /// <seealso cref="WelriVio.Database.ICustomRelation" />
	[Table(System = true, Name = "mobile_entity_dependency")]
    public class CustomRelation : ICustomRelation
    {
        /// <summary>
        /// This is the table name in the client metadata
        /// Gets or sets the entity.
        /// </summary>
        [Column(PrimaryKey = true)]
        public string Entity { get; set; }

        /// <summary>
        /// Gets or sets the referenced entity.
        /// </summary>
        [Column(PrimaryKey = true)]
        public string ReferencedEntity { get; set; }

        /// <summary>
        /// Gets or sets my columns.
        /// </summary>
        [Column(PrimaryKey = true)]
        public string MyColumns { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [Column(Mandatory = true)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the referenced columns.
        /// </summary>
        [Column]
        public string ReferencedColumns { get; set; }

        /// <summary>
        /// Determines if detail tables to be aggregated to reference the master.
        /// </summary>
        /// <value>
        /// <c>true</c> if aggregate detail in drill up; otherwise, <c>false</c>.
        /// </value>
        [Column]
        public bool? IsDependentDetail { get; set; }

        /// <summary>
        /// Gets or sets the name of the client table.
        /// </summary>
        /// <value>
        /// The name of the client table.
        /// </value>
        [Column]
        public string ClientTable { get; set; }

        /// <summary>
        /// Gets or sets the name of the referenced client table.
        /// </summary>
        /// <value>
        /// The name of the referenced client table.
        /// </value>
        [Column]
        public string ReferencedClientTable { get; set; }

        /// <summary>
        /// Gets or sets the name of the column names required when creating the relation including envrion tables
        /// </summary>
        /// <value>
        /// Column name of the environ table
        /// </value>
        [Column]
        public string ColumnNamesInKeyRef { get; set; }
        
        /// <summary>
        /// Type is stored as free text and parsed only when read through ICustomRelation.
        /// </summary>
        CustomRelationType ICustomRelation.Type
        {
            get
            {
                // Parsing is case-sensitive. Null, empty or unrecognised text falls back
                // explicitly to Reference rather than to the zero member, unlike
                // CustomField.MobileDataType. A numeric string such as "7" parses without the
                // fallback, even if no member has that value.
                if (!Enum.TryParse(Type, out CustomRelationType customRelationType))
                {
                    customRelationType = CustomRelationType.Reference;
                }
                return customRelationType;
            }
        }

    }
}
