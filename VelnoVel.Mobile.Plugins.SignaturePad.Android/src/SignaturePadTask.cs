using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.Plugins.SignaturePad
{
    /// <summary>
    /// The signature pad of the stand-in Android host, which draws nothing: what the user signs is the PNG picture
    /// the host puts in NextSignaturePath before the pad opens. Without one the user closes the pad unsigned.
    /// </summary>
    public class SignaturePadTask : ISignaturePad
    {
        private static string _nextSignaturePath;

        public SignaturePadTask(SignaturePadConfiguration configuration)
        {
            Configuration = configuration;
        }

        /// <summary>
        /// The PNG file signed on the pad next; each picture is signed once.
        /// </summary>
        public static string NextSignaturePath
        {
            get => Volatile.Read(ref _nextSignaturePath);
            set => Volatile.Write(ref _nextSignaturePath, value);
        }

        public SignaturePadConfiguration Configuration { get; }

        public async Task<SignaturePadResult> RequestSignatureAsync(string title)
        {
            var result = new SignaturePadResult();
            var path = Interlocked.Exchange(ref _nextSignaturePath, null);
            if (path == null)
            {
                result.CancelTask("The signature pad was closed without a signature.");
                return result;
            }

            result.Image = await File.ReadAllBytesAsync(path);
            return result;
        }
    }
}
