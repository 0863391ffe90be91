/*
 * Supplies two Android text hooks for the entry field handler: an action-mode callback that
 * removes cut and both paste items from the selection menu, and an input filter that lets an edit
 * through only when the whole resulting text still parses. The filter calls the owning handler's
 * ParseInput and TryParseText, so overrides of those decide what can be typed.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using WelriVio.Database;
using WelriVio.Localization;
using WelriVio.UI.Model;
using WelriVio.Utility;
using TextField = WelriVio.UI.Fields.TextField;

namespace WelriVio.UI.Fields
{
    partial class EntryFieldHandler
    {
        private class CopyOnlyActionModeCallBack : Java.Lang.Object, ActionMode.ICallback
        {
            public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
            {
                // Returning false leaves item clicks, such as Copy, to the default handling.
                return false;
            }

            public bool OnCreateActionMode(ActionMode mode, IMenu menu)
            {
                menu.RemoveItem(Android.Resource.Id.Cut);
                menu.RemoveItem(Android.Resource.Id.Paste);
                menu.RemoveItem(Android.Resource.Id.PasteAsPlainText);
                return true;
            }
            public void OnDestroyActionMode(ActionMode mode) { }
            public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                return true;
            }
        }

        private class EntryInputFilter : Java.Lang.Object, IInputFilter
        {
            private readonly EntryFieldHandler _handler;

            public EntryInputFilter(EntryFieldHandler handler)
            {
                _handler = handler;
            }

            /// <summary>
            /// Android passes the inserted slice source[start,end) that will replace
            /// dest[dstart,dend). Returning null accepts the slice as is, a string replaces it, and
            /// an empty string rejects the edit.
            /// </summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                try
                {
                    var textToFilter = source.ToString().Substring(start, end - start);
                    var newText = _handler.ParseInput(textToFilter);

                    newText = newText.RemoveEmoji();

                    var destText = dest.ToString();

                    // A non-empty range means a selection is being replaced, so it is cut out
                    // first; e.g. dest "abcd", dstart 1, dend 3, newText "X" gives "aXd".
                    if (dstart != dend)
                    {
                        destText = destText.Remove(dstart, dend - dstart);
                    }

                    destText = destText.Insert(dstart, newText);

                    // The whole candidate text is checked, so a slice that is valid alone but
                    // breaks the field is refused.
                    if (_handler.TryParseText(destText, out _))
                    {
                        // Null keeps the original slice when parsing and emoji removal changed
                        // nothing.
                        return textToFilter != newText
                            ? new Java.Lang.String(newText)
                            : null;
                    }
                }
                catch (Exception)
                {
                }

                // Reached when parsing fails or anything throws, and drops the insertion.
                return new Java.Lang.String(string.Empty);
            }
        }
    }
}
