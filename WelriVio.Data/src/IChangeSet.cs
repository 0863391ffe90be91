/*
 * Three sequences of objects that a change set holds: deletes, inserts and updates.
 */
using System.Collections.Generic;

namespace WelriVio.Data
{
   public interface IChangeSet
   {
      IEnumerable<object> Deletes { get; }
	  IEnumerable<object> Inserts { get; }
      IEnumerable<object> Updates { get; }
   }
}
