/*
 * Round-trips hand-built PDF files through PdfFixedDocument. Form fields are filled, flattened or
 * cleared, files are appended and encrypted, and the saved bytes are either reopened or searched
 * as text. Template writes a complete file in memory, Save serializes a document into a fresh
 * readable stream, and InflatedStreams decompresses Flate streams so tests can look inside content
 * and appearance streams. Assertions on raw saved text depend on the writer's own spacing, such as
 * <</Type with no space between.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.Svg;
using Xunit;

namespace Pdf.Tests
{
    public class PdfFormTests
    {
        /// <summary>
        /// A one-page AcroForm template: a text field "Name" and a check box "Agree" (states /Yes, /Off),
        /// Helvetica as /Helv in the form resources; moreFields is appended to the /Fields array.
        /// </summary>
        private static MemoryStream Template(string label, string nameDa = "/Helv 12 Tf 0 g", string catalogEntries = "", string moreFields = "", params string[] moreObjects)
        {
            // Its /Length is taken from content.Length, which equals the byte count only while the
            // label stays ASCII.
            string content = "BT /Helv 12 Tf 72 720 Td (" + label + ") Tj ET";
            // Object numbers follow array order: 1 catalog, 2 page tree, 3 page, 4 Name widget, 5
            // Agree widget, 6 font, 7 content, and 8 and 9 the check box's Yes and Off
            // appearances. Objects from moreObjects start at 10, which is why callers refer to 10
            // 0 R and up. Each field is merged with its widget in one dictionary.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R /AcroForm << /Fields [4 0 R 5 0 R" + moreFields + "] /DA (/Helv 0 Tf 0 g) /DR << /Font << /Helv 6 0 R >> >> >> " + catalogEntries + ">>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 7 0 R /Resources << /Font << /Helv 6 0 R >> >> /Annots [4 0 R 5 0 R] >>",
                "<< /Type /Annot /Subtype /Widget /FT /Tx /T (Name) /Rect [72 600 300 620] /P 3 0 R /DA (" + nameDa + ") /F 4 >>",
                "<< /Type /Annot /Subtype /Widget /FT /Btn /T (Agree) /Rect [72 560 90 578] /P 3 0 R /V /Off /AS /Off /F 4 /MK << /CA (4) >> /DA (/ZaDb 0 Tf 0 g) /AP << /N << /Yes 8 0 R /Off 9 0 R >> >> >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /XObject /Subtype /Form /BBox [0 0 18 18] /Length 21 >>\nstream\n0 0 m 18 18 l S 0 0 m\nendstream",
                "<< /Type /XObject /Subtype /Form /BBox [0 0 18 18] /Length 0 >>\nstream\n\nendstream",
            };
            objects = objects.Concat(moreObjects).ToArray();
            StringBuilder pdf = new StringBuilder("%PDF-1.7\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                // The offset is taken before the obj header because xref entries must point at it;
                // pdf.Length counts chars, which equal bytes because the whole file is encoded as
                // ASCII.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // Subsection 0 to N covers object 0, the head of the free list, plus every object,
            // hence Size N+1. Each entry is a ten-digit offset, a five-digit generation, a type
            // and CRLF, exactly 20 bytes.
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f\r\n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n\r\n");
            }
            // startxref gives the offset of the xref keyword recorded above.
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return new MemoryStream(Encoding.ASCII.GetBytes(pdf.ToString()));
        }

        private static MemoryStream Save(PdfFixedDocument document, PdfSecurityHandler securityHandler = null)
        {
            // Re-wrapping the bytes gives a new stream positioned at 0, which the reader consumes
            // independently of the writer's stream.
            MemoryStream output = new MemoryStream();
            document.Save(output, securityHandler);
            return new MemoryStream(output.ToArray());
        }

        /// <summary>The text of every Flate stream in a saved file, one after another.</summary>
        private static string InflatedStreams(byte[] pdf)
        {
            StringBuilder text = new StringBuilder();
            // Latin1 maps each byte to one char, so a match index is also a byte index into pdf.
            // The pattern only matches when no > stands between /FlateDecode and the dictionary's
            // closing >>.
            foreach (Match match in Regex.Matches(Encoding.Latin1.GetString(pdf), @"/FlateDecode[^>]*>>\s*stream\r?\n"))
            {
                // The substream starts at the first data byte and runs to the end of the file; the
                // zlib framing, not /Length, marks where the data ends.
                using (var zlib = new ZLibStream(new MemoryStream(pdf, match.Index + match.Length, pdf.Length - match.Index - match.Length), CompressionMode.Decompress))
                using (var reader = new StreamReader(zlib, Encoding.Latin1))
                {
                    text.Append(reader.ReadToEnd());
                }
            }
            return text.ToString();
        }

        [Fact]
        public void FilledFieldsAreSavedAndReadBack()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one"));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";
            (document.Form.Fields["Agree"] as PdfCheckBoxField).Checked = true;

            PdfFixedDocument reopened = new PdfFixedDocument(Save(document));

            Assert.Single(reopened.Pages);
            Assert.Equal("Jane Smith", (reopened.Form.Fields["Name"] as PdfTextBoxField).Text);
            // The check box value reads back as the on-state name from its /AP /N dictionary, Yes,
            // not as a boolean.
            Assert.Equal("Yes", reopened.Form.Fields["Agree"].Value);
        }

        [Fact]
        public void FlattenedDocumentWithAppendedFileKeepsPagesAndDropsFields()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one"));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";
            // Flattening comes before appending. The appended template brings its own Name and
            // Agree fields, so the check below rejects only a Name field whose widget sits on the
            // first page.
            document.Form.FlattenFields();
            document.AppendFile(Template("Page two"));

            byte[] saved = Save(document).ToArray();
            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(saved));

            Assert.Equal(2, reopened.Pages.Count);
            Assert.DoesNotContain(reopened.Form.Fields, field => field.Name == "Name" && field.Widgets.Count > 0 && field.Widgets[0].Page == reopened.Pages[0]);
            Assert.Empty(reopened.Pages[0].Annotations);
        }

        [Fact]
        public void FlattenedFieldShowsItsTextWhenAppearanceOperatorsAreOnSeparateLines()
        {
            // The Name field's /DA splits the font and colour operators over two lines, which
            // appearance generation must still parse in order to draw the text.
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one", "/Helv 12 Tf\n0 g"));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";
            document.Form.FlattenFields();

            // Finding the text requires the flattened content to be Flate-compressed in the saved
            // file, since InflatedStreams reads nothing else.
            Assert.Contains("(Jane Smith) Tj", InflatedStreams(Save(document).ToArray()));
        }

        [Fact]
        public void FilledDocumentKeepsItsAttachmentDatesAndAssociatedFiles()
        {
            // Objects 10 and 11 are a file specification and its embedded file, reached both from
            // the embedded files name tree and from the catalog's /AF array.
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one",
                catalogEntries: "/Names << /EmbeddedFiles << /Names [(notes.txt) 10 0 R] >> >> /AF [10 0 R] ",
                moreObjects: new[] { "<< /Type /Filespec /F (notes.txt) /UF (notes.txt) /EF << /F 11 0 R >> /AFRelationship /Data >>",
                "<< /Type /EmbeddedFile /Params << /CreationDate (D:20200102030405Z) /ModDate (D:20200102030405Z) >> /Length 5 >>\nstream\nhello\nendstream" }));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";

            // ASCII decoding turns compressed bytes into ? but leaves plain dictionary text
            // searchable, so the assertion expects the /Params entry written uncompressed.
            string saved = Encoding.ASCII.GetString(Save(document).ToArray());

            Assert.Contains("/CreationDate (D:20200102030405Z)", saved);
            // The object number may change on save, so only an indirect reference is required.
            Assert.Matches(@"/AF\s*\[\s*\d+ 0 R", saved);
        }

        [Fact]
        public void FilledDocumentKeepsEveryLayerInItsLayerOrder()
        {
            // The four OCGs are objects 10 to 13, named A to D. /Order lists an unlabelled array
            // of A and B, then C, then a group labelled Notes that holds D.
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one",
                catalogEntries: "/OCProperties << /OCGs [10 0 R 11 0 R 12 0 R 13 0 R] /D << /Order [[10 0 R 11 0 R] 12 0 R [(Notes) 13 0 R]] >> >> ",
                moreObjects: new[] { "<< /Type /OCG /Name (A) >>", "<< /Type /OCG /Name (B) >>", "<< /Type /OCG /Name (C) >>", "<< /Type /OCG /Name (D) >>" }));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";

            PdfFixedDocument reopened = new PdfFixedDocument(Save(document));

            // Four top-level nodes means A and B stand as separate nodes beside C, with the Notes
            // group fourth and only D below it.
            Assert.Equal(4, reopened.OptionalContentProperties.DisplayTree.Nodes.Count);
            Assert.Single(reopened.OptionalContentProperties.DisplayTree.Nodes[3].Nodes);
        }

        /// <summary>An editable combo box "Colour" with items Red and Green, Red selected (/V and /I).</summary>
        private static MemoryStream ComboTemplate()
        {
            // /V (Red) and /I [0] agree, so each test starts from the first item selected.
            return Template("Page one", moreFields: " 10 0 R", moreObjects: "<< /Type /Annot /Subtype /Widget /FT /Ch /Ff 393216 /T (Colour) /Rect [72 520 300 540] /P 3 0 R /DA (/Helv 10 Tf 0 g) /Opt [(Red) (Green)] /V (Red) /I [0] >>");
        }

        [Fact]
        public void EditableComboKeepsATypedValueNotInItsList()
        {
            PdfFixedDocument document = new PdfFixedDocument(ComboTemplate());
            PdfComboBoxField colour = document.Form.Fields["Colour"] as PdfComboBoxField;
            // Blue is not in /Opt, so after saving and reopening the value must come from /V
            // alone, and SelectedIndex reports -1 because no item matches.
            colour.Value = "Blue";

            PdfComboBoxField reopened = new PdfFixedDocument(Save(document)).Form.Fields["Colour"] as PdfComboBoxField;

            Assert.Equal("Blue", reopened.Value);
            Assert.Equal(-1, reopened.SelectedIndex);
        }

        [Fact]
        public void ListSelectionSetToNullReadsEmpty()
        {
            PdfComboBoxField colour = new PdfFixedDocument(ComboTemplate()).Form.Fields["Colour"] as PdfComboBoxField;
            // A null index list is accepted as clearing the selection, leaving index -1 and no
            // item.
            colour.SelectedIndexes = null;

            Assert.Equal(-1, colour.SelectedIndex);
            Assert.Null(colour.SelectedItem);
        }

        [Fact]
        public void ListValueSetToNullStaysClearedAfterSaving()
        {
            PdfFixedDocument document = new PdfFixedDocument(ComboTemplate());
            // The reopened field must not take index 0 back from the template's /I [0].
            document.Form.Fields["Colour"].Value = null;

            Assert.Equal(-1, (new PdfFixedDocument(Save(document)).Form.Fields["Colour"] as PdfComboBoxField).SelectedIndex);
        }

        [Fact]
        public void FieldValuesAsLongAsTheReadBufferAreReadWholeAndTheFieldsAfterThemStillParse()
        {
            // The reader's token buffer holds 1 MiB: the literal value fills it exactly, the hex value runs one byte past it.
            const int bufferLength = 1 << 20;
            // Each widget's /V comes before its /T, so a value read short or long would lose the
            // field name and the lookups below would fail. The hex string has 2 × 1,048,577
            // digits, which decode to 1,048,577 bytes of 41, that is A.
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one", moreFields: " 10 0 R 11 0 R", moreObjects: new[] {
                "<< /Type /Annot /Subtype /Widget /FT /Tx /V (" + new string('x', bufferLength) + ") /T (Literal) /Rect [72 480 300 500] /P 3 0 R >>",
                "<< /Type /Annot /Subtype /Widget /FT /Tx /V <" + string.Concat(Enumerable.Repeat("41", bufferLength + 1)) + "> /T (Hex) /Rect [72 440 300 460] /P 3 0 R >>" }));

            Assert.Equal(new string('x', bufferLength), (document.Form.Fields["Literal"] as PdfTextBoxField).Text);
            // Only the start of the hex value is checked; the literal value is compared in full.
            Assert.StartsWith("AAAA", (document.Form.Fields["Hex"] as PdfTextBoxField).Text);
        }

        [Fact]
        public void EmptyingADecodedStreamOrItsSourceLeavesTheOtherWhole()
        {
            // The assertions require that DecodedStream hands out data not shared with
            // InternalStream: truncating either one leaves the other still reading hello.
            PdfCosStream stream = new PdfCosStream();
            stream.Stream = Encoding.ASCII.GetBytes("hello");
            stream.DecodedStream.SetLength(0);

            Assert.Equal("hello", Encoding.ASCII.GetString(stream.DecodedStream.ToArray()));

            PdfStream decoded = stream.DecodedStream;
            stream.InternalStream.SetLength(0);

            Assert.Equal("hello", Encoding.ASCII.GetString(decoded.ToArray()));
        }

        [Fact]
        public void PushButtonIconIsDrawnInItsAppearance()
        {
            // Object 10 is a button widget whose /MK has a caption and an /I entry pointing to
            // object 11, an empty 16 by 16 form XObject used as its icon.
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one", moreFields: " 10 0 R", moreObjects: new[] {
                "<< /Type /Annot /Subtype /Widget /FT /Btn /Ff 65536 /T (Go) /Rect [72 480 172 510] /P 3 0 R /DA (/Helv 10 Tf 0 g) /MK << /CA (Go) /TP 4 /I 11 0 R >> >>",
                "<< /Type /XObject /Subtype /Form /BBox [0 0 16 16] /Length 0 >>\nstream\n\nendstream" }));
            document.Form.Fields["Go"].Widgets[0].Rotation = 90;

            // Looks for any Do operator in the saved Flate streams, the operator that paints an
            // XObject such as the icon.
            Assert.Matches(@"/\w+ Do", InflatedStreams(Save(document).ToArray()));
        }

        [Fact]
        public void OutlineItemSetAtTopLevelPointsItsParentAtTheOutlines()
        {
            // Outline tree: object 10 is the root, 11 is Alpha with child 13 Gamma, and 12 is
            // Beta.
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one", catalogEntries: "/Outlines 10 0 R ", moreObjects: new[] {
                "<< /Type /Outlines /First 11 0 R /Last 12 0 R /Count 3 >>",
                "<< /Title (Alpha) /Parent 10 0 R /Next 12 0 R /First 13 0 R /Last 13 0 R /Count 1 >>",
                "<< /Title (Beta) /Parent 10 0 R /Prev 11 0 R >>",
                "<< /Title (Gamma) /Parent 11 0 R >>" }));
            PdfOutlineItem gamma = document.Outline[0].Items[0];
            document.Outline[0].Items.RemoveAt(0);
            // Gamma is detached from Alpha and replaces Beta at top level, so on save its /Parent
            // must become the root, not Alpha.
            document.Outline[1] = gamma;

            string saved = Encoding.Latin1.GetString(Save(document).ToArray());
            // Reads the object number the writer gave the outline root; Gamma's dictionary must
            // name that object as /Parent before any > character.
            string outlines = Regex.Match(saved, @"(\d+) 0 obj\s*<</Type /Outlines").Groups[1].Value;
            Assert.Matches(@"<</Title \(Gamma\)[^>]*/Parent " + outlines + " 0 R", saved);
        }

        [Fact]
        public void AppendedFileBringsItsOutlineItems()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one"));
            // The appended file carries an outline of Chapter with child Section, while the first
            // file has no outline at all.
            document.AppendFile(Template("Page two", catalogEntries: "/Outlines 10 0 R ", moreObjects: new[] {
                "<< /Type /Outlines /First 11 0 R /Last 11 0 R /Count 2 >>",
                "<< /Title (Chapter) /Parent 10 0 R /First 12 0 R /Last 12 0 R /Count 1 /Dest [0 /Fit] >>",
                "<< /Title (Section) /Parent 11 0 R /Dest [0 /Fit] >>" }));

            PdfFixedDocument reopened = new PdfFixedDocument(Save(document));

            Assert.Equal(2, reopened.Pages.Count);
            Assert.Equal("Chapter", Assert.Single(reopened.Outline).Title);
            Assert.Equal("Section", Assert.Single(reopened.Outline[0].Items).Title);
        }

        [Fact]
        public void NestedSvgIsPlacedAtItsXYAndSizedFromItsPercentOrMissingSize()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one"));
            PdfSvgDrawing svg = new PdfSvgDrawing(new MemoryStream(Encoding.ASCII.GetBytes(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\">" +
                "<svg x=\"50\" y=\"20\" width=\"50%\" height=\"50%\"><rect width=\"7\" height=\"7\"/></svg>" +
                "<svg y=\"10%\"><rect width=\"9\" height=\"9\"/></svg></svg>")));
            // The root is 200 by 100, drawn at its own size. For the first nested svg, 50% of 200
            // and of 100 gives 100 by 50, translated to 50, 20. For the second, y of 10% of 100 is
            // 10, and the missing width and height take the full 200 by 100.
            document.Pages[0].Graphics.DrawFormXObject(svg, 0, 0, 200, 100);

            string saved = Encoding.Latin1.GetString(Save(document).ToArray());

            Assert.Matches(@"1 0 0 1 50 20 cm\s+0 0 100 50 re\s+W", saved);
            Assert.Matches(@"1 0 0 1 0 10 cm\s+0 0 200 100 re\s+W", saved);
        }

        [Fact]
        public void NestedSvgViewBoxIsReadAndMappedLikeTheRootOne()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Page one"));
            // The first viewBox separates its numbers with commas and spaces, which must parse as
            // 10 10 100 50.
            PdfSvgDrawing svg = new PdfSvgDrawing(new MemoryStream(Encoding.ASCII.GetBytes(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"400\" height=\"400\">" +
                "<svg width=\"200\" height=\"200\" viewBox=\"10, 10, 100, 50\" preserveAspectRatio=\"xMinYMin meet\"><rect width=\"50%\" height=\"10\"/></svg>" +
                "<svg y=\"200\" width=\"200\" height=\"100\" viewBox=\"0 0 50 50\"><rect width=\"5\" height=\"5\"/></svg></svg>")));
            document.Pages[0].Graphics.DrawFormXObject(svg, 0, 0, 400, 400);

            // Meet takes the smaller scale. The first is min(200/100, 200/50) = 2 and the second
            // is min(200/50, 100/50) = 2. That leaves 100 of the second's 200 width used, so its
            // centring shift is (200 - 100) / 2 = 50.
            string saved = Encoding.Latin1.GetString(Save(document).ToArray());

            // Scaled by 2 to fit the 100-wide viewBox into 200, shifted by its 10, 10 origin, and the
            // rect's 50% taken of the viewBox's 100.
            Assert.Matches(@"0 0 200 200 re\s+W\s+n\s+2 0 0 2 0 0 cm\s+1 0 0 1 -10 -10 cm\s+(/DeviceRGB cs\s+0 0 0 sc\s+)?0 0 m\s+50 0 l", saved);
            // With no preserveAspectRatio, "xMidYMid meet": scaled evenly by 2 and centred across the 200 width.
            Assert.Matches(@"0 0 200 100 re\s+W\s+n\s+1 0 0 1 50 0 cm\s+2 0 0 2 0 0 cm", saved);
        }

        [Fact]
        public void Aes256DocumentOpensOnlyWithItsPassword()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Secret"));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";
            // Saved with 256-bit AES and distinct user and owner passwords.
            PdfAesSecurityHandler security = new PdfAesSecurityHandler { KeySize = 256, UserPassword = "open sesame", OwnerPassword = "owner" };

            byte[] saved = Save(document, security).ToArray();

            PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(saved), "open sesame", null);
            Assert.Equal("Jane Smith", (reopened.Form.Fields["Name"] as PdfTextBoxField).Text);
            // A wrong password fails in the constructor with PdfInvalidPasswordException.
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(new MemoryStream(saved), "wrong", null));
        }

        [Fact]
        public void Rc4DocumentWithoutKeyLengthOpensWithItsDefaultKeyLength()
        {
            PdfFixedDocument document = new PdfFixedDocument(Template("Secret"));
            (document.Form.Fields["Name"] as PdfTextBoxField).Text = "Jane Smith";
            // /Length is blanked out in place, so every offset stays: version 2 then means 40 bits, version 4 128 bits.
            string v2 = Encoding.Latin1.GetString(Save(document, new PdfRc4SecurityHandler { KeySize = 40, UserPassword = "pw" }).ToArray())
                .Replace("/Standard/Length 40 ", "/Standard           ").Replace("/P -4 /V 1 ", "/P -4 /V 2 ");
            // Saved with EncryptMetadata off and no KeySize set; the replacement expects the
            // writer to have used 128 bits.
            string v4 = Encoding.Latin1.GetString(Save(document, new PdfRc4SecurityHandler { EncryptMetadata = false, UserPassword = "pw" }).ToArray())
                .Replace("/Standard/Length 128 ", "/Standard            ");

            // Replace does nothing when its text is absent, so this checks that both edits took
            // effect before the files are read.
            Assert.DoesNotContain("/Standard/Length", v2 + v4);
            foreach (string saved in new[] { v2, v4 })
            {
                // Latin1 maps every byte to one char and back, so the encrypted bytes survive the
                // string edits; opening then has to derive the key length from /V alone.
                PdfFixedDocument reopened = new PdfFixedDocument(new MemoryStream(Encoding.Latin1.GetBytes(saved)), "pw", null);
                Assert.Equal("Jane Smith", (reopened.Form.Fields["Name"] as PdfTextBoxField).Text);
            }
        }
    }
}
