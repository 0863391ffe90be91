/*
 * Enumerates three stages, Start, Move and End, valued zero, one and two.
 */
namespace WelriVio.UI.Controls
{
    public enum SignatureState
    {
        Start,
        Move,
        End
    }
}
