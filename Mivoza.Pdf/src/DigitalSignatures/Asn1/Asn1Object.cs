/*
 * Models ASN.1 values and produces their DER bytes. Each value keeps a tag and, once built, its
 * tag-length-content encoding. The six leaf types (NULL, BOOLEAN, INTEGER, OBJECT IDENTIFIER and
 * two string types) decode their content into Value and call Encode in their constructors, so
 * GetDerEncoded returns the stored bytes. Sequences and sets hold child objects and rebuild their
 * encoding on every GetDerEncoded call by joining the children's encodings, recursively.
 * Asn1ParserToken is a separate holder for one tag-length-value read from DER input, with the
 * content split out from the header and nested tokens kept in Children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf.DigitalSignatures.Asn1
{
    /// <summary>
    /// Base of the ASN.1 values read from a signature: the tag and the DER encoding.
    /// </summary>
    public abstract class Asn1Object
    {
        /// <summary>
        /// Cast to a single byte when encoded, so only the low eight bits of the tag reach the
        /// output.
        /// </summary>
        protected Asn1Tag tag;
        /// <summary>
        /// Set together with isObjectEncoded by Encode; while the flag is false, GetDerEncoded asks
        /// DerEncode to build these bytes first.
        /// </summary>
        protected byte[] derEncoded;
        protected bool isObjectEncoded;

        /// <summary>
        /// Gets the tag.
        /// </summary>
        public Asn1Tag Tag => tag;

        /// <summary>
        /// Length of the DER encoding.
        /// </summary>
        internal virtual int GetEncodedLength()
        {
            // For a sequence this re-encodes the whole subtree on each call.
            return GetDerEncoded().Length;
        }

        /// <summary>
        /// Builds derEncoded from the value.
        /// </summary>
        protected virtual void DerEncode()
        {
        }

        /// <summary>
        /// The DER encoding (tag, length, content).
        /// </summary>
        internal virtual byte[] GetDerEncoded()
        {
            if (!isObjectEncoded)
            {
                DerEncode();
            }
            return derEncoded;
        }

        /// <summary>
        /// DER length bytes: short form below 128, else 0x80 + count and the big-endian length.
        /// </summary>
        protected static byte[] GetLengthBytes(int length)
        {
            if (length < 128)
            {
                return new byte[] { (byte)length };
            }
            List<byte> bytes = new List<byte>();
            // Bytes are taken lowest first and inserted at the front, giving big-endian order
            // without leading zeros: 300 yields 0x01 0x2C, and the prefix then makes 0x82 0x01
            // 0x2C; 128 gives 0x81 0x80.
            while (length > 0)
            {
                bytes.Insert(0, (byte)length);
                length >>= 8;
            }
            bytes.Insert(0, (byte)(0x80 | bytes.Count));
            return bytes.ToArray();
        }

        protected void Encode(byte[] content)
        {
            byte[] lengthBytes = GetLengthBytes(content.Length);
            // One tag byte, then the length bytes, then the content.
            derEncoded = new byte[1 + lengthBytes.Length + content.Length];
            derEncoded[0] = (byte)tag;
            Array.Copy(lengthBytes, 0, derEncoded, 1, lengthBytes.Length);
            Array.Copy(content, 0, derEncoded, 1 + lengthBytes.Length, content.Length);
            isObjectEncoded = true;
        }
    }

    /// <summary>
    /// An ASN.1 SEQUENCE: an ordered list of values.
    /// </summary>
    public class Asn1Sequence : Asn1Object, IList<Asn1Object>
    {
        /// <summary>
        /// Changes made after an earlier encoding still show up in the output, because
        /// GetDerEncoded rebuilds the encoding on each call.
        /// </summary>
        private List<Asn1Object> items = new List<Asn1Object>();

        internal Asn1Sequence()
        {
            tag = Asn1Tag.Sequence;
        }

        internal List<Asn1Object> Items => items;

        protected override void DerEncode()
        {
            List<byte> content = new List<byte>();
            foreach (Asn1Object item in items)
            {
                // Each child contributes its full tag-length-content, so nested sequences are
                // encoded recursively.
                content.AddRange(item.GetDerEncoded());
            }
            // Encode writes the tag byte unchanged; the first byte is then overwritten with the
            // constructed bit added.
            Asn1Tag saved = tag;
            Encode(content.ToArray());
            // Constructed forms carry the 0x20 bit; context-specific ones also keep their class bits.
            derEncoded[0] = (byte)((int)saved | 0x20);
        }

        internal override byte[] GetDerEncoded()
        {
            // Always rebuilt, ignoring isObjectEncoded, because items can be added, removed or
            // replaced after an earlier encoding.
            DerEncode();
            return derEncoded;
        }

        public Asn1Object this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(Asn1Object item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(Asn1Object item) => items.Contains(item);
        public void CopyTo(Asn1Object[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<Asn1Object> GetEnumerator() => items.GetEnumerator();
        public int IndexOf(Asn1Object item) => items.IndexOf(item);
        public void Insert(int index, Asn1Object item) => items.Insert(index, item);
        public bool Remove(Asn1Object item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// An ASN.1 SET.
    /// </summary>
    public class Asn1Set : Asn1Sequence
    {
        internal Asn1Set()
        {
            // Only the tag differs from a sequence; children are encoded in list order.
            tag = Asn1Tag.Set;
        }
    }

    /// <summary>
    /// ASN.1 NULL.
    /// </summary>
    public class Asn1Null : Asn1Object
    {
        internal Asn1Null()
        {
            tag = Asn1Tag.Null;
            Encode(new byte[0]);
        }
    }

    /// <summary>
    /// ASN.1 BOOLEAN.
    /// </summary>
    public class Asn1Boolean : Asn1Object
    {
        internal Asn1Boolean(byte[] value)
        {
            tag = Asn1Tag.Boolean;
            // Any nonzero first byte counts as true. Null or empty content gives false, and null
            // is encoded as a single zero byte.
            Value = value != null && value.Length > 0 && value[0] != 0;
            Encode(value ?? new byte[] { 0 });
        }

        public bool Value { get; }
    }

    /// <summary>
    /// ASN.1 INTEGER, kept as its big-endian content bytes.
    /// </summary>
    public class Asn1Integer : Asn1Object
    {
        private byte[] value;

        internal Asn1Integer(byte[] value)
        {
            tag = Asn1Tag.Integer;
            // Null becomes the one-byte integer zero; other content is stored as given, including
            // any leading zero bytes.
            this.value = value ?? new byte[] { 0 };
            Encode(this.value);
        }

        public byte[] Value => value;

        public override bool Equals(object obj)
        {
            Asn1Integer other = obj as Asn1Integer;
            if (other == null)
            {
                return false;
            }
            // Compared after dropping leading zero bytes, so {0x00, 0x80} equals {0x80}. The span
            // cast gives a byte-wise SequenceEqual.
            return ((ReadOnlySpan<byte>)Trim(value)).SequenceEqual(Trim(other.value));
        }

        public override int GetHashCode()
        {
            // Hashes the same trimmed bytes that Equals compares, so equal integers get equal
            // hashes.
            int hash = 17;
            foreach (byte b in Trim(value))
            {
                hash = hash * 31 + b;
            }
            return hash;
        }

        private static byte[] Trim(byte[] bytes)
        {
            int start = 0;
            // Keeps at least the last byte, so {0x00, 0x00} trims to {0x00}; an empty array stays
            // empty.
            while (start < bytes.Length - 1 && bytes[start] == 0)
            {
                start++;
            }
            return bytes.AsSpan(start).ToArray();
        }
    }

    /// <summary>
    /// ASN.1 OBJECT IDENTIFIER, with the dotted form in Value.
    /// </summary>
    public class Asn1ObjectIdentifier : Asn1Object
    {
        internal Asn1ObjectIdentifier(byte[] value)
        {
            tag = Asn1Tag.ObjectIdentifier;
            StringBuilder text = new StringBuilder();
            if (value != null && value.Length > 0)
            {
                // The first content byte packs the first two arcs as 40 * first + second, so 43
                // gives 1.3.
                text.Append(value[0] / 40).Append('.').Append(value[0] % 40);
                long part = 0;
                for (int i = 1; i < value.Length; i++)
                {
                    // Later arcs are base-128 groups, high group first, with 0x80 marking that
                    // more groups follow: 0x81 0x00 gives (1 << 7) | 0 = 128. A trailing group
                    // that still has 0x80 set is never appended.
                    part = (part << 7) | (uint)(value[i] & 0x7F);
                    if ((value[i] & 0x80) == 0)
                    {
                        text.Append('.').Append(part);
                        part = 0;
                    }
                }
            }
            Value = text.ToString();
            // The raw content, not the dotted text, is what gets encoded.
            Encode(value ?? new byte[0]);
        }

        public string Value { get; }
    }

    /// <summary>
    /// ASN.1 UTF8String.
    /// </summary>
    public class Asn1Utf8String : Asn1Object
    {
        internal Asn1Utf8String(byte[] value)
        {
            tag = Asn1Tag.Utf8String;
            // Null yields an empty string and empty content.
            Value = value == null ? string.Empty : Encoding.UTF8.GetString(value);
            Encode(value ?? new byte[0]);
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    /// <summary>
    /// ASN.1 PrintableString.
    /// </summary>
    public class Asn1PrintableString : Asn1Object
    {
        internal Asn1PrintableString(byte[] value)
        {
            tag = Asn1Tag.PrintableString;
            // Decoded as ASCII; null yields an empty string and empty content.
            Value = value == null ? string.Empty : Encoding.ASCII.GetString(value);
            Encode(value ?? new byte[0]);
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}

namespace Mivoza.Pdf.NetStandard
{
    using System.Collections.Generic;

    /// <summary>
    /// One TLV read from DER data: its tag, the whole encoding, the content bytes and, for
    /// constructed values, the nested tokens.
    /// </summary>
    internal class Asn1ParserToken
    {
        private List<Asn1ParserToken> children = new List<Asn1ParserToken>();

        /// <summary>
        /// headerLength counts the tag and length bytes at the start of encodedData. Content is
        /// copied from just after them, so headerLength + length must fit within encodedData or
        /// Array.Copy throws.
        /// </summary>
        internal Asn1ParserToken(int type, int length, int headerLength, byte[] encodedData)
        {
            Tag = type;
            EncodedData = encodedData;
            Content = new byte[length];
            System.Array.Copy(encodedData, headerLength, Content, 0, length);
        }

        /// <summary>The tag byte(s).</summary>
        internal int Tag { get; }

        /// <summary>The whole encoding.</summary>
        internal byte[] EncodedData { get; }

        /// <summary>The content bytes.</summary>
        internal byte[] Content { get; }

        /// <summary>The nested tokens.</summary>
        internal List<Asn1ParserToken> Children => children;
    }
}
