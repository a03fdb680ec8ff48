// Stand-in for Mono.Android (Android host): java.io streams, readers and writers over System.IO.
using System.IO;
using Java.Nio.Channels;

namespace Java.IO
{
    public class FileInputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileInputStream(File file) : this(file.Path)
        {
        }

        public FileInputStream(FileDescriptor fd) : this(fd.Path)
        {
        }

        public FileInputStream(string path)
        {
            if (!System.IO.File.Exists(path))
                throw new FileNotFoundException(path + " (No such file or directory)");
            _stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public FileChannel Channel => new FileChannel(_stream);

        public void Close() => _stream.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _stream.Dispose();
            base.Dispose(disposing);
        }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileOutputStream(File file) : this(file.Path)
        {
        }

        public FileOutputStream(string path)
        {
            try
            {
                // Only a missing directory becomes FileNotFoundException. Other open failures,
                // such as a path that is a directory, surface as .NET exceptions, where Java
                // throws FileNotFoundException for all of them.
                _stream = new FileStream(path, FileMode.Create, FileAccess.Write);
            }
            catch (DirectoryNotFoundException)
            {
                throw new FileNotFoundException(path + " (No such file or directory)");
            }
        }

        public FileChannel Channel => new FileChannel(_stream);

        public void Close() => _stream.Dispose();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _stream.Dispose();
            base.Dispose(disposing);
        }
    }

    public abstract class Reader : Java.Lang.Object
    {
        protected Reader(TextReader reader)
        {
            Inner = reader;
        }

        protected TextReader Inner { get; }

        /// <summary>Reads up to count chars; -1 at the end of the stream, as in Java.</summary>
        public int Read(char[] buffer, int offset, int count)
        {
            var n = Inner.Read(buffer, offset, count);
            return n == 0 && count > 0 ? -1 : n;
        }

        public void Close() => Inner.Dispose();
    }

    public class InputStreamReader : Reader
    {
        public InputStreamReader(Stream stream) : base(new StreamReader(stream))
        {
        }

        internal TextReader TextReader => Inner;
    }

    public class BufferedReader : Reader
    {
        /// <summary>
        /// Only an InputStreamReader can be wrapped. Any other Reader leaves Inner null, so
        /// ReadLine throws NullReferenceException, where Java's BufferedReader wraps any Reader.
        /// </summary>
        public BufferedReader(Reader reader) : base(reader is InputStreamReader isr ? isr.TextReader : null)
        {
        }

        public string ReadLine() => Inner.ReadLine();
    }

    public abstract class Writer : Java.Lang.Object
    {
        protected Writer(TextWriter writer)
        {
            Inner = writer;
        }

        protected TextWriter Inner { get; }

        public void Write(char[] buffer, int offset, int count) => Inner.Write(buffer, offset, count);

        public void Write(string text) => Inner.Write(text);

        public void Close() => Inner.Dispose();
    }

    public class FileWriter : Writer
    {
        public FileWriter(File file) : this(file.Path)
        {
        }

        public FileWriter(string path) : base(new StreamWriter(path, false))
        {
        }
    }
}
