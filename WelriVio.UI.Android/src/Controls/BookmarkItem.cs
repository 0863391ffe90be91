/*
 * A MenuItem that also carries an internal activity class and an int-to-bool callback.
 */
using System;
namespace WelriVio.UI.Controls
{
   public class BookmarkItem : MenuItem
   {
      internal Java.Lang.Class ActivityClass { get; set; }
      internal Func<int, bool> NavigationBackToFunc { get; set; }
      public BookmarkItem(string text, int? id = null) : base(text, id) { }
   }
}
