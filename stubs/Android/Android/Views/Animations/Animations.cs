// Stand-in for Android.Views.Animations: view animations end at once (their listeners are told start and end on the UI queue).
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views.Animations
{
	public enum Dimension
	{
		RelativeToParent = 2,
	}

	public enum RepeatMode
	{
		Restart = 1,
		Reverse = 2,
	}

	public class Animation : Java.Lang.Object
	{
		public const int Infinite = -1;
		private IAnimationListener _listener;

		public Animation() { }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		public long Duration { get; set; }
		public int RepeatCount { get; set; }
		public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
		public bool FillAfter { get; set; }
		public bool HasStarted { get; private set; }
		public bool HasEnded { get; private set; }

		/// <summary>
		/// Duration, RepeatMode and any finite RepeatCount change nothing here, whereas Android
		/// plays the animation over Duration and repeats it RepeatCount times.
		/// </summary>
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
	}

	public class AlphaAnimation : Animation
	{
		/// <summary>
		/// The alpha values are ignored, so nothing is drawn faded, as Android would draw it while
		/// the animation runs.
		/// </summary>
		public AlphaAnimation(float fromAlpha, float toAlpha) { }
	}

	public class ScaleAnimation : Animation
	{
		/// <summary>
		/// Scale and pivot arguments are ignored, whereas Android draws the view scaled while the
		/// animation runs.
		/// </summary>
		public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	public static class AnimationUtils
	{
		/// <summary>An animation resource; the stand-in needs no file for it (it ends at once, or repeats for ever if its name says rotate).</summary>
		public static Animation LoadAnimation(Context context, int id) => new Animation { RepeatCount = (ResourceTable.NameOf("anim", id) ?? "").Contains("rotate") ? Animation.Infinite : 0 };
	}
}
