/*
 * Decodes ASN.1 tag-length-value bytes in two ways. ParseTokens builds a tree of raw tokens, and
 * CreateObjects then maps that tree to typed ASN.1 objects such as integers, strings, times and
 * object identifiers. ParseObjects goes straight from bytes to objects; it separates only
 * sequences, sets and constructed context-specific elements and keeps everything else as raw
 * encoded data. Both routes share ReadValue, which reads bytes as a big-endian integer, and
 * ReadLength, which checks a length against the available bytes and advances the read position
 * past it.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Provides a mechanism to parse the ASN1 data and create ASN1 objects from the ASN1 encoded data.
	/// </summary>
	internal class Asn1Parser
    {
        /// <summary>
        /// Parses the ASN1 data returns a List. Each element of it contains a parsed ASN1 token.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="dataSize"></param>
        /// <returns></returns>
        internal static List<Asn1ParserToken> ParseTokens(byte[] buffer, int dataSize)
        {
            List<Asn1ParserToken> rootTokens = new List<Asn1ParserToken>();

            ParseTokens(buffer, rootTokens, 0, dataSize);

            return rootTokens;
        }

        /// <summary>
        /// start counts nesting depth rather than a byte offset: each recursive call passes start +
        /// 1, and once it reaches dataSize no deeper level is parsed. Each level reads buffer from
        /// offset 0 through to its end.
        /// </summary>
        private static void ParseTokens(byte[] buffer, List<Asn1ParserToken> tokens, int start, int dataSize)
        {
            if (start >= dataSize)
            {
                return;
            }

            int i = 0;
            int tokenStartPosition = 0;

            while (i < buffer.Length)
            {
                // Bit 0x20 of the first identifier byte marks a constructed encoding, whose
                // content holds nested elements.
                bool constructed = ((buffer[i] & 0x20) != 0 ? true : false);
                // When the low five bits are all set, the tag runs over several bytes: following
                // bytes belong to it while their top bit is set, and the first byte without that
                // bit ends it.
                if ((buffer[i] & 0x1F) == 0x1F)
                {
                    while ((buffer[++i] & 0x80) != 0)
                    {
                    }
                }
                i++;
                // The tag is the identifier bytes read as one big-endian integer, so a one-byte
                // tag 0x30 gives 48.
                int type = ReadValue(buffer, tokenStartPosition, i - tokenStartPosition);
                // A zero tag stops this level, and any bytes after it in the buffer are not
                // parsed.
                if (type == 0)
                {
                    return;
                }

                int length = ReadLength(buffer, ref i, buffer.Length);

                i += length;

                byte[] encodedData = new byte[i - tokenStartPosition];

                Array.Copy(buffer, tokenStartPosition, encodedData, 0, i - tokenStartPosition);

                // The third argument is the header size. For tag 0x04, length byte 0x03 and 3
                // content bytes, i ends 5 past the start, giving 5 - 3 = 2.
                Asn1ParserToken token = new Asn1ParserToken(type, length, i - length - tokenStartPosition, encodedData);
                tokens.Add(token);

                if (constructed)
                {
                    // The token's content is parsed into its Children list, which forms the tree
                    // that CreateObjects later walks.
                    ParseTokens(token.Content, token.Children, start + 1, dataSize);
                }

                tokenStartPosition = i;
            }
        }

        #region class methods

        /// <summary>
        /// Parses the token type
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        internal static int ReadValue(byte[] buffer, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
            {
                // Bytes are combined big-endian, so 0x01 0x02 gives 0x0102 = 258.
                value <<= 8;
                value |= buffer[offset + i];
            }
            return value;
        }

        private static int ReadLength(byte[] buffer, ref int position, int end)
        {
            // end is capped at the buffer length, so a larger end cannot lead to a read outside
            // the buffer.
            if (end > buffer.Length)
            {
                end = buffer.Length;
            }

            if (position >= end)
            {
                throw new FormatException("Unexpected end of ASN1 data.");
            }

            // A set top bit means long form, where the low bits give how many following bytes hold
            // the length; otherwise the byte is the length itself. Short form 0x05 gives 5 and
            // advances position by 1, while long form 0x82 0x01 0x00 gives 256 and advances it by
            // 3.
            bool longForm = (buffer[position] & 0x80) != 0;
            int count = longForm ? (buffer[position] & 0x1F) : 0;

            // More than four length bytes, or more than remain before end, are rejected before
            // anything is read.
            if (count > 4 || count > end - position - 1)
            {
                throw new FormatException("Invalid ASN1 length.");
            }

            int length = longForm ? ReadValue(buffer, position + 1, count) : buffer[position];
            position += count + 1;

            // The content must fit between the new position and end, and a negative length is
            // rejected as well.
            if (length < 0 || length > end - position)
            {
                throw new FormatException("Invalid ASN1 length.");
            }

            return length;
        }

        /// <summary>
        /// Parses the ASN1 data and returns a List containing Asn1Object data.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static List<Asn1Object> ParseObjects(byte[] data)
        {
            List<Asn1Object> objects = new List<Asn1Object>();

            ParseObjects(data, 0, data.Length, objects);

            return objects;
        }

        /// <summary>
        /// Parses the ASN1 data and returns a List containing Asn1Object data.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="objects"></param>
        internal static void ParseObjects(byte[] buffer, int offset, int length, List<Asn1Object> objects)
        {
            // Unlike ParseTokens, this works inside a window of buffer from offset for length
            // bytes, and ReadLength is bounded by the window's end, so a child cannot claim bytes
            // beyond its parent.
            int i = offset;
            int typeStartPosition = offset;

            while (i < (offset + length))
            {
                bool constructed = ((buffer[i] & 0x20) != 0 ? true : false);
                if ((buffer[i] & 0x1F) == 0x1F)
                {
                    while ((buffer[++i] & 0x80) != 0)
                    {
                    }
                }
                i++;
                Asn1Tag type = (Asn1Tag)ReadValue(buffer, typeStartPosition, i - typeStartPosition);

                if (constructed)
                {
                    // Clearing the constructed bit lets a constructed sequence or set match the
                    // Sequence and Set cases.
                    type = (Asn1Tag)((int)type & ~0x20);
                }

                int dataLength = ReadLength(buffer, ref i, offset + length);

                int dataStartPosition = i;

                i += dataLength;

                switch (type)
                {
                    case Asn1Tag.Sequence:
                        Asn1Sequence seq = new Asn1Sequence();
                        objects.Add(seq);

                        // A sequence whose constructed bit is clear is added with no items.
                        if (constructed)
                        {
                            ParseObjects(buffer, dataStartPosition, dataLength, seq.Items);
                        }
                        break;

                    case Asn1Tag.Set:
                        Asn1Set set = new Asn1Set();
                        objects.Add(set);

                        if (constructed)
                        {
                            ParseObjects(buffer, dataStartPosition, dataLength, set.Items);
                        }

                        break;

                    default:

                        // Other constructed elements whose tag carries the context-specific bits
                        // become context-specific sequences numbered by the tag's low four bits,
                        // and their content is parsed as children.
                        if (constructed && (type & Asn1Tag.ContextSpecific) == Asn1Tag.ContextSpecific)
                        {
                            Asn1ContextSpecificSequence contextSpecificSequence = new Asn1ContextSpecificSequence((int)type & 0xF, true);
                            objects.Add(contextSpecificSequence);

                            ParseObjects(buffer, dataStartPosition, dataLength, contextSpecificSequence.Items);
                        }
                        else
                        {
                            // Anything else keeps its full encoding, tag and length bytes
                            // included, from typeStartPosition to the end of its content.
                            byte[] encodedData = new byte[i - typeStartPosition];
                            Array.Copy(buffer, typeStartPosition, encodedData, 0, i - typeStartPosition);
                            Asn1EncodedData asn1Data = new Asn1EncodedData(encodedData);
                            objects.Add(asn1Data);
                        }
                        break;
                }

                typeStartPosition = i;
            }
        }
        #endregion

        /// <summary>
        /// Parses the list containing parser tokens and returns a list of the ASN1 objects.
        /// </summary>
        /// <param name="tokens"></param>
        /// <param name="asn1Objects"></param>
        internal static void CreateObjects(List<Asn1ParserToken> tokens, IList<Asn1Object> asn1Objects)
        {
            for (int i = 0; i < tokens.Count; i++)
            {
                int token = tokens[i].Tag;
                bool constructed = ((token & 0x20) != 0 ? true : false);
                // Removing the constructed bit before matching makes a constructed tag and its
                // primitive form map to the same Asn1Tag value.
                var tokenType = (Asn1Tag)(token & ~0x20);

                if (constructed)
                {
                    switch (tokenType)
                    {
                        case Asn1Tag.Sequence:
                            Asn1Sequence seq = new Asn1Sequence();
                            asn1Objects.Add(seq);
                            CreateObjects(tokens[i].Children, seq);
                            break;

                        case Asn1Tag.Set:
                            Asn1Set set = new Asn1Set();
                            asn1Objects.Add(set);
                            CreateObjects(tokens[i].Children, set);
                            break;

                        default:
                            // Every constructed token other than a sequence or set becomes a
                            // context-specific sequence, whatever its class, and receives the full
                            // tag value.
                            Asn1ContextSpecificSequence contextSpecificSequence = new Asn1ContextSpecificSequence(token, false);
                            asn1Objects.Add(contextSpecificSequence);
                            CreateObjects(tokens[i].Children, contextSpecificSequence);
                            break;
                    }

                    // continue skips the primitive switch below, since the constructed token has
                    // already been handled.
                    continue;
                }

                switch (tokenType)
                {
                    case Asn1Tag.Null:
                        Asn1Null null_asn1 = new Asn1Null();
                        asn1Objects.Add(null_asn1);
                        break;

                    case Asn1Tag.ObjectIdentifier:
                        // Typed objects are built from the token's content bytes only.
                        Asn1ObjectIdentifier identifier = new Asn1ObjectIdentifier(tokens[i].Content);
                        asn1Objects.Add(identifier);
                        break;

                    case Asn1Tag.Integer:
                        Asn1Integer integer = new Asn1Integer(tokens[i].Content);
                        asn1Objects.Add(integer);
                        break;

                    case Asn1Tag.Utf8String:
                        Asn1Utf8String utf8String = new Asn1Utf8String(tokens[i].Content);
                        asn1Objects.Add(utf8String);
                        break;

                    case Asn1Tag.IA5String:
                        Asn1IA5String iA5String = new Asn1IA5String(tokens[i].Content);
                        asn1Objects.Add(iA5String);
                        break;

                    case Asn1Tag.PrintableString:
                        Asn1PrintableString printableString = new Asn1PrintableString(tokens[i].Content);
                        asn1Objects.Add(printableString);
                        break;

                    case Asn1Tag.Boolean:
                        Asn1Boolean boolean = new Asn1Boolean(tokens[i].Content);
                        asn1Objects.Add(boolean);
                        break;

                    case Asn1Tag.UtcTime:
                        Asn1UtcTime utcTime = new Asn1UtcTime(tokens[i].Content);
                        asn1Objects.Add(utcTime);
                        break;

                    case Asn1Tag.OctetString:
                        Asn1OctetString octetString = new Asn1OctetString(tokens[i].Content);
                        asn1Objects.Add(octetString);
                        break;

                    case Asn1Tag.BitString:
                        Asn1BitString bitString = new Asn1BitString(tokens[i].Content);
                        asn1Objects.Add(bitString);
                        break;

                    default:
                        // Unrecognised primitive tags keep the token's whole encoding instead of
                        // just its content.
                        Asn1EncodedData data = new Asn1EncodedData(tokens[i].EncodedData);
                        asn1Objects.Add(data);
                        break;
                }
            }
        }
    }
}
