namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    /// The device parts the platform head registers, each resolved from the container on access.
    /// </summary>
    public class MxpDevice : IDevice
    {
        public IDeviceCapabilities Capabilities => Mxp.IoC.Resolve<IDeviceCapabilities>();

        public IDeviceInfo Info => Mxp.IoC.Resolve<IDeviceInfo>();

        public IDeviceLog Log => Mxp.IoC.Resolve<IDeviceLog>();

        public IVibrationDevice Vibration => Mxp.IoC.Resolve<IVibrationDevice>();
    }
}
