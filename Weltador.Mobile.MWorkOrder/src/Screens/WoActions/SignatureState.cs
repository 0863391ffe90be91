/*
 * Declares SignatureState for this namespace, with Start, Move and End implicitly valued 0, 1 and
 * 2.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    public enum SignatureState
    {
        Start,
        Move,
        End
    };
}
