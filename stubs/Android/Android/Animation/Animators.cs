// Stand-in for Android.Animation: property animators set their end value when started; listeners are told start and end.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;
using Android.StandIn;

namespace Android.Animation
{
	public abstract class Animator : Java.Lang.Object
	{
		private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();

		public event EventHandler AnimationStart;
		public event EventHandler AnimationEnd;
		public event EventHandler AnimationCancel;

		public bool IsRunning { get; protected set; }
		public bool IsStarted { get; protected set; }

		/// <summary>
		/// This stub runs the whole animation inside Start: start listeners, one update, then end
		/// listeners, and IsRunning is never set. Android animates over the duration on later
		/// frames and reports the end afterwards.
		/// </summary>
		public virtual void Start()
		{
			IsStarted = true;
			foreach (var l in _listeners.ToArray())
				l.OnAnimationStart(this);
			AnimationStart?.Invoke(this, EventArgs.Empty);
			Apply();
			IsStarted = false;
			foreach (var l in _listeners.ToArray())
				l.OnAnimationEnd(this);
			AnimationEnd?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void Apply() { }

		public virtual void Cancel()
		{
			foreach (var l in _listeners.ToArray())
				l.OnAnimationCancel(this);
			AnimationCancel?.Invoke(this, EventArgs.Empty);
		}

		public interface IAnimatorListener : IJavaObject
		{
			void OnAnimationStart(Animator animation);
			void OnAnimationEnd(Animator animation);
			void OnAnimationCancel(Animator animation);
		}
	}

	public class ValueAnimator : Animator
	{
		protected float[] Values = new float[0];

		public event EventHandler<AnimatorUpdateEventArgs> Update;



		protected override void Apply() => Update?.Invoke(this, new AnimatorUpdateEventArgs(this));

		public class AnimatorUpdateEventArgs : EventArgs
		{
			public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
			public ValueAnimator Animation { get; }
		}
	}

	/// <summary>Sets the named float property ("translationY", "elevation", "alpha"...) of its target to the last value.</summary>
	public sealed class ObjectAnimator : ValueAnimator
	{
		private Java.Lang.Object _target;
		private string _property;

		public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator { _target = target, _property = propertyName, Values = values };

		/// <summary>
		/// Only the last value is written, and only to a public float property found by reflection.
		/// Android sets every intermediate value over time.
		/// </summary>
		protected override void Apply()
		{
			if (_target != null && Values.Length > 0)
			{
				var name = char.ToUpperInvariant(_property[0]) + _property.Substring(1);
				var p = _target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.CanWrite && p.PropertyType == typeof(float))
					p.SetValue(_target, Values[Values.Length - 1]);
			}
			base.Apply();
		}
	}

	public sealed class StateListAnimator : Java.Lang.Object
	{
		private readonly List<(int[] specs, Animator animator)> _states = new List<(int[], Animator)>();
		public void AddState(int[] specs, Animator animator)
		{
			_states.Add((specs, animator));
			if (specs.Length == 0)
				animator.Start();
		}
	}

	public sealed class LayoutTransition : Java.Lang.Object
	{
	}
}
