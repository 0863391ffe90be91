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
		TextFlagAutoCorrect = 32768,
		TextFlagAutoComplete = 65536,
		TextFlagMultiLine = 131072,
		TextFlagImeMultiLine = 262144,
		TextFlagNoSuggestions = 524288,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationPersonName = 96,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		NumberVariationPassword = 16,
		DatetimeVariationDate = 16,
		DatetimeVariationTime = 32,
		MaskClass = 15,
		MaskVariation = 4080,
		MaskFlags = 16773120,
	}

	[Flags]
	public enum SpanTypes
	{
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
		InclusiveExclusive = 17,
		InclusiveInclusive = 18,
		Paragraph = 51,
		Composing = 256,
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
		Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
		int GetSpanStart(Java.Lang.Object tag);
		int GetSpanEnd(Java.Lang.Object tag);
		SpanTypes GetSpanFlags(Java.Lang.Object tag);
		int NextSpanTransition(int start, int limit, Java.Lang.Class type);
	}

	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
		void RemoveSpan(Java.Lang.Object what);
	}

	public interface IEditable : ISpannable
	{
		IEditable Append(Java.Lang.ICharSequence text);
		IEditable Append(string text);
		IEditable Append(char text);
		IEditable Insert(int where, Java.Lang.ICharSequence text);
		IEditable Insert(int where, string text);
		IEditable Delete(int st, int en);
		IEditable Replace(int st, int en, Java.Lang.ICharSequence text);
		IEditable Replace(int st, int en, string text);
		IEditable Replace(int st, int en, string source, int start, int end);
		void Clear();
		void ClearSpans();
		IInputFilter[] GetFilters();
		void SetFilters(IInputFilter[] filters);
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
		public Java.Lang.ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(Chars.ToString(start, end - start));
		public IEnumerator<char> GetEnumerator() => Chars.ToString().GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => Chars.ToString();

		public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) =>
			Spans.Where(s => s.start <= end && s.end >= start && (type == null || type.ManagedType.IsInstanceOfType(s.what))).Select(s => s.what).ToArray();

		public int GetSpanStart(Java.Lang.Object tag) => Spans.FirstOrDefault(s => s.what == tag).what == null ? -1 : Spans.First(s => s.what == tag).start;
		public int GetSpanEnd(Java.Lang.Object tag) => Spans.FirstOrDefault(s => s.what == tag).what == null ? -1 : Spans.First(s => s.what == tag).end;
		public SpanTypes GetSpanFlags(Java.Lang.Object tag) => Spans.FirstOrDefault(s => s.what == tag).flags;

		public int NextSpanTransition(int start, int limit, Java.Lang.Class type)
		{
			var next = limit;
			foreach (var s in Spans)
			{
				if (type != null && !type.ManagedType.IsInstanceOfType(s.what))
					continue;
				if (s.start > start && s.start < next) next = s.start;
				if (s.end > start && s.end < next) next = s.end;
			}
			return next;
		}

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
		public SpannableString(Java.Lang.ICharSequence source) : base(source) { }
		public static SpannableString ValueOf(Java.Lang.ICharSequence source) => new SpannableString(source);
	}

	public class SpannedString : SpannableString
	{
		public SpannedString(Java.Lang.ICharSequence source) : base(source) { }
	}

	/// <summary>Editable text; an EditText's text, whose edits go through the view's filters and watchers.</summary>
	public class SpannableStringBuilder : SpannedText, IEditable
	{
		private IInputFilter[] _filters = new IInputFilter[0];

		public SpannableStringBuilder() : base(null) { }
		public SpannableStringBuilder(string text) : base(new Java.Lang.String(text)) { }
		public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }

		internal Widget.TextView Owner { get; set; }

		public IEditable Append(Java.Lang.ICharSequence text) => Replace(Chars.Length, Chars.Length, text);
		public IEditable Append(string text) => Append(new Java.Lang.String(text));
		public IEditable Append(char text) => Append(text.ToString());
		public SpannableStringBuilder Append(Java.Lang.ICharSequence text, Java.Lang.Object what, SpanTypes flags)
		{
			var start = Chars.Length;
			Append(text);
			SetSpan(what, start, Chars.Length, flags);
			return this;
		}
		public IEditable Insert(int where, Java.Lang.ICharSequence text) => Replace(where, where, text);
		public IEditable Insert(int where, string text) => Insert(where, new Java.Lang.String(text));
		public IEditable Delete(int st, int en) => Replace(st, en, new Java.Lang.String(""));
		public IEditable Replace(int st, int en, string text) => Replace(st, en, new Java.Lang.String(text));
		public IEditable Replace(int st, int en, string source, int start, int end) => Replace(st, en, source.Substring(start, end - start));
		public void Clear() => Replace(0, Chars.Length, new Java.Lang.String(""));
		public void ClearSpans() => Spans.Clear();
		public IInputFilter[] GetFilters() => _filters;
		public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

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
		public static bool IsEmpty(Java.Lang.ICharSequence str) => str == null || str.Length() == 0;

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
			public static readonly TruncateAt Start = new TruncateAt("START");
			public static readonly TruncateAt Middle = new TruncateAt("MIDDLE");
			public static readonly TruncateAt End = new TruncateAt("END");
			private readonly string _name;
			private TruncateAt(string name) { _name = name; }
			public override string ToString() => _name;
		}
	}

	public class TextPaint : Graphics.Paint
	{
		public TextPaint() { }
		public TextPaint(Graphics.PaintFlags flags) : base(flags) { }
	}

	public abstract class Layout : Java.Lang.Object
	{
		public sealed class Alignment : Java.Lang.Object
		{
			public static readonly Alignment AlignCenter = new Alignment();
		}
	}

	/// <summary>HTML to text: tags are dropped, entities decoded, br/p/li become line breaks; unknown tags go to the tag handler.</summary>
	public static class Html
	{
		public const int FromHtmlModeLegacy = 0;

		public interface ITagHandler : IJavaObject
		{
			void HandleTag(bool opening, string tag, IEditable output, Org.Xml.Sax.IXMLReader xmlReader);
		}

		public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlModeLegacy, null, null);

		public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source, (int)flags, null, null);

		public static ISpanned FromHtml(string source, int flags) => FromHtml(source, flags, null, null);

		public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler) => FromHtml(source, FromHtmlModeLegacy, imageGetter, tagHandler);

		public static ISpanned FromHtml(string source, FromHtmlOptions flags, IImageGetter imageGetter, ITagHandler tagHandler) => FromHtml(source, (int)flags, imageGetter, tagHandler);

		public static ISpanned FromHtml(string source, int flags, IImageGetter imageGetter, ITagHandler tagHandler)
		{
			var output = new SpannableStringBuilder();
			var known = new HashSet<string> { "b", "strong", "i", "em", "u", "p", "div", "span", "font", "a", "small", "big", "sub", "sup", "h1", "h2", "h3", "h4", "h5", "h6", "html", "body", "head", "tt", "blockquote", "strike", "s", "del" };
			var i = 0;
			source = source ?? "";
			while (i < source.Length)
			{
				if (source[i] == '<')
				{
					var close = source.IndexOf('>', i);
					if (close < 0)
						break;
					var tag = source.Substring(i + 1, close - i - 1).Trim();
					var opening = !tag.StartsWith("/");
					var name = tag.TrimStart('/').Split(' ', '/')[0].ToLowerInvariant();
					if (name == "br")
						output.Append("\n");
					else if ((name == "p" || name == "div" || name.Length == 2 && name[0] == 'h' && char.IsDigit(name[1])) && output.Length() > 0 && !output.ToString().EndsWith("\n"))
						output.Append("\n");
					else if (!known.Contains(name) && name.Length > 0)
						tagHandler?.HandleTag(opening, name, output, null);
					i = close + 1;
					continue;
				}
				var amp = source.IndexOf('<', i);
				var text = amp < 0 ? source.Substring(i) : source.Substring(i, amp - i);
				output.Append(System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(text, @"\s+", " ")));
				i = amp < 0 ? source.Length : amp;
			}
			return output;
		}


		public interface IImageGetter : IJavaObject
		{
			Graphics.Drawables.Drawable GetDrawable(string source);
		}
	}

	[Flags]
	public enum FromHtmlOptions
	{
		ModeLegacy = 0,
		ModeCompact = 63,
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object { }

	public abstract class MetricAffectingSpan : CharacterStyle { }

	public class StyleSpan : MetricAffectingSpan
	{
		public StyleSpan(Graphics.TypefaceStyle style) { Style = style; }
		public Graphics.TypefaceStyle Style { get; }
	}

	public class TypefaceSpan : MetricAffectingSpan
	{
		public TypefaceSpan(string family) { Family = family; }
		public string Family { get; }
	}

	public class StrikethroughSpan : CharacterStyle { }

	public class UnderlineSpan : CharacterStyle { }

	public class ForegroundColorSpan : CharacterStyle
	{
		public ForegroundColorSpan(Graphics.Color color) { ForegroundColor = color; }
		public int ForegroundColor { get; }
	}

	public class BackgroundColorSpan : CharacterStyle
	{
		public BackgroundColorSpan(Graphics.Color color) { BackgroundColor = color; }
		public int BackgroundColor { get; }
	}

	public class RelativeSizeSpan : MetricAffectingSpan
	{
		public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
		public float SizeChange { get; }
	}

	public class BulletSpan : Java.Lang.Object
	{
		public BulletSpan() { }
		public BulletSpan(int gapWidth) { GapWidth = gapWidth; }
		public BulletSpan(int gapWidth, Graphics.Color color) { GapWidth = gapWidth; }
		public int GapWidth { get; }
		public int GetLeadingMargin(bool first) => 2 * 3 + GapWidth;
	}

	public class LeadingMarginSpanStandard : Java.Lang.Object
	{
		public LeadingMarginSpanStandard(int every) { First = Rest = every; }
		public LeadingMarginSpanStandard(int first, int rest) { First = first; Rest = rest; }
		public int First { get; }
		public int Rest { get; }
	}

	public class AlignmentSpanStandard : Java.Lang.Object
	{
		public AlignmentSpanStandard(Layout.Alignment align) { Alignment = align; }
		public Layout.Alignment Alignment { get; }
	}

	public abstract class ClickableSpan : CharacterStyle
	{
		public abstract void OnClick(Views.View widget);
	}

	public class URLSpan : ClickableSpan
	{
		public URLSpan(string url) { URL = url; }
		public string URL { get; }
		public override void OnClick(Views.View widget) => StandIn.Device.ExternalIntents.Add(new Content.Intent(Content.Intent.ActionView, Net.Uri.Parse(URL)));
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod : IJavaObject { }

	public interface ITransformationMethod : IJavaObject { }

	public interface IKeyListener : IJavaObject
	{
		InputTypes InputType { get; }
	}

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}

	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new ScrollingMovementMethod();
	}

	public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
	}

	public class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
	}

	public class DigitsKeyListener : Java.Lang.Object, IKeyListener, IInputFilter
	{
		private readonly string _accepted;

		private DigitsKeyListener(string accepted) { _accepted = accepted; }

		public InputTypes InputType => InputTypes.ClassNumber;

		public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);

		public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener("0123456789" + (sign ? "-+" : "") + (@decimal ? "." : ""));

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
		public static bool Is24HourFormat(Content.Context context) => true;
	}

	public static class DateUtils
	{
	}
}

namespace Android.Text.Util
{
	[Flags]
	public enum MatchOptions
	{
		None = 0,
		WebUrls = 1,
		EmailAddresses = 2,
		PhoneNumbers = 4,
		MapAddresses = 8,
		All = 15,
	}

	public static class Linkify
	{
		public static bool AddLinks(Widget.TextView text, MatchOptions mask)
		{
			text.AutoLinkMask = mask;
			return true;
		}
	}
}
