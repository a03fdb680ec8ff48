using VelnoVel.Mobile.Core.Device;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    public class SignaturePadResult : DeviceTaskExecutionResult
    {
        /// <summary>
        /// The signature as a PNG picture.
        /// </summary>
        public byte[] Image { get; set; }
    }
}
