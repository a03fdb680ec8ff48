using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Base of the errors the library raises for PDF content it cannot handle.
    /// </summary>
    public class PdfException : Exception
    {
        public PdfException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The file's structure or an object in it is not valid PDF.
    /// </summary>
    public class PdfInvalidDataException : PdfException
    {
        public PdfInvalidDataException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The file's encryption cannot be handled.
    /// </summary>
    public class PdfEncryptionException : PdfException
    {
        public PdfEncryptionException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The password given does not open the file.
    /// </summary>
    public class PdfInvalidPasswordException : PdfEncryptionException
    {
        public PdfInvalidPasswordException(string message)
            : base(message)
        {
        }
    }
}
