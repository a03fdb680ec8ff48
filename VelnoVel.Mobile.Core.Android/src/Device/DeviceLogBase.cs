using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Core.Device
{
    /// <summary>
    /// Base of the device log: the platform captures the system log to a file; the e-mail body that goes with it
    /// names the app, its version and the device, then the exception if one is given.
    /// </summary>
    public abstract class DeviceLogBase : IDeviceLog
    {
        public abstract Task<IFile> CaptureToFileAsync(string path);

        public virtual string BuildEmailLogBody(Exception ex = null)
        {
            var body = new StringBuilder();
            var app = Mxp.App;
            if (app != null)
                body.AppendLine(string.Format(CultureInfo.InvariantCulture, "App={0}; Version={1}", app.Name, app.VersionInfo));
            body.AppendLine("Device=" + Mxp.Device?.Info);
            body.AppendLine("Date=" + DateTime.Now.ToString("u", CultureInfo.InvariantCulture));
            if (ex != null)
            {
                body.AppendLine();
                body.AppendLine(ex.ToString());
            }

            return body.ToString();
        }
    }
}
