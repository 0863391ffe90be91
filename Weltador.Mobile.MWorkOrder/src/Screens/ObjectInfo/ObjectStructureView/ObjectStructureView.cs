/*
 * Declares callback delegates for view loading, object clicks and detail requests on an equipment
 * object row. It also declares an enum of row kinds: child, last child, parent, last parent, child
 * count and dummy child.
 */
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo.ObjectStructureView
{
    public delegate void OnViewLoaded();

    public delegate void OnObject_Click(EquipmentObjectRow ObjectRow);

    public delegate void OnDetail(EquipmentObjectRow ObjectRow);

    public enum ObjectViewType
    {
        Child,
        LastChild,
        Parent,
        LastParent,
        ChildCount,
        DummyChild,
    }
}
