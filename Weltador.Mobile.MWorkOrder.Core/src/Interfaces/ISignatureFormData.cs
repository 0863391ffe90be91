/*
 * Exposes a form's signature as a settable byte array image.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface ISignatureFormData
    {
        byte[] SignatureImage { get; set; }
    }
}
