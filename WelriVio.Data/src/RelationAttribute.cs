using System;

namespace WelriVio.Data
{
   /// <summary>
   /// Represents the relation that a table has to another table. A relation can be either automatically generated in LINQ or a virtual relation
   /// that is defined in C#. A virtual relation should be submitted to the static <see cref="IVirtualModel"/> using function 
   /// <see cref="IVirtualModel.AddVirtualRelation"/>.
   /// </summary>
   [AttributeUsage( AttributeTargets.Class, AllowMultiple = true, Inherited = false )]
   public sealed class RelationAttribute : Attribute
   {
      /// <summary>
      /// The referenced row to map onto. Use eg. <c>typeof(Customer)</c> for a row class called 'Customer'.
      /// </summary>
      public Type ReferencedRowType { get; set; }

      /// <summary>
      /// A space separated list of column names forming the foreign key of the relation.
      /// The columns (without using the table name that it references) must be in the same order as they appear in the primary key of the referenced row.
      /// </summary>
      public String Columns { get; set; }

      /// <summary>
      /// A space separated list of column names referenced by the foreign key of the relation. Column names must not use the table name that it references.
      /// The columns must be in the same order as they appear in the foreign key of this relation.
      /// </summary>
      public String ReferencedColumns { get; set; }
   }
}
