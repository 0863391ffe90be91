// Stand-in for Android.Widget compound buttons (CheckBox, RadioButton, Switch...), RadioGroup, images and progress views.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface ICheckable : IJavaObject
	{
		bool Checked { get; set; }
	}

	public abstract class CompoundButton : Button, ICheckable
	{
		private bool _checked;
		private bool _broadcasting;
		private IOnCheckedChangeListener _listener;

		protected CompoundButton(Context context) : base(context) { }
		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		internal event Action<CompoundButton, bool> CheckedChangedInternal;

		public virtual bool Checked
		{
			get => _checked;
			set
			{
				if (_checked == value)
					return;
				_checked = value;
				if (_broadcasting)
					return;
				_broadcasting = true;
				try
				{
					_listener?.OnCheckedChanged(this, value);
					CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
					CheckedChangedInternal?.Invoke(this, value);
				}
				finally
				{
					_broadcasting = false;
				}
			}
		}

		public virtual void Toggle() => Checked = !Checked;

		public override bool PerformClick()
		{
			// A disabled button is neither toggled nor clicked in this stub and returns false;
			// Android's performClick toggles regardless of the enabled state.
			if (!Enabled)
				return false;
			Toggle();
			base.PerformClick();
			return true;
		}

		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
	}

	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public override void Toggle()
		{
			if (!Checked)
				base.Toggle();
		}
	}

	public class CheckedTextView : TextView, ICheckable
	{
		public CheckedTextView(Context context) : base(context) { }
		public CheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
		public bool Checked { get; set; }
	}

	/// <summary>Keeps one of its RadioButton children checked.</summary>
	public class RadioGroup : LinearLayout
	{
		private int _checkedId = NoId;
		private IOnCheckedChangeListener _listener;

		public RadioGroup(Context context) : base(context) { }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public int CheckedRadioButtonId => _checkedId;

		public override void OnViewAdded(View child)
		{
			base.OnViewAdded(child);
			if (child is RadioButton rb)
			{
				if (rb.Id == NoId)
					rb.Id = GenerateViewId();
				rb.CheckedChangedInternal += ChildChecked;
				if (rb.Checked)
					ChildChecked(rb, true);
			}
		}

		public override void OnViewRemoved(View child)
		{
			base.OnViewRemoved(child);
			if (child is RadioButton rb)
				rb.CheckedChangedInternal -= ChildChecked;
		}

		private void ChildChecked(CompoundButton button, bool isChecked)
		{
			if (!isChecked)
				return;
			foreach (var c in Children)
				if (c is RadioButton other && other != button && other.Checked)
					other.Checked = false;
			SetCheckedId(button.Id);
		}

		private void SetCheckedId(int id)
		{
			if (_checkedId == id)
				return;
			_checkedId = id;
			_listener?.OnCheckedChanged(this, id);
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
		}

		public void Check(int id)
		{
			if (id == NoId)
			{
				ClearCheck();
				return;
			}
			if (FindViewById(id) is RadioButton rb)
				rb.Checked = true;
		}

		public void ClearCheck()
		{
			foreach (var c in Children)
				if (c is RadioButton rb)
					rb.Checked = false;
			SetCheckedId(NoId);
		}

		public interface IOnCheckedChangeListener : IJavaObject
		{
			void OnCheckedChanged(RadioGroup group, int checkedId);
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
			public int CheckedId { get; }
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		/// <summary>
		/// defStyleAttr and defStyleRes are ignored in this stub, unlike Android, which applies
		/// those styles.
		/// </summary>
		public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			if (attrs is XmlAttributeSet set && set.Has("src"))
				Drawable = LayoutBuilder.ResolveDrawable(set.Get("src"));
		}

		public Drawable Drawable { get; private set; }
		private ScaleType _scaleType = ScaleType.FitCenter;
		public void SetScaleType(ScaleType scaleType) => _scaleType = scaleType;
		public ColorFilter ColorFilter { get; private set; }

		public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;
		public virtual void SetImageResource(int resId) => Drawable = resId == 0 ? null : ResourceTable.Drawable(resId);
		public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
		public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);
		public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

		public enum ScaleType
		{
			FitCenter,
			CenterInside,
		}
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
			Clickable = true;
			Focusable = true;
		}

		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
			Focusable = true;
		}
	}

	public class ProgressBar : View
	{
		private int _progress;

		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// defStyleAttr is ignored in this stub, unlike Android, which applies that style.
		/// </summary>
		public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		public bool Indeterminate { get; set; }
		/// <summary>
		/// Lowering Max does not pull Progress down in this stub; Android's setMax clamps the
		/// current progress to the new maximum.
		/// </summary>
		public int Max { get; set; } = 100;
		public int Min { get; set; }

		public virtual int Progress
		{
			get => _progress;
			// Indeterminate is not checked here; Android ignores progress changes while the bar is
			// indeterminate.
			set
			{
				var v = Math.Max(Min, Math.Min(Max, value));
				if (v == _progress)
					return;
				_progress = v;
				OnProgressChanged(v, false);
			}
		}

		internal virtual void OnProgressChanged(int progress, bool fromUser) { }

		public Drawable ProgressDrawable { get; set; }
	}

	public class SeekBar : ProgressBar
	{
		private IOnSeekBarChangeListener _listener;

		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
		public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

		/// <summary>The user drags the thumb to <paramref name="progress"/> (the host's "pick").</summary>
		internal void Drag(int progress)
		{
			_listener?.OnStartTrackingTouch(this);
			StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
			_fromUser = true;
			Progress = progress;
			_fromUser = false;
			_listener?.OnStopTrackingTouch(this);
			StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
		}

		private bool _fromUser;

		internal override void OnProgressChanged(int progress, bool fromUser)
		{
			_listener?.OnProgressChanged(this, progress, _fromUser);
			ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, _fromUser));
		}

		public interface IOnSeekBarChangeListener : IJavaObject
		{
			void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
			void OnStartTrackingTouch(SeekBar seekBar);
			void OnStopTrackingTouch(SeekBar seekBar);
		}

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public class StartTrackingTouchEventArgs : EventArgs
		{
			public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
			public SeekBar SeekBar { get; }
		}

		public class StopTrackingTouchEventArgs : EventArgs
		{
			public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
			public SeekBar SeekBar { get; }
		}
	}
}
