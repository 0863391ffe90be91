/*
 * Maps fnd$ignore_message_in. A row with a matching three-part key makes DataChangeMessageIn skip
 * one entry and then delete the row.
 */
using WelriVio.Data;
using WelriVio.Database;
using System;

namespace WelriVio.AppData.Messages
{
   [Table(Name = "fnd$ignore_message_in", Class = MetaTableClass.Other)]
   public class IgnoreMessageIn
   {
      [Column(PrimaryKey = true)]
      public string TableName { get; set; }

      [Column(PrimaryKey = true)]
      public String ObjKey { get; set; }

      [Column(PrimaryKey = true)]
      public String ObjVersion { get; set; }
   }
}
