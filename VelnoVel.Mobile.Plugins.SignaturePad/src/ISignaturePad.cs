using System.Threading.Tasks;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    public interface ISignaturePad
    {
        /// <summary>
        /// Shows the pad under the title and completes with the signature as a PNG picture, or cancelled when the
        /// user closes the pad without signing.
        /// </summary>
        Task<SignaturePadResult> RequestSignatureAsync(string title);
    }
}
