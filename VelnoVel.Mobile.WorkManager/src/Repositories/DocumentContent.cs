/*
 * Wraps a platform file so it can be opened as a stream and cleaned up afterwards. Disposing
 * closes the stream last returned by OpenAsync and then starts deleting the file. Each OpenAsync
 * call replaces the stored stream, so only the most recent one is closed here.
 */
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class DocumentContent : IDisposable
    {
        private bool _disposed = false;
        private IFile _file;
        private Stream _stream;

        public DocumentContent(IFile file)
        {
            _file = file;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            _stream = await _file.OpenAsync(fileAccess, cancellationToken);
            return _stream;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                try
                {
                    if (_stream != null)
                    {
                        _stream.Dispose();
                        _stream = null;
                    }
                    // The delete is started but not awaited, so Dispose returns without waiting
                    // for it to finish.
                    _file.DeleteAsync(default(CancellationToken));
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, "DocumentContent: Could not dispose all resources");
                }
                // These run even when cleanup threw, so a second Dispose call does nothing.
                _file = null;
                _disposed = true;
            }
        }
    }
}
