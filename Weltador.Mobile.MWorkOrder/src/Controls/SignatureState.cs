/*
 * Declares three signature states, Start, Move and End, implicitly valued 0, 1 and 2.
 */
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public enum SignatureState
    {
        Start,
        Move,
        End,
    }
}
