// Stand-in for Android.Text: input types, editable text with spans, input filters and text watchers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Runtime;

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextFlagCapCharacters = 4096,
		TextFlagCapWords = 8192,
		TextFlagCapSentences = 16384,
		TextFlagMultiLine = 131072,
		TextFlagNoSuggestions = 524288,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		NumberVariationPassword = 16,
		DatetimeVariationDate = 16,
		DatetimeVariationTime = 32,
	}

	[Flags]
	public enum SpanTypes
	{
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
		Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
		int GetSpanStart(Java.Lang.Object tag);
		int GetSpanEnd(Java.Lang.Object tag);
		SpanTypes GetSpanFlags(Java.Lang.Object tag);
	}

	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
	}

	public interface IEditable : ISpannable
	{
		IEditable Replace(int st, int en, string source, int start, int end);
	}

	public interface INoCopySpan : IJavaObject { }

	/// <summary>Text with spans; the base of SpannableString and SpannableStringBuilder.</summary>
	public abstract class SpannedText : Java.Lang.Object, ISpannable
	{
		protected StringBuilder Chars;
		protected readonly List<(Java.Lang.Object what, int start, int end, SpanTypes flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

		protected SpannedText(Java.Lang.ICharSequence source)
		{
			Chars = new StringBuilder(source?.ToString() ?? "");
			if (source is SpannedText s)
				Spans.AddRange(s.Spans);
		}

		public int Length() => Chars.Length;
		public char CharAt(int index) => Chars[index];
		/// <summary>
		/// The new text carries no spans, unlike Android's SpannableString, which keeps the spans
		/// that fall in the range.
		/// </summary>
		public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(Chars.ToString(start, end - start));
		public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => Chars.ToString();

		/// <summary>
		/// A span that only touches the range at one end is returned here, whereas Android leaves
		/// it out when both the span and the range are non-empty.
		/// </summary>
		public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) =>
			Spans.Where(s => s.start <= end && s.end >= start && (type == null || type.ManagedType.IsInstanceOfType(s.what))).Select(s => s.what).ToArray();

		public int GetSpanStart(Java.Lang.Object tag) => Spans.FirstOrDefault(s => s.what == tag).what == null ? -1 : Spans.First(s => s.what == tag).start;
		public int GetSpanEnd(Java.Lang.Object tag) => Spans.FirstOrDefault(s => s.what == tag).what == null ? -1 : Spans.First(s => s.what == tag).end;
		public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Spans.FirstOrDefault(s => s.what == tag).flags;

		/// <summary>
		/// Out-of-range or reversed positions are stored as given, unlike Android, which throws
		/// IndexOutOfBoundsException.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			RemoveSpan(what);
			Spans.Add((what, start, end, flags));
		}

		public void RemoveSpan(Java.Lang.Object what) => Spans.RemoveAll(s => s.what == what);
	}

	public class SpannableString : SpannedText
	{
		public SpannableString(string source) : base(new Java.Lang.String(source)) { }
	}

	/// <summary>Editable text; an EditText's text, whose edits go through the view's filters and watchers.</summary>
	public class SpannableStringBuilder : SpannedText, IEditable
	{
		private IInputFilter[] _filters = new IInputFilter[0];

		public SpannableStringBuilder(string text) : base(new Java.Lang.String(text)) { }
		public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }

		internal Widget.TextView Owner { get; set; }

		public IEditable Replace(int st, int en, string text) => Replace(st, en, new Java.Lang.String(text));
		public IEditable Replace(int st, int en, string source, int start, int end) => Replace(st, en, source.Substring(start, end - start));

		public IEditable Replace(int st, int en, Java.Lang.ICharSequence text)
		{
			text = text ?? new Java.Lang.String("");
			foreach (var f in _filters)
				text = f.FilterFormatted(text, 0, text.Length(), this, st, en) ?? text;
			if (Owner != null)
				text = Owner.FilterEdit(text, 0, text.Length(), this, st, en) ?? text;
			var before = en - st;
			Owner?.RaiseBefore(this, st, before, text.Length());
			Chars.Remove(st, before);
			Chars.Insert(st, text.ToString());
			var delta = text.Length() - before;
			for (var i = 0; i < Spans.Count; i++)
			{
				var s = Spans[i];
				if (s.start >= en) s.start += delta;
				if (s.end >= en) s.end += delta;
				Spans[i] = s;
			}
			if (Owner != null)
			{
				Owner.SelectionStart = Owner.SelectionEnd = st + text.Length();
				Owner.RaiseChanged(this, st, before, text.Length());
				Owner.RaiseAfter();
			}
			return this;
		}
	}

	public interface IInputFilter : IJavaObject
	{
		Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	/// <summary>Keeps the text at most Max characters long.</summary>
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter(int max) { Max = max; }

		public int Max { get; }

		public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			// Unlike Android's LengthFilter, this never steps back to avoid cutting a surrogate
			// pair in two at the limit.
			var keep = Max - (dest.Length() - (dend - dstart));
			if (keep <= 0)
				return new Java.Lang.String("");
			if (keep >= end - start)
				return null;
			return source.SubSequenceFormatted(start, start + keep);
		}
	}

	/// <summary>Upper-cases what is typed.</summary>
	public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
	{
		public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			var s = source.ToString().Substring(start, end - start);
			// Upper-cases with the invariant culture and drops the source's spans, whereas
			// Android's AllCaps uses a locale and keeps them.
			var upper = s.ToUpperInvariant();
			return upper == s ? null : new Java.Lang.String(upper);
		}
	}

	public interface ITextWatcher : INoCopySpan
	{
		void AfterTextChanged(IEditable s);
		void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
		void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
		{
			Text = text;
			Start = start;
			BeforeCount = before;
			AfterCount = after;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
		public IEditable Editable { get; }
	}

	public static class TextUtils
	{
		public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);

		public static void GetChars(Java.Lang.ICharSequence s, int start, int end, char[] dest, int destoff)
		{
			for (var i = start; i < end; i++)
				dest[destoff + i - start] = s.CharAt(i);
		}

		public static void CopySpansFrom(ISpanned source, int start, int end, Java.Lang.Class kind, ISpannable dest, int destoff)
		{
			foreach (var span in source.GetSpans(start, end, kind))
				dest.SetSpan(span, Math.Max(0, source.GetSpanStart(span) - start) + destoff, Math.Min(end, source.GetSpanEnd(span)) - start + destoff, source.GetSpanFlags(span));
		}

		public sealed class TruncateAt : Java.Lang.Object
		{
			public static readonly TruncateAt End = new TruncateAt("END");
			private readonly string _name;
			private TruncateAt(string name) { _name = name; }
			public override string ToString() => _name;
		}
	}

	public class TextPaint : Graphics.Paint
	{
		public TextPaint() { }
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object { }
}

namespace Android.Text.Method
{
	public interface IKeyListener : IJavaObject
	{
	}

	public class DigitsKeyListener : Java.Lang.Object, IKeyListener, IInputFilter
	{
		private readonly string _accepted;

		private DigitsKeyListener(string accepted) { _accepted = accepted; }

		public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);

		public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			var s = source.ToString().Substring(start, end - start);
			var kept = new string(s.Where(c => _accepted.IndexOf(c) >= 0).ToArray());
			return kept == s ? null : new Java.Lang.String(kept);
		}
	}
}

namespace Android.Text.Format
{
	public static class DateFormat
	{
		/// <summary>
		/// Always 24-hour in this stub, unlike Android, which follows the user's setting or the
		/// locale.
		/// </summary>
		public static bool Is24HourFormat(Content.Context context) => true;
	}
}

namespace Android.Text.Util
{
	[Flags]
	public enum MatchOptions
	{
		None = 0,
		WebUrls = 1,
	}
}
