// Stand-in for Android.Widget.TextView/EditText/Button: text state, input filters and watchers, editor actions.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	/// <summary>
	/// Text views that keep their text, input filters, watchers and editor-action listener. SetText
	/// runs the filters in order, each on the previous filter's output. It then raises the before,
	/// changed and after notifications to the subclass hook, the watchers and the events. For an
	/// EditText or an editable buffer it stores an editable copy of the text.
	/// </summary>
	public class TextView : View
	{
		private Java.Lang.ICharSequence _text = new Java.Lang.String("");
		private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();
		private IInputFilter[] _filters = new IInputFilter[0];
		private IOnEditorActionListener _editorActionListener;
		private bool _settingText;

		public TextView(Context context) : base(context) { }

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			LayoutBuilder.ApplyTextAttributes(this, attrs);
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public virtual string Text
		{
			get => _text?.ToString() ?? "";
			set => SetText(new Java.Lang.String(value ?? ""), BufferType.Normal);
		}

		public IEditable EditableText => _text as IEditable;

		public void SetText(string text, BufferType type) => SetText(new Java.Lang.String(text ?? ""), type);

		public virtual void SetText(Java.Lang.ICharSequence text, BufferType type)
		{
			if (text == null)
				text = new Java.Lang.String("");
			if (_filters.Length > 0 && !_settingText)
				text = ApplyFilters(text, 0, text.Length(), new SpannableStringBuilder(""), 0, 0) ?? text;
			var before = _text;
			var oldLength = before?.Length() ?? 0;
			RaiseBefore(before, 0, oldLength, text.Length());
			var store = this is EditText || type == BufferType.Editable ? (Java.Lang.ICharSequence)new SpannableStringBuilder(text) : text;
			if (store is SpannableStringBuilder ssb)
				ssb.Owner = this;
			_text = store;
			RaiseChanged(_text, 0, oldLength, text.Length());
			RaiseAfter();
		}

		/// <summary>An edit of the editable text (typing): filters, then the watchers.</summary>
		internal Java.Lang.ICharSequence FilterEdit(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) =>
			_filters.Length == 0 ? null : ApplyFilters(source, start, end, dest, dstart, dend);

		private Java.Lang.ICharSequence ApplyFilters(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			Java.Lang.ICharSequence result = null;
			foreach (var f in _filters)
			{
				var r = f.FilterFormatted(result ?? source, 0, (result ?? source).Length(), dest, dstart, dend);
				if (r != null)
					result = r;
			}
			return result;
		}

		internal void RaiseBefore(Java.Lang.ICharSequence s, int start, int count, int after)
		{
			foreach (var w in _watchers.ToArray())
				w.BeforeTextChanged(s, start, count, after);
			BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(s, start, count, after));
		}

		internal void RaiseChanged(Java.Lang.ICharSequence s, int start, int before, int count)
		{
			OnTextChanged(s, start, before, count);
			foreach (var w in _watchers.ToArray())
				w.OnTextChanged(s, start, before, count);
			TextChanged?.Invoke(this, new TextChangedEventArgs(s, start, before, count));
		}

		internal void RaiseAfter()
		{
			var editable = _text as IEditable ?? new SpannableStringBuilder(_text);
			foreach (var w in _watchers.ToArray())
				w.AfterTextChanged(editable);
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
		}

		protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }

		public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);

		public void RemoveTextChangedListener(ITextWatcher watcher) => _watchers.Remove(watcher);

		public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

		public string Hint
		{
			get => HintFormatted?.ToString();
			set => HintFormatted = value == null ? null : new Java.Lang.String(value);
		}

		public Java.Lang.ICharSequence HintFormatted { get; set; }

		public string Error
		{
			get => ErrorFormatted?.ToString();
			set => ErrorFormatted = value == null ? null : new Java.Lang.String(value);
		}

		public Java.Lang.ICharSequence ErrorFormatted { get; set; }

		public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;
		public void SetRawInputType(InputTypes type) => InputType = type;
		public ImeAction ImeOptions { get; set; }
		public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
		public Typeface Typeface { get; set; }
		/// <summary>
		/// The style argument is ignored here, whereas Android derives a bold or italic face from
		/// it.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public float TextSize { get; set; } = 14 * Device.DisplayMetrics.ScaledDensity;
		public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Device.DisplayMetrics);
		public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);
		public int CurrentTextColor => TextColors.DefaultColor;
		public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
		public void SetTextColor(ColorStateList colors) => TextColors = colors;
		public ColorStateList HintTextColors { get; private set; }
		public void SetHintTextColor(Color color) => HintTextColors = ColorStateList.ValueOf(color);
		/// <summary>
		/// Does nothing in this stub, unlike Android, which applies the size, color and typeface of
		/// the text appearance style.
		/// </summary>
		public void SetTextAppearance(int resId) { }
		public void SetTextAppearance(Context context, int resId) { }
		public bool AllCaps { get; private set; }
		public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
		public int MaxLines { get; private set; } = int.MaxValue;
		public void SetMaxLines(int maxLines) => MaxLines = maxLines;
		/// <summary>
		/// Sets only the minimum height. Android's SetHeight fixes both the minimum and the maximum
		/// height.
		/// </summary>
		public void SetHeight(int pixels) => MinimumHeight = pixels;
		public bool IsSingleLine { get; private set; }
		/// <summary>
		/// Turning single line off leaves MaxLines at 1 here, while Android restores an unlimited
		/// line count.
		/// </summary>
		public void SetSingleLine(bool singleLine)
		{
			IsSingleLine = singleLine;
			if (singleLine)
				MaxLines = 1;
		}
		public PaintFlags PaintFlags { get; set; }
		public TextPaint Paint { get; } = new TextPaint();
		/// <summary>
		/// Line height is a fixed 1.2 times the text size here, not taken from font metrics as in
		/// Android.
		/// </summary>
		public int LineHeight => (int)(TextSize * 1.2f);
		public IKeyListener KeyListener { get; set; }
		public Text.Util.MatchOptions AutoLinkMask { get; set; }
		public bool TextIsSelectable { get; private set; }
		public void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;
		public int SelectionStart { get; internal set; }
		public int SelectionEnd { get; internal set; }
		public int CompoundDrawablePadding { get; set; }
		private Drawable[] _compound = new Drawable[4];
		public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) => _compound = new[] { left, top, right, bottom };
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(left, top, right, bottom);
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) => SetCompoundDrawables(Res(left), Res(top), Res(right), Res(bottom));
		public void SetCompoundDrawablesRelative(Drawable start, Drawable top, Drawable end, Drawable bottom) => SetCompoundDrawables(start, top, end, bottom);
		public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) => SetCompoundDrawables(start, top, end, bottom);
		private static Drawable Res(int id) => id == 0 ? null : ResourceTable.Drawable(id);

		/// <summary>The keyboard's action key (the host's "enter").</summary>
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			if (_editorActionListener != null && _editorActionListener.OnEditorAction(this, actionCode, null))
				return;
			if (EditorAction != null)
			{
				var args = new EditorActionEventArgs(false, actionCode, null);
				EditorAction(this, args);
				if (args.Handled)
					return;
			}
			// Only Done has a default here, which hides the keyboard. Android also moves focus for
			// Next and Previous.
			if (actionCode == ImeAction.Done)
				Device.KeyboardShown = false;
		}

		internal override (int width, int height) NaturalSize()
		{
			var lines = Text.Split('\n');
			var count = Math.Max(1, Math.Min(lines.Length, MaxLines));
			var widest = 0f;
			foreach (var line in lines)
				widest = Math.Max(widest, line.Length * TextSize * 0.55f);
			return ((int)widest + PaddingLeft + PaddingRight, count * LineHeight + PaddingTop + PaddingBottom);
		}

		public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;

		/// <summary>A Java enum, so bound as a class: null passes as the default.</summary>
		public sealed class BufferType : Java.Lang.Object
		{
			private BufferType() { }
			public static BufferType Normal { get; } = new BufferType();
			public static BufferType Editable { get; } = new BufferType();
		}

		public interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
			Focusable = true;
			FocusableInTouchMode = true;
			Clickable = true;
		}

		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Focusable = true;
			FocusableInTouchMode = true;
			Clickable = true;
		}

		/// <summary>
		/// There is no range check here. Android throws IndexOutOfBoundsException for an index
		/// beyond the text.
		/// </summary>
		public void SetSelection(int index)
		{
			SelectionStart = SelectionEnd = index;
		}

		public void SetSelection(int start, int stop)
		{
			SelectionStart = start;
			SelectionEnd = stop;
		}


		public override bool PerformClick()
		{
			RequestFocus();
			Device.KeyboardShown = true;
			return base.PerformClick();
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			Clickable = true;
			Focusable = true;
			// The theme's button background.
			Background = new StandIn.BlankDrawable("btn_default");
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
			Focusable = true;
			Background = new StandIn.BlankDrawable("btn_default");
		}
	}
}
