// Stand-in for Android.Views.LayoutInflater/MenuInflater: build views and menus from the app's layout and menu XML.
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		protected LayoutInflater(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		/// <summary>
		/// A null context falls back to the application, whereas Android's From fails on null.
		/// </summary>
		public static LayoutInflater From(Context context) => new LayoutInflaterImpl(context ?? Device.EnsureApplication());

		public static LayoutInflater FromContext(Context context) => From(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot) => LayoutBuilder.Inflate(Context, resource, root, attachToRoot);


		private sealed class LayoutInflaterImpl : LayoutInflater
		{
			public LayoutInflaterImpl(Context context) : base(context) { }
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		private readonly Context _context;

		public MenuInflater(Context context)
		{
			_context = context;
		}
	}
}
