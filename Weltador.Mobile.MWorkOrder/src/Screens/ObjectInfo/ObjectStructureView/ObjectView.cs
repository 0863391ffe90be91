/*
 * A fragment that draws one object of the structure and acts as the container for the views nested
 * under it. The handlers create it with an object row, a view type and a child count, listen to
 * its click events, and wait for ViewLoad_Finished before adding the next view. AddChildFragment
 * places another ObjectView inside this one's children container, which builds the tree.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo.ObjectStructureView
{
    /// <summary>
    /// One object of the structure: its code and name, a detail button, and a container for the
    /// views nested under it. A child-count view shows how many objects lie below the depth limit.
    /// </summary>
    public class ObjectView : Fragment
    {
        /// <summary>
        /// When null, the view shows no header and serves as an empty placeholder.
        /// </summary>
        private readonly EquipmentObjectRow _objectRow;
        private readonly ObjectViewType _viewType;
        /// <summary>
        /// Shown only when the view type is ChildCount.
        /// </summary>
        private readonly int _childCount;

        public event OnObject_Click OnObject_Click;
        public event OnDetail OnDetail_Click;
        /// <summary>
        /// Raised from OnViewCreated; the handlers chain their next fragment on it.
        /// </summary>
        public event OnViewLoaded ViewLoad_Finished;

        public ObjectView(EquipmentObjectRow objectRow, ObjectViewType viewType, int childCount)
        {
            _objectRow = objectRow;
            _viewType = viewType;
            _childCount = childCount;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ObjectStructureView, container, false);
            var header = view.FindViewById<LinearLayout>(Resource.Id.objectHeader);
            // A null row gives an empty placeholder with the header hidden, and no click events
            // are wired.
            if (_objectRow == null)
            {
                header.Visibility = ViewStates.Gone;
                return view;
            }

            // For ChildCount the count is appended to the code, e.g. code P-100 with a count of 7
            // shows "P-100 (+7)"; every other type shows the bare code.
            view.FindViewById<TextView>(Resource.Id.objectCode).Text = _viewType == ObjectViewType.ChildCount
                ? string.Format("{0} (+{1})", _objectRow.MchCode, _childCount)
                : _objectRow.MchCode;
            view.FindViewById<TextView>(Resource.Id.objectName).Text = _objectRow.MchName;
            // The null-conditional call means a click does nothing while no handler is attached.
            header.Click += (sender, e) => OnObject_Click?.Invoke(_objectRow);
            view.FindViewById<ImageButton>(Resource.Id.objectDetail).Click += (sender, e) => OnDetail_Click?.Invoke(_objectRow);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Firing here, after the view exists, guarantees the objectChildren container is
            // present when a handler adds child fragments into it.
            ViewLoad_Finished?.Invoke();
        }

        public void AddChildFragment(ObjectView child)
        {
            // Uses this fragment's child manager so the child lands in this view's objectChildren
            // container; every child is tagged with its type name.
            ChildFragmentManager.BeginTransaction().Add(Resource.Id.objectChildren, child, child.GetType().Name).Commit();
        }
    }
}
