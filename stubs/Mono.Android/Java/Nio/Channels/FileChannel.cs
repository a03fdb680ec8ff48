// Stand-in for Mono.Android (Android host): java.nio.channels.FileChannel over a FileStream.
using System.IO;

namespace Java.Nio.Channels
{
    public class FileChannel : Java.Lang.Object
    {
        private readonly FileStream _stream;

        internal FileChannel(FileStream stream)
        {
            _stream = stream;
        }

        public long Size() => _stream.Length;

        /// <summary>Copies count bytes from position to the target channel; returns the bytes copied.</summary>
        public long TransferTo(long position, long count, FileChannel target)
        {
            _stream.Position = position;
            var buffer = new byte[81920];
            long done = 0;
            while (done < count)
            {
                var n = _stream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, count - done));
                if (n <= 0)
                    break;
                target._stream.Write(buffer, 0, n);
                done += n;
            }

            target._stream.Flush();
            return done;
        }
    }
}
