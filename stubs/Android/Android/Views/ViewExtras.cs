// Stand-in for Android.Views helpers: tree observer (global layout after the stand-in's layout pass), property animator (ends at once), outline, inflate errors.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Graphics;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views
{
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		private readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();

		public event EventHandler GlobalLayout;
		public event EventHandler<PreDrawEventArgs> PreDraw;

		/// <summary>Runs after each stand-in layout pass, for every view of the window.</summary>
		internal void DispatchGlobalLayout(View root) => Walk(root);

		private static void Walk(View v)
		{
			v.ViewTreeObserver.Fire();
			if (v is ViewGroup g)
				foreach (var c in g.Children)
					Walk(c);
		}

		private void Fire()
		{
			foreach (var l in _listeners.ToArray())
				l.OnGlobalLayout();
			GlobalLayout?.Invoke(this, EventArgs.Empty);
			PreDraw?.Invoke(this, new PreDrawEventArgs(true));
		}

		public interface IOnGlobalLayoutListener : IJavaObject
		{
			void OnGlobalLayout();
		}

		public class PreDrawEventArgs : EventArgs
		{
			public PreDrawEventArgs(bool handled) { Handled = handled; }
			public bool Handled { get; set; }
		}
	}

	/// <summary>Animations end at once: the end values are set, then the end action runs on the UI queue.</summary>
	public sealed class ViewPropertyAnimator : Java.Lang.Object
	{
		private readonly View _view;
		private Action _endAction;
		private Animator.IAnimatorListener _listener;

		internal ViewPropertyAnimator(View view)
		{
			_view = view;
			Device.Loop.Post(Finish, TimeSpan.Zero, this);
		}

		private void Finish()
		{
			_listener?.OnAnimationStart(null);
			_listener?.OnAnimationEnd(null);
			var end = _endAction;
			_endAction = null;
			end?.Invoke();
		}

		public ViewPropertyAnimator X(float value) { _view.SetX(value); return this; }
		public ViewPropertyAnimator Y(float value) { _view.SetY(value); return this; }
		public ViewPropertyAnimator TranslationX(float value) { _view.TranslationX = value; return this; }
		public ViewPropertyAnimator Alpha(float value) { _view.Alpha = value; return this; }
		public ViewPropertyAnimator SetDuration(long duration) => this;
		public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable runnable) { _endAction = runnable.Run; return this; }
		public void Start() { }
	}

	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
		public InflateException(string message, Exception inner) : base(message) { InnerCause = inner; }
		public Exception InnerCause { get; }
	}
}
