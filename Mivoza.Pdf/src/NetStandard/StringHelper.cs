/*
 * Converts between .NET values and their PDF byte and text forms, with no state. Text strings are
 * encoded as WinAnsi or as UTF-16 big-endian with an FE FF marker and decoded by looking for a
 * byte-order marker. Numbers are parsed straight from raw bytes. Dates are written in PDF and XMP
 * forms and parsed back from the PDF form into local time.
 */
using System;
using System.Globalization;
using System.Text;
using Mivoza.Pdf.Core.Encodings;


namespace Mivoza.Pdf.NetStandard
{
  internal class StringHelper
  {
    #region Custom Collection

    internal static byte[] EncodeTextString(string value)
    {
      // A null string gives null, not an empty array.
      byte[] buffer = null;
      if (value != null)
      {
        // WinAnsi is used when every character fits; otherwise the text is UTF-16 big-endian after
        // an FE FF marker, so "Ω" becomes FE FF 03 A9.
        if (PdfEncoding.HasCharsOutsideWinAnsi(value))
        {
          // Two bytes per UTF-16 code unit plus two for the marker.
          buffer = new byte[value.Length * 2 + 2];
          buffer[0] = 0xFE;
          buffer[1] = 0xFF;
          Encoding.BigEndianUnicode.GetBytes(value, 0, value.Length, buffer, 2);
        }
        else
        {
          buffer = WinAnsiTableEncoding.Instance.GetBytes(value);
        }
      }

      return buffer;
    }

    internal static string DecodeTextString(byte[] buffer, int offset, int length)
    {
      if (buffer != null && length > 0)
      {
        if (buffer.Length >= offset + length)
        {
          if (length > 1 && offset + 1 < buffer.Length)
          {
            // A leading byte-order marker picks UTF-16 and is skipped, so two fewer bytes are
            // decoded.
            if (buffer[offset] == 0xFE && buffer[offset + 1] == 0xFF)
            {
              //big endian unicode
              return Encoding.BigEndianUnicode.GetString(buffer, offset + 2, length - 2);
            }
            else if (buffer[offset] == 0xFF && buffer[offset + 1] == 0xFE)
            {
              //little endian unicode
              return Encoding.Unicode.GetString(buffer, offset + 2, length - 2);
            }
          }
          // Without a marker, the bytes are decoded as WinAnsi.
          return WinAnsiTableEncoding.Instance.GetString(buffer, offset, length);
        }
        else
          return WinAnsiTableEncoding.Instance.GetString(buffer, offset, length);
      }
      // A null buffer or a length of 0 or less gives an empty string.
      return "";
    }

    /// <summary>
    /// Writes each byte as two uppercase hex digits in angle brackets: {0x0A, 0xFF} gives
    /// "&lt;0AFF&gt;" and null gives "&lt;&gt;".
    /// </summary>
    internal static string ToHexString(byte[] buffer)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<");
      if (buffer != null)
      {
        for (int i = 0; i < buffer.Length; i++)
        {
          sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", buffer[i]);
        }
      }
      sb.Append(">");

      return sb.ToString();
    }

    internal static double ParseNumber(byte[] buffer, int offset, int length)
    {
      // Scans right to left, adding each digit times a growing place value; a '.' divides the
      // total so far by that place value and turns those digits into the fraction. Example
      // "-12.5": 5, then '.' gives 0.5, then 2.5, then 12.5, then '-' gives -12.5.
      double result = 0;
      double divider = 1;
      bool signexists = false;

      //for performance issue start from end +=
      for (int index = offset + length - 1; index >= offset; index--)
      {
        switch (buffer[index])
        {
          case (byte)' ':
          case (byte)'!':
          case (byte)'"':
          case (byte)'#':
          case (byte)'$':
          case (byte)'%':
          case (byte)'&':
          case (byte)'\'':
          case (byte)'(':
          case (byte)')':
          case (byte)'*':
          case (byte)',':
          case (byte)'/':
          case (byte)'\r':
          case (byte)'\n':
            // Delimiters and whitespace are skipped, as are other bytes in the default case, so
            // they do not split the number: "1 2" gives 12.
            continue;

          case (byte)'.':
            result /= divider;
            divider = 1d;
            continue;

          case (byte)'-':
            // Only the first sign met from the right counts, so "--5" gives -5 and "+-5" gives 5.
            if(!signexists)
              result = -result;
            signexists = true;
            continue;

          case (byte)'+':
            signexists = true;
            continue;

          case (byte)'0':
          case (byte)'1':
          case (byte)'2':
          case (byte)'3':
          case (byte)'4':
          case (byte)'5':
          case (byte)'6':
          case (byte)'7':
          case (byte)'8':
          case (byte)'9':
            break;

          default:
            continue;
        }

        result += (buffer[index] - 48) * divider;
        divider *= 10;
      }

      return result;
    }

    internal static string FormatXmpDate(DateTime date)
    {
      // MinValue means no date was given, so the current time is used.
      if (date == DateTime.MinValue)
        date = DateTime.Now;

      string result = date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
      TimeSpan tzOffset = TimeZoneHelper.GetUtcOffset(date);
      // The sign comes from Ticks because Hours is 0 for an offset of -00:30, which still needs
      // "-"; the parts are then made positive, so -05:30 prints as "-05:30".
      string sign = tzOffset.Ticks < 0 ? "-" : "+";
      int offsetHours = tzOffset.Hours < 0 ? -tzOffset.Hours : tzOffset.Hours;
      int offsetMinutes = tzOffset.Minutes < 0 ? -tzOffset.Minutes : tzOffset.Minutes;
      result += sign + offsetHours.ToString("00", CultureInfo.InvariantCulture) + ":" + offsetMinutes.ToString("00", CultureInfo.InvariantCulture);

      return result;
    }

    internal static string FormatPdfDate(DateTime date)
    {
      if (date == DateTime.MinValue)
        date = DateTime.Now;

      //D:20191231084737-05'00'
      string result = "D:" + date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
      TimeSpan tzOffset = TimeZoneHelper.GetUtcOffset(date);
      string sign = tzOffset.Ticks < 0 ? "-" : "+";
      int offsetHours = tzOffset.Hours < 0 ? -tzOffset.Hours : tzOffset.Hours;
      int offsetMinutes = tzOffset.Minutes < 0 ? -tzOffset.Minutes : tzOffset.Minutes;
      result += sign + offsetHours.ToString("00", CultureInfo.InvariantCulture) + "'" + offsetMinutes.ToString("00", CultureInfo.InvariantCulture) + "'";

      return result;
    }

    internal static DateTime ParseDate(string value)
    {
      DateTime pdfDate = DateTime.MinValue;
      if (value != "" && value != null )
      {
        // The "D:" prefix is optional.
        if (value.StartsWith("D:"))
          value = value.Substring(2);

        // The date digits contain none of these characters, so the first one found starts the
        // time-zone part.
        int timezoneStart = value.IndexOfAny(new char[] { '+', '-', 'Z' });
        string timezoneOffset = "";
        if (timezoneStart != -1)
        {
          timezoneOffset = value.Substring(timezoneStart);
          value = value.Substring(0, timezoneStart);
        }

        //+xx'yy'  Whereas the minus sign (-) means that local time is behind UT, 
        //the plus sign (+) means that local time is ahead of UT.xx is the absolute value of
        //the offset in hours, and yy is the absolute value of the offset in minutes.
        int offsetSign = 1;
        if (timezoneOffset.Length > 0)
        {
          // "Z" means no offset; anything after it is ignored.
          if (timezoneOffset.StartsWith("Z"))
          {
            timezoneOffset = "0000";
          }
          else
          {
            if (timezoneOffset.StartsWith("-"))            
              offsetSign = -1;            
            
            timezoneOffset = timezoneOffset.Substring(1);
            // Example: "-05'30'" gives offsetSign -1 and "0530".
            timezoneOffset = timezoneOffset.Replace("'", "");
          }
        }
        else
        {
          // A date without a zone is taken as UT.
          timezoneOffset = "0000";
        }
        
        // Any exception ends parsing quietly: before ParseExact succeeds the result stays
        // MinValue, and after it the date is returned without the zone adjustment.
        try
        {
          // All 14 digits are required, so shorter forms such as "D:2019" throw and yield
          // MinValue.
          pdfDate = DateTime.ParseExact(value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

          // Subtracting the offset gives UT: 08:47:37 at -05'00' becomes 13:47:37.
          int offsetHours = offsetSign * int.Parse(timezoneOffset.Substring(0,2));
          int offsetMinutes = timezoneOffset.Length >= 4 ? offsetSign * int.Parse(timezoneOffset.Substring(2,2)) : 0;

          pdfDate = pdfDate.AddHours(-offsetHours);
          pdfDate = pdfDate.AddMinutes(-offsetMinutes);

          // ParseExact gives an unspecified kind, which ToLocalTime treats as UTC before
          // converting to local time.
          pdfDate = pdfDate.ToLocalTime();
        }
        catch
        {
        }
      }

      return pdfDate;
    }

    #endregion
  }
}
