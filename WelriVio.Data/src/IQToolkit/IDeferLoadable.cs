/*
 * Something that can be loaded later and reports whether it has been.
 */
using System.Linq.Expressions;

namespace IQToolkit
{
   /// <exclude/>
   interface IDeferLoadable
   {
	  bool IsLoaded { get; }
	  void Load();
   }
}
