/*
 * Builds the object structure screen as nested ObjectView fragments, with one handler per object.
 * Parent handlers form a chain: each one adds its view into parent_fragment when IsParent is set,
 * and otherwise inside the previous handler's view. Once its view has loaded, a Parent view starts
 * the next handler. Child handlers are created by their parent in code order and linked as
 * siblings; each nests its view under its Parent's view, then builds its own children and starts
 * its next sibling when the view loads. Items deeper than MaxDepth become ChildCount views, and a
 * null item gives an empty placeholder in child_fragment.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo.ObjectStructureView
{
    public class ParentObjectHandler : ObjectHandler
    {
        private EquipmentObjectRow _objectRow;
        private int _parentChildCount;

        public ParentObjectHandler(EquipmentObjectRow objectRow, int parentChildCount)
        {
            _objectRow = objectRow;
            _parentChildCount = parentChildCount;
        }

        public override void AddObject()
        {
            ObjectView = new ObjectView(_objectRow, ViewType, _parentChildCount);
            ObjectView.OnObject_Click += OnObject_Click;
            ObjectView.OnDetail_Click += OnDetail_Click;

            // Only a Parent view, which has a Next, continues the chain; a LastParent ends it.
            ObjectView.ViewLoad_Finished += () =>
            {
                if (ViewType == ObjectViewType.Parent)
                {
                    Next.AddObject();
                }
            };

            // With IsParent the view replaces whatever is in parent_fragment; otherwise it is
            // nested inside the previous handler's view, which must already have loaded.
            if (IsParent)
            {
                ActivityFragmentManger.BeginTransaction().Replace(Resource.Id.parent_fragment,
                    ObjectView, ObjectView.GetType().Name).Commit();
            }
            else
            {
                Previous.ObjectView.AddChildFragment(ObjectView);
            }
        }
        /// <summary>
        /// Read each time it is used, so it reflects Next as linked at that moment.
        /// </summary>
        private ObjectViewType ViewType
        {
            get
            {
                if(Next == null)
                {
                    return ObjectViewType.LastParent;
                }
                else
                {
                    return ObjectViewType.Parent;
                }
            }
        }
    }
    public class ChildObjectHandler : ObjectHandler
    {
        ObjStructureItem _objectStructureItem;

        public ChildObjectHandler(ObjStructureItem objectStructureItem)
        {
            _objectStructureItem = objectStructureItem;
        }

        public ObjStructureItem ObjectStructureItem
        {
            get
            {
                return _objectStructureItem;
            }
        }

        /// <summary>
        /// Creates one handler per child, sorted by MchCode, and links them through Previous and
        /// Next. Only the first handler is added here; each later sibling is added from the
        /// previous one's load callback. For example, children C, A and B are added in the order A,
        /// B, C.
        /// </summary>
        public void ConstructChildObjects()
        {
            if (_objectStructureItem != null)
            {
                var sortedChildren = _objectStructureItem.Children.OrderBy(x => x.Object.MchCode);
                var childObjectsEnumerator = sortedChildren.GetEnumerator();

                // This guard ensures that firstHandler is non-null when AddObject is called below.
                if (sortedChildren.Count() > 0)
                {
                    ObjectHandler previousHandler = null;
                    ObjectHandler currentHandler = null;
                    ObjectHandler firstHandler = null;

                    while (childObjectsEnumerator.MoveNext())
                    {
                        currentHandler = new ChildObjectHandler(childObjectsEnumerator.Current);
                        // Each child copies the fragment manager, click handlers and MaxDepth, so
                        // the whole tree shares them, and takes this handler as its Parent.
                        currentHandler.ActivityFragmentManger = ActivityFragmentManger;
                        currentHandler.OnDetail_Click = OnDetail_Click;
                        currentHandler.OnObject_Click = OnObject_Click;
                        currentHandler.MaxDepth = MaxDepth;
                        currentHandler.Parent = this;

                        if (previousHandler != null)
                        {
                            currentHandler.Previous = previousHandler;
                            previousHandler.Next = currentHandler;
                        }

                        if(firstHandler == null)
                        {
                            firstHandler = currentHandler;
                        }
                        previousHandler = currentHandler;
                    }
                    firstHandler.AddObject();
                }
            }
        }

        public override void AddObject()
        {
            if(ViewType == ObjectViewType.DummyChild)
            {
                // The placeholder has a null row and count 0 and replaces the contents of
                // child_fragment; it is not nested under a Parent.
                ObjectView = new ObjectView(null, ViewType, 0);
                ActivityFragmentManger.BeginTransaction().Replace(Resource.Id.child_fragment,
                    ObjectView, ObjectView.GetType().Name).Commit();
            }
            else
            {
                if (ViewType == ObjectViewType.ChildCount)
                {
                    // A ChildCount view shows its Parent's object and that object's
                    // CountAllChildren instead of its own item. The cast relies on Parent being
                    // the ChildObjectHandler that created this handler.
                    ObjectView = new ObjectView(((ChildObjectHandler)Parent).ObjectStructureItem.Object, ViewType, ((ChildObjectHandler)Parent).ObjectStructureItem.CountAllChildren());
                }
                else
                {
                    ObjectView = new ObjectView(_objectStructureItem.Object, ViewType, _objectStructureItem.CountAllChildren());
                }

                ObjectView.OnObject_Click += OnObject_Click;
                ObjectView.OnDetail_Click += OnDetail_Click;
                // A handler with no Parent creates its view without placing it anywhere.
                if (Parent != null)
                {
                    Parent.ObjectView.AddChildFragment(ObjectView);
                }
            }

            // This is subscribed after the commit, which still works because the commit only
            // schedules the transaction and the view is created later.
            ObjectView.ViewLoad_Finished += () =>
            {
                // ChildCount views stop the descent, so nothing below MaxDepth is built.
                if (ViewType != ObjectViewType.ChildCount)
                {
                    ConstructChildObjects();
                }
                if (Next != null)
                {
                    Next.AddObject();
                }
            };
        }

        /// <summary>
        /// The order of the checks matters: any item deeper than MaxDepth collapses to ChildCount,
        /// even when it has children; shallower items with children are a Child.
        /// </summary>
        private ObjectViewType ViewType
        {
            get
            {
                if (_objectStructureItem == null)
                {
                    return ObjectViewType.DummyChild;
                }
                else if (_objectStructureItem.Level > MaxDepth)
                {
                    return ObjectViewType.ChildCount;
                }
                else if (_objectStructureItem.CountAllChildren() > 0)
                {
                    return ObjectViewType.Child;
                }
                else
                {
                    return ObjectViewType.LastChild;
                }
            }
        }

       
    }



}
