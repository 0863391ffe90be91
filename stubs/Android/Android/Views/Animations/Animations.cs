// Stand-in for Android.Views.Animations: view animations end at once (their listeners are told start and end on the UI queue).
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views.Animations
{
	public enum Dimension
	{
		Absolute = 0,
		RelativeToSelf = 1,
		RelativeToParent = 2,
	}

	public enum RepeatMode
	{
		Restart = 1,
		Reverse = 2,
	}

	public interface IInterpolator : global::Android.Animation.ITimeInterpolator { }

	public class Animation : Java.Lang.Object
	{
		public const int Infinite = -1;
		private IAnimationListener _listener;

		public Animation() { }
		protected Animation(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

		public long Duration { get; set; }
		public int RepeatCount { get; set; }
		public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
		public bool FillAfter { get; set; }
		public bool HasStarted { get; private set; }
		public bool HasEnded { get; private set; }
		public void SetAnimationListener(IAnimationListener listener) => _listener = listener;
		public void Cancel() => HasEnded = true;
		public void Reset() { HasStarted = false; HasEnded = false; }
		public void Start() { }

		internal void RunTo(View view)
		{
			Device.Loop.Post(() =>
			{
				HasStarted = true;
				_listener?.OnAnimationStart(this);
				AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
				if (RepeatCount == Infinite)
					return;
				HasEnded = true;
				_listener?.OnAnimationEnd(this);
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			}, TimeSpan.Zero, this);
		}

		public interface IAnimationListener : IJavaObject
		{
			void OnAnimationStart(Animation animation);
			void OnAnimationEnd(Animation animation);
			void OnAnimationRepeat(Animation animation);
		}

		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}

		public class AnimationRepeatEventArgs : EventArgs
		{
			public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
			public Animation Animation { get; }
		}
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation(float fromAlpha, float toAlpha) { }
	}

	public class ScaleAnimation : Animation
	{
		public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
		public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
	}

	public class RotateAnimation : Animation
	{
		public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	public static class AnimationUtils
	{
		/// <summary>An animation resource; the stand-in needs no file for it (it ends at once, or repeats for ever if its name says rotate).</summary>
		public static Animation LoadAnimation(Context context, int id) => new Animation { RepeatCount = (ResourceTable.NameOf("anim", id) ?? "").Contains("rotate") ? Animation.Infinite : 0 };
	}

	public class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => input;
	}

	public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2 + 0.5);
	}

	public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
	{
		public DecelerateInterpolator() { }
		public DecelerateInterpolator(float factor) { }
		public float GetInterpolation(float input) => 1 - (1 - input) * (1 - input);
	}

	public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => input * input;
	}
}
