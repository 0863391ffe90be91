// Stand-in for AndroidX.Fragment.App: fragments follow their host's lifecycle; transactions attach their views into containers by id.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace AndroidX.Fragment.App
{
	public class Fragment : Java.Lang.Object, View.IOnCreateContextMenuListener
	{
		internal const int Initializing = 0, Attached = 1, Created = 2, ViewCreated = 3, Started = 4, ResumedState = 5;

		private Android.Support.V4.App.FragmentManager _child;
		private bool _hasOptionsMenu;

		public Fragment() { }

		internal int State { get; set; }
		internal FragmentManager Manager { get; set; }
		internal int ContainerId { get; set; }
		internal bool Removing { get; set; }

		public string Tag { get; internal set; }
		public Bundle Arguments { get; set; }
		public View View { get; internal set; }
		public FragmentActivity Activity => Manager?.HostActivity;
		public Context Context => Manager?.Host;
		public Fragment ParentFragment => Manager?.Parent;
		public Android.Support.V4.App.FragmentManager FragmentManager => Manager as Android.Support.V4.App.FragmentManager;
		public Android.Support.V4.App.FragmentManager ParentFragmentManager => FragmentManager ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");
		public Android.Support.V4.App.FragmentManager ChildFragmentManager => _child ?? (_child = new Android.Support.V4.App.FragmentManager(this));
		internal FragmentManager ChildManagerIfAny => _child;
		public bool IsAdded => Manager != null && !Removing;
		public bool IsHidden { get; internal set; }
		public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsAttachedToWindow && View.Visibility == ViewStates.Visible;
		public bool IsResumed => State >= ResumedState;
		public bool IsDetached { get; internal set; }
		public bool IsInLayout { get; internal set; }
		public bool RetainInstance { get; set; }
		public bool HasOptionsMenu { get => _hasOptionsMenu; set => SetHasOptionsMenu(value); }
		public bool MenuVisibility { get; private set; } = true;
		public virtual bool UserVisibleHint { get; set; } = true;
		public Resources Resources => RequireContext().Resources;
		public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");

		public void SetHasOptionsMenu(bool hasMenu)
		{
			_hasOptionsMenu = hasMenu;
			Manager?.Host?.InvalidateOptionsMenu();
		}

		public virtual void SetMenuVisibility(bool menuVisible)
		{
			MenuVisibility = menuVisible;
			if (_hasOptionsMenu)
				Manager?.Host?.InvalidateOptionsMenu();
		}

		public virtual void SetUserVisibleHint(bool isVisibleToUser) => UserVisibleHint = isVisibleToUser;

		public void StartActivity(Intent intent) => ((Activity)RequireContext()).StartActivity(intent);

		/// <summary>
		/// This stub always answers false, unlike AndroidX, where the answer comes from the system
		/// and depends on whether the user has already denied the permission.
		/// </summary>
		public bool ShouldShowRequestPermissionRationale(string permission) => false;

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			// This stub shows no permission dialog and reports every requested permission as
			// granted, in a callback posted to the loop. AndroidX asks the system, and the user's
			// answers decide the results.
			Device.Loop.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray()), TimeSpan.Zero);
		}

		public virtual void OnAttach(Context context) => OnAttach(context as Activity);
		public virtual void OnAttach(Activity activity) { }
		public virtual void OnAttachFragment(Fragment childFragment) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnHiddenChanged(bool hidden) { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnConfigurationChanged(Configuration newConfig) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, Android.Views.MenuInflater inflater) { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
		public virtual bool OnContextItemSelected(IMenuItem item) => false;
		public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		public void RegisterForContextMenu(View view)
		{
			view.LongClick += (s, e) =>
			{
				var menu = new ContextMenu(RequireContext());
				OnCreateContextMenu(menu, view, null);
				if (menu.Size() > 0)
					Device.OpenMenu = new PopupMenuState(menu, item => Manager?.Host?.DispatchContextItemSelected(item) ?? OnContextItemSelected(item), null);
			};
		}

		/// <summary>The inflater given to OnCreateView; a DialogFragment makes its dialog here.</summary>
		internal virtual LayoutInflater GetLayoutInflater() => LayoutInflater.From(Context);

		internal virtual void AfterViewCreated() { }
		internal virtual void AfterStart() { }
		internal virtual void BeforeStop() { }
		internal virtual void BeforeDestroyView() { }

		public override string ToString() => GetType().Name + (Tag != null ? " (" + Tag + ")" : "");
	}

	public interface IFragmentOnAttachListener : IJavaObject
	{
		void OnAttachFragment(FragmentManager fragmentManager, Fragment fragment);
	}

	/// <summary>Adds, removes, shows and hides fragments; keeps the back stack; moves fragments to its host's state.</summary>
	public class FragmentManager : Java.Lang.Object
	{
		public const int PopBackStackInclusive = 1;

		private readonly Activity _activity;
		private readonly List<Fragment> _added = new List<Fragment>();
		private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
		private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
		private readonly List<IOnBackStackChangedListener> _backStackListeners = new List<IOnBackStackChangedListener>();
		private readonly List<IFragmentOnAttachListener> _attachListeners = new List<IFragmentOnAttachListener>();
		private bool _executing;

		internal FragmentManager(Activity activity) { _activity = activity; }

		internal FragmentManager(Fragment parent) { Parent = parent; }

		public event EventHandler BackStackChanged;

		internal Fragment Parent { get; }
		internal FragmentActivity HostActivity => Host as FragmentActivity;
		internal Activity Host => _activity ?? Parent?.Manager?.Host;
		internal int HostState { get; private set; }

		public IList<Fragment> Fragments => _added.ToList();
		public int BackStackEntryCount => _backStack.Count;
		public bool IsDestroyed { get; private set; }

		public Android.Support.V4.App.FragmentTransaction BeginTransaction() => new Android.Support.V4.App.FragmentTransaction(this);

		public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id) ?? _added.Select(f => f.ChildManagerIfAny?.FindFragmentById(id)).FirstOrDefault(f => f != null);

		public Fragment FindFragmentByTag(string tag) => tag == null ? null : _added.LastOrDefault(f => f.Tag == tag) ?? _backStack.SelectMany(t => t.Removed).LastOrDefault(f => f.Tag == tag);

		internal void Enqueue(FragmentTransaction t)
		{
			_pending.Add(t);
			Device.Loop.Post(() => ExecutePendingTransactions(), TimeSpan.Zero, this);
		}

		public bool ExecutePendingTransactions()
		{
			if (_executing)
				return false;
			var any = false;
			_executing = true;
			try
			{
				while (_pending.Count > 0)
				{
					var t = _pending[0];
					_pending.RemoveAt(0);
					Execute(t);
					any = true;
				}
			}
			finally
			{
				_executing = false;
			}
			return any;
		}

		internal void ExecuteNow(FragmentTransaction t)
		{
			ExecutePendingTransactions();
			Execute(t);
		}

		private void Execute(FragmentTransaction t)
		{
			foreach (var op in t.Ops)
			{
				switch (op.Kind)
				{
					case OpKind.Add:
						Add(op.Fragment, op.ContainerId, op.Tag);
						break;
					case OpKind.Replace:
						foreach (var old in _added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList())
						{
							t.Removed.Add(old);
							Remove(old, t.AddedToBackStack);
						}
						Add(op.Fragment, op.ContainerId, op.Tag);
						break;
					case OpKind.Remove:
						t.Removed.Add(op.Fragment);
						Remove(op.Fragment, t.AddedToBackStack);
						break;
					case OpKind.Hide:
						SetHidden(op.Fragment, true);
						break;
					case OpKind.Show:
						SetHidden(op.Fragment, false);
						break;
					case OpKind.Detach:
						op.Fragment.IsDetached = true;
						MoveToState(op.Fragment, Math.Min(HostState, Fragment.Created));
						break;
					case OpKind.Attach:
						op.Fragment.IsDetached = false;
						MoveToState(op.Fragment, HostState);
						break;
				}
			}
			if (t.AddedToBackStack)
			{
				_backStack.Add(t);
				BackStackChangedNow();
			}
			Host?.InvalidateOptionsMenu();
		}

		private void Add(Fragment f, int containerId, string tag)
		{
			if (f.Manager != null && f.Manager != this)
				throw new Java.Lang.IllegalStateException("Fragment already added: " + f);
			f.ContainerId = containerId;
			if (tag != null)
				f.Tag = tag;
			f.Removing = false;
			if (!_added.Contains(f))
				_added.Add(f);
			MoveToState(f, HostState);
		}

		private void Remove(Fragment f, bool keepInstance)
		{
			f.Removing = true;
			_added.Remove(f);
			MoveToState(f, keepInstance ? Math.Min(f.State, Fragment.Created) : Fragment.Initializing);
		}

		private void SetHidden(Fragment f, bool hidden)
		{
			if (f.IsHidden == hidden)
				return;
			f.IsHidden = hidden;
			if (f.View != null)
				f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
			f.OnHiddenChanged(hidden);
		}

		public void PopBackStack(string name, int flags) => Device.Loop.Post(() => PopBackStackImmediate(name, flags), TimeSpan.Zero, this);

		/// <summary>Pops the back stack down to this entry and the entry itself, after the transactions already queued.</summary>
		internal void PopBackStack(FragmentTransaction entry) => Device.Loop.Post(() =>
		{
			ExecutePendingTransactions();
			var index = _backStack.IndexOf(entry);
			while (index >= 0 && _backStack.Count > index)
				PopBackStackImmediate();
		}, TimeSpan.Zero, this);

		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			if (_backStack.Count == 0)
				return false;
			var t = _backStack[_backStack.Count - 1];
			_backStack.RemoveAt(_backStack.Count - 1);
			Reverse(t);
			BackStackChangedNow();
			return true;
		}

		public bool PopBackStackImmediate(string name, int flags)
		{
			ExecutePendingTransactions();
			if (name == null)
			{
				if ((flags & PopBackStackInclusive) == 0)
					return PopBackStackImmediate();
				var any = _backStack.Count > 0;
				while (_backStack.Count > 0)
					PopBackStackImmediate();
				return any;
			}
			var index = _backStack.FindLastIndex(t => t.Name == name);
			if (index < 0)
				return false;
			var keep = (flags & PopBackStackInclusive) != 0 ? index : index + 1;
			var popped = false;
			while (_backStack.Count > keep)
				popped |= PopBackStackImmediate();
			return popped;
		}

		private void Reverse(FragmentTransaction t)
		{
			foreach (var op in t.Ops.AsEnumerable().Reverse())
			{
				switch (op.Kind)
				{
					case OpKind.Add:
					case OpKind.Replace:
						Remove(op.Fragment, false);
						break;
					case OpKind.Hide:
						SetHidden(op.Fragment, false);
						break;
					case OpKind.Show:
						SetHidden(op.Fragment, true);
						break;
				}
			}
			foreach (var f in t.Removed)
			{
				f.Removing = false;
				if (!_added.Contains(f))
					_added.Add(f);
				MoveToState(f, HostState);
			}
			Host?.InvalidateOptionsMenu();
		}

		private void BackStackChangedNow()
		{
			foreach (var l in _backStackListeners.ToArray())
				l.OnBackStackChanged();
			BackStackChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>A &lt;fragment&gt; element of a layout: created now, its view put in the placeholder.</summary>
		internal void AddInLayout(Fragment f, ViewGroup placeholder, string tag)
		{
			f.IsInLayout = true;
			f.Tag = tag;
			f.ContainerId = placeholder.Id;
			f.Manager = this;
			_added.Add(f);
			MoveToState(f, Math.Max(HostState, Fragment.Created), placeholder);
		}

		/// <summary>Moves every fragment (and their children) to the host's new state.</summary>
		internal void DispatchState(int state)
		{
			HostState = state;
			if (state >= Fragment.ViewCreated)
				ExecutePendingTransactions();
			foreach (var f in _added.ToArray())
				MoveToState(f, state);
			if (state == Fragment.Initializing)
				IsDestroyed = true;
		}

		private ViewGroup FindContainer(int id)
		{
			if (Parent != null)
				return Parent.View?.FindViewById(id) as ViewGroup;
			return Host?.FindViewById(id) as ViewGroup;
		}

		internal void MoveToState(Fragment f, int target, ViewGroup placeholder = null)
		{
			if (f.IsDetached && target > Fragment.Created)
				target = Fragment.Created;
			if (f.IsInLayout && target < f.State && target >= Fragment.ViewCreated)
				target = Math.Min(target, f.State);
			while (f.State < target)
			{
				switch (f.State)
				{
					case Fragment.Initializing:
						f.Manager = this;
						f.State = Fragment.Attached;
						f.OnAttach((Context)Host);
						foreach (var l in _attachListeners.ToArray())
							l.OnAttachFragment(this, f);
						Parent?.OnAttachFragment(f);
						HostActivity?.OnAttachFragment(f);
						break;
					case Fragment.Attached:
						f.State = Fragment.Created;
						// This stub always passes a null savedInstanceState here and to the view
						// callbacks below. AndroidX passes the saved state when a fragment is
						// recreated.
						f.OnCreate(null);
						break;
					case Fragment.Created:
						var container = placeholder ?? (f.ContainerId != 0 ? FindContainer(f.ContainerId) : null);
						if (f.ContainerId != 0 && container == null)
							throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + (ResourceTable.NameOf("id", f.ContainerId) ?? "unknown") + ") for fragment " + f);
						var view = f.OnCreateView(f.GetLayoutInflater(), container, null);
						f.View = view;
						if (view != null)
						{
							if (container != null && view.Parent == null)
								container.AddView(view);
							if (f.IsHidden)
								view.Visibility = ViewStates.Gone;
							f.OnViewCreated(view, null);
						}
						f.State = Fragment.ViewCreated;
						f.OnActivityCreated(null);
						f.OnViewStateRestored(null);
						f.AfterViewCreated();
						break;
					case Fragment.ViewCreated:
						f.State = Fragment.Started;
						f.OnStart();
						f.AfterStart();
						break;
					case Fragment.Started:
						f.State = Fragment.ResumedState;
						f.OnResume();
						break;
				}
				f.ChildManagerIfAny?.DispatchState(Math.Min(f.State, Fragment.ResumedState));
			}
			while (f.State > target)
			{
				f.ChildManagerIfAny?.DispatchState(Math.Min(target, f.State - 1));
				switch (f.State)
				{
					case Fragment.ResumedState:
						f.OnPause();
						f.State = Fragment.Started;
						break;
					case Fragment.Started:
						f.BeforeStop();
						f.OnStop();
						f.State = Fragment.ViewCreated;
						break;
					case Fragment.ViewCreated:
						f.BeforeDestroyView();
						f.OnDestroyView();
						if (f.View?.Parent is ViewGroup parent)
							parent.RemoveView(f.View);
						f.View = null;
						f.State = Fragment.Created;
						break;
					case Fragment.Created:
						f.OnDestroy();
						f.State = Fragment.Attached;
						break;
					case Fragment.Attached:
						f.OnDetach();
						f.State = Fragment.Initializing;
						f.Manager = null;
						break;
				}
			}
		}

		/// <summary>Fragments whose options menus are shown (added, visible, with a menu), children included.</summary>
		internal IEnumerable<Fragment> MenuFragments()
		{
			foreach (var f in _added.ToArray())
			{
				if (f.IsHidden || f.State < Fragment.Created)
					continue;
				if (f.HasOptionsMenu && f.MenuVisibility)
					yield return f;
				if (f.ChildManagerIfAny != null)
					foreach (var c in f.ChildManagerIfAny.MenuFragments())
						yield return c;
			}
		}

		internal bool DispatchBack()
		{
			foreach (var f in _added.AsEnumerable().Reverse())
				if (f.ChildManagerIfAny != null && f.IsVisible && f.ChildManagerIfAny.DispatchBack())
					return true;
			return PopBackStackImmediate();
		}

		public interface IOnBackStackChangedListener : IJavaObject
		{
			void OnBackStackChanged();
		}

		public interface IBackStackEntry : IJavaObject
		{
		}
	}

	internal enum OpKind
	{
		Add,
		Replace,
		Remove,
		Hide,
		Show,
		Detach,
		Attach,
	}

	public class FragmentTransaction : Java.Lang.Object, FragmentManager.IBackStackEntry
	{
		internal struct Op
		{
			public OpKind Kind;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
		}

		private readonly FragmentManager _manager;
		private bool _committed;

		internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

		internal FragmentManager Manager => _manager;

		internal List<Op> Ops { get; } = new List<Op>();
		internal List<Fragment> Removed { get; } = new List<Fragment>();
		internal bool AddedToBackStack { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// Commit returns this hash code here even when the transaction was not added to the back
		/// stack. AndroidX returns the back stack entry's identifier, or a negative number for a
		/// transaction not added to the back stack.
		/// </summary>
		public int Id => GetHashCode();

		private FragmentTransaction Do(OpKind kind, Fragment f, int containerId = 0, string tag = null)
		{
			Ops.Add(new Op { Kind = kind, Fragment = f, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(Fragment fragment, string tag) => Do(OpKind.Add, fragment, 0, tag);
		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Do(OpKind.Add, fragment, containerViewId);
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Do(OpKind.Add, fragment, containerViewId, tag);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Do(OpKind.Replace, fragment, containerViewId);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Do(OpKind.Replace, fragment, containerViewId, tag);
		public FragmentTransaction Remove(Fragment fragment) => Do(OpKind.Remove, fragment);
		public FragmentTransaction Detach(Fragment fragment) => Do(OpKind.Detach, fragment);
		public FragmentTransaction Attach(Fragment fragment) => Do(OpKind.Attach, fragment);

		public FragmentTransaction AddToBackStack(string name)
		{
			AddedToBackStack = true;
			Name = name;
			return this;
		}

		/// <summary>
		/// This stub ignores both animation resources and returns unchanged, unlike AndroidX, which
		/// stores them and plays them when the transaction runs.
		/// </summary>
		public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

		private void Once()
		{
			if (_committed)
				throw new Java.Lang.IllegalStateException("commit already called");
			_committed = true;
		}

		public int Commit()
		{
			Once();
			_manager.Enqueue(this);
			return Id;
		}

		/// <summary>
		/// This stub simply forwards to Commit, and Commit itself never checks whether the host's
		/// state was saved. In AndroidX, Commit throws IllegalStateException after state saving and
		/// only this variant tolerates it.
		/// </summary>
		public int CommitAllowingStateLoss() => Commit();

		public void CommitNow()
		{
			Once();
			_manager.ExecuteNow(this);
		}

		public void CommitNowAllowingStateLoss() => CommitNow();
	}

	/// <summary>An activity that hosts fragments: its fragment manager follows its lifecycle; back pops the fragment back stack first.</summary>
	public class FragmentActivity : Core.App.ComponentActivity
	{
		private Android.Support.V4.App.FragmentManager _fragments;

		public FragmentActivity() { }

		public Android.Support.V4.App.FragmentManager SupportFragmentManager => _fragments ?? (_fragments = new Android.Support.V4.App.FragmentManager(this));

		public virtual void OnAttachFragment(Fragment fragment) { }

		internal override IEnumerable<FragmentManager> FragmentManagers()
		{
			foreach (var m in base.FragmentManagers())
				yield return m;
			yield return SupportFragmentManager;
		}
	}

	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		public const int StyleNormal = 0;
		public const int StyleNoTitle = 1;
		private bool _dismissed = true;
		private bool _cancelable = true;
		private FragmentManager _shownIn;
		private FragmentTransaction _backStackEntry;

		public DialogFragment() { }

		public Dialog Dialog { get; private set; }
		public bool ShowsDialog { get; set; } = true;
		public int Theme { get; private set; }

		public bool Cancelable
		{
			get => _cancelable;
			set
			{
				_cancelable = value;
				Dialog?.SetCancelable(value);
			}
		}

		/// <summary>
		/// This stub ignores the style argument and keeps only the theme. AndroidX stores the
		/// style, uses it when setting up the dialog, and for the no-frame and no-input styles also
		/// picks a theme.
		/// </summary>
		public void SetStyle(int style, int theme) => Theme = theme;

		/// <summary>The styles without a title take the title off the dialog.</summary>
		public virtual void SetupDialog(Dialog dialog, int style)
		{
			// For any style other than normal, this stub only clears the title text. AndroidX
			// requests the no-title window feature instead, and for the no-input style also makes
			// the window unfocusable and untouchable.
			if (style != StyleNormal)
				dialog.SetTitle((string)null);
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

		public virtual void Show(FragmentManager manager, string tag)
		{
			_dismissed = false;
			_shownIn = manager;
			manager.BeginTransaction().Add(this, tag).Commit();
		}

		public virtual int Show(FragmentTransaction transaction, string tag)
		{
			_dismissed = false;
			_shownIn = transaction.Manager;
			transaction.Add(this, tag);
			_backStackEntry = transaction.AddedToBackStack ? transaction : null;
			return transaction.Commit();
		}

		public virtual void Dismiss() => DismissInternal();

		private void DismissInternal()
		{
			if (_dismissed)
				return;
			_dismissed = true;
			if (Dialog != null && Dialog.IsShowing)
				Dialog.Dismiss();
			// Dismissed before its show transaction ran, it is removed by a transaction queued after that one;
			// shown by a transaction put on the back stack, that entry is popped instead.
			if (_backStackEntry != null)
				(Manager ?? _shownIn)?.PopBackStack(_backStackEntry);
			else
				(Manager ?? _shownIn)?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
			_backStackEntry = null;
		}

		public virtual void OnCancel(IDialogInterface dialog) { }

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!_dismissed)
				DismissInternal();
		}

		internal override LayoutInflater GetLayoutInflater()
		{
			if (ShowsDialog && Dialog == null)
			{
				Dialog = OnCreateDialog(null);
				Dialog.SetCancelable(_cancelable);
				Dialog.Canceled = () => OnCancel(Dialog);
				Dialog.Dismissed = () => OnDismiss(Dialog);
			}
			return base.GetLayoutInflater();
		}

		internal override void AfterViewCreated()
		{
			if (!ShowsDialog || Dialog == null)
				return;
			if (View != null)
			{
				if (View.Parent is ViewGroup p)
					p.RemoveView(View);
				Dialog.SetContentView(View);
			}
			Dialog.SetOwnerActivity(Manager?.Host);
		}

		internal override void AfterStart()
		{
			if (Dialog != null)
				Dialog.Show();
		}

		internal override void BeforeStop()
		{
			if (Dialog != null && Dialog.IsShowing)
				Dialog.Hide();
		}

		internal override void BeforeDestroyView()
		{
			if (Dialog == null)
				return;
			var d = Dialog;
			Dialog = null;
			d.Dismissed = null;
			d.Canceled = null;
			if (d.IsShowing)
				d.DismissQuietly();
		}
	}

	public class ListFragment : Fragment
	{
		private Android.Widget.ListView _list;
		private Android.Widget.IListAdapter _adapter;

		public Android.Widget.ListView ListView => _list;
		public Android.Widget.IListAdapter ListAdapter
		{
			get => _adapter;
			set
			{
				_adapter = value;
				if (_list != null)
					_list.Adapter = value;
			}
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// This stub's view is a bare ListView. In AndroidX, ListFragment builds a layout that
			// also holds a progress container and an empty-text view around the list.
			_list = new Android.Widget.ListView(RequireContext()) { Id = Android.Resource.Id.List };
			return _list;
		}

		internal override void AfterViewCreated()
		{
			_list = View?.FindViewById<Android.Widget.ListView>(Android.Resource.Id.List) ?? _list;
			if (_list != null)
			{
				_list.Adapter = _adapter;
				_list.ItemClick += (s, e) => OnListItemClick(_list, e.View, e.Position, e.Id);
			}
		}

		public virtual void OnListItemClick(Android.Widget.ListView l, View v, int position, long id) { }
	}

	public abstract class FragmentPagerAdapter : ViewPager.Widget.PagerAdapter
	{
		public const int BehaviorSetUserVisibleHint = 0;
		private readonly FragmentManager _manager;
		private FragmentTransaction _transaction;
		private Fragment _primary;

		protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint) { }

		/// <summary>
		/// This stub ignores the behavior argument. In AndroidX, the resume-only-current behavior
		/// caps fragments that are not the current page at the started state, and the adapter does
		/// not use user-visible hints.
		/// </summary>
		protected FragmentPagerAdapter(FragmentManager fm, int behavior) { _manager = fm; }

		public abstract Fragment GetItem(int position);

		public virtual long GetItemId(int position) => position;

		public override void StartUpdate(ViewGroup container)
		{
			if (container.Id == View.NoId)
				throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
		}

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			_transaction = _transaction ?? _manager.BeginTransaction();
			var name = "android:switcher:" + container.Id + ":" + GetItemId(position);
			var fragment = _manager.FindFragmentByTag(name);
			// This stub attaches a fragment found by tag only while it is still added. AndroidX
			// attaches any fragment it finds by that tag.
			if (fragment != null && fragment.IsAdded)
				_transaction.Attach(fragment);
			else
			{
				fragment = GetItem(position);
				_transaction.Add(container.Id, fragment, name);
			}
			if (fragment != _primary)
			{
				fragment.SetMenuVisibility(false);
				fragment.SetUserVisibleHint(false);
			}
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			_transaction = _transaction ?? _manager.BeginTransaction();
			_transaction.Detach((Fragment)@object);
			if (@object == _primary)
				_primary = null;
		}

		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			var fragment = @object as Fragment;
			if (fragment == _primary)
				return;
			if (_primary != null)
			{
				_primary.SetMenuVisibility(false);
				_primary.SetUserVisibleHint(false);
			}
			fragment?.SetMenuVisibility(true);
			fragment?.SetUserVisibleHint(true);
			_primary = fragment;
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (_transaction == null)
				return;
			var t = _transaction;
			_transaction = null;
			t.CommitNowAllowingStateLoss();
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => (@object as Fragment)?.View == view;
	}

	public abstract class FragmentStatePagerAdapter : ViewPager.Widget.PagerAdapter
	{
		private readonly FragmentManager _manager;
		private readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>();
		private FragmentTransaction _transaction;
		private Fragment _primary;

		protected FragmentStatePagerAdapter(FragmentManager fm) : this(fm, 0) { }

		/// <summary>
		/// This stub ignores the behavior argument, unlike AndroidX, where it decides whether pages
		/// other than the current one are capped below resumed.
		/// </summary>
		protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) { _manager = fm; }

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (_fragments.TryGetValue(position, out var existing))
				return existing;
			_transaction = _transaction ?? _manager.BeginTransaction();
			var fragment = GetItem(position);
			if (fragment != _primary)
			{
				fragment.SetMenuVisibility(false);
				fragment.SetUserVisibleHint(false);
			}
			_fragments[position] = fragment;
			_transaction.Add(container.Id, fragment);
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			_transaction = _transaction ?? _manager.BeginTransaction();
			// This stub drops the page's fragment without saving its state. AndroidX saves the
			// fragment's instance state for that position before removing it, so the page can be
			// restored when it is instantiated again.
			_fragments.Remove(position);
			_transaction.Remove((Fragment)@object);
			if (@object == _primary)
				_primary = null;
		}

		public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			var fragment = @object as Fragment;
			if (fragment == _primary)
				return;
			if (_primary != null)
			{
				_primary.SetMenuVisibility(false);
				_primary.SetUserVisibleHint(false);
			}
			fragment?.SetMenuVisibility(true);
			fragment?.SetUserVisibleHint(true);
			_primary = fragment;
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (_transaction == null)
				return;
			var t = _transaction;
			_transaction = null;
			t.CommitNowAllowingStateLoss();
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => (@object as Fragment)?.View == view;
	}
}
