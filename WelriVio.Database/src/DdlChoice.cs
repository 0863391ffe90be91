/*
 * Bit flags selecting schema script steps, combinable with bitwise OR. CreateScript sets every
 * single-bit step except CreateSequences and CreateConstraints, giving 0x1F in total.
 */
using System;

namespace WelriVio.Database
{
   [Flags]
   public enum DdlChoice
   {
      None = 0x00,
      DropTable = 0x01,
      CreateTable = 0x02,
      PrimaryIndex = 0x04,
      InsertData = 0x08,
      OtherIndex = 0x10,
      CreateSequences = 0x20,
      CreateConstraints = 0x40,
      DropTables = DropTable,
      CreateTables = CreateTable,
      CreateIndexes = PrimaryIndex | OtherIndex,
      CreateScript = DropTable | CreateTable | PrimaryIndex | InsertData | OtherIndex,
   }
}
