/*
 * Table classification bit flags; All combines App, System and Remote into 0x07 but leaves out
 * MetadataRefresh, and the later names alias App or System.
 */
using System;

namespace WelriVio.Database
{
   [Flags]
   public enum MetaTableClass
   {
      None = 0x00, App = 0x01, System = 0x02, Remote = 0x04,
      AppRemote = App | Remote, All = App | System | Remote,
      MetadataRefresh = 0x08,
      Table = App, Application = App, Normal = App, SystemTable = System, Other = System, Fifo = System
   }
}
