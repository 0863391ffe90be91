/*
 * An Android input filter that lowercases typed or pasted text while keeping any spans on the
 * replaced range.
 */
using System;
using Android.Runtime;
using Android.Text;
using Java.Lang;
using Object = Java.Lang.Object;

namespace WelriVio.UI.Helpers
{
	public class InputFilterAllLowerCase : Object, IInputFilter
	{
		/// <summary>
		/// Returns null, which keeps the input unchanged, when every char in the range is
		/// lowercase; otherwise it lowercases the whole range. Digits and punctuation do not count
		/// as lowercase, so they trigger a copy that leaves them as they were.
		/// </summary>
		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			for (int i = start; i < end; i++)
			{
				if (!Character.IsLowerCase(source.CharAt(i)))
				{
					char[] v = new char[end - start];
					TextUtils.GetChars(source, start, end, v, 0);
					string s = new string(v).ToLower();

					if (source is ISpanned)
					{
						var sp = new SpannableString(s);
						TextUtils.CopySpansFrom((ISpanned)source, start, end, null, sp, 0);
						return sp;
					}
					else
					{
						return new Java.Lang.String(s);
					}
				}
			}
			return null;
		}
	}
}
