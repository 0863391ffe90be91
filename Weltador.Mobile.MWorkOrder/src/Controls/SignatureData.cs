namespace Weltador.Mobile.MWorkOrder.Controls
{
    /// <summary>
    /// The drawing a signature field starts from; a new one starts a blank pad.
    /// </summary>
    public class SignatureData
    {
    }
}
