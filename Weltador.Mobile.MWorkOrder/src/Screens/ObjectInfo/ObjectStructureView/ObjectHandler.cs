using Android.App;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo.ObjectStructureView
{
    /// <summary>
    /// One link of the chains that build the structure view: it creates its object's view and hands
    /// on to the next link once that view has loaded.
    /// </summary>
    public abstract class ObjectHandler
    {
        public ObjectView ObjectView { get; protected set; }

        public ObjectHandler Previous { get; set; }

        public ObjectHandler Next { get; set; }

        public ObjectHandler Parent { get; set; }

        public FragmentManager ActivityFragmentManger { get; set; }

        public OnObject_Click OnObject_Click { get; set; }

        public OnDetail OnDetail_Click { get; set; }

        public int MaxDepth { get; set; }

        /// <summary>
        /// The head of a chain, whose view goes straight into the activity's frame.
        /// </summary>
        protected bool IsParent => Previous == null;

        public abstract void AddObject();
    }
}
