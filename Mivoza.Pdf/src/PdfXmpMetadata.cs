/*
 * Keeps a PDF's XMP metadata stream in step with its document information. The stream is parsed if
 * it has content and reshaped into an x:xmpmeta root that holds one rdf:RDF element. Each
 * rdf:Description for Dublin Core, the PDF schema and the XMP basic properties is then found or
 * created and filled from PdfDocumentInformation. When the PDF/UA or PDF/A flags are set,
 * identification descriptions are added or updated from the shared part and conformance fields.
 * The whole tree is built in memory and then written back over the same stream inside an xpacket
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Mivoza.Pdf
{
    public class PdfXmpMetadata
    {
        /// <summary>
        /// Serves as both source and destination: UpdateFromDocumentInformation reads the existing
        /// packet through its decoded stream and then overwrites its internal stream with the new
        /// packet.
        /// </summary>
        private Mivoza.Pdf.Core.Cos.PdfCosStream metadataStream;
        /// <summary>
        /// When true, UpdateFromDocumentInformation adds or refreshes the PDF/A extension and
        /// identification data in the packet.
        /// </summary>
        private bool isPdfA;
        /// <summary>
        /// Written as pdfaid:part on the PDF/A path and also as pdfuaid:part on the PDF/UA path, so
        /// one value serves both.
        /// </summary>
        private string part;
        /// <summary>
        /// Written as pdfaid:conformance, and only on the PDF/A path.
        /// </summary>
        private string conformance;
        /// <summary>
        /// When true, an rdf:Description that declares the pdfuaid namespace is found or created,
        /// and its part is set from the part field.
        /// </summary>
        private bool isPdfUA;
        /// <summary>
        /// Only keeps the stream; nothing is parsed until UpdateFromDocumentInformation runs.
        /// </summary>
        internal PdfXmpMetadata(Mivoza.Pdf.Core.Cos.PdfCosStream metadataStream)
        {
            this.metadataStream = metadataStream;
        }
        /// <summary>
        /// Merges the document information into the existing XMP tree rather than replacing it, so
        /// elements this code does not touch survive a rewrite. Calling it again updates the same
        /// Description nodes, found by their namespace attributes, instead of adding duplicates.
        /// Each node it attaches is added to its parent's ChildNodes and has ParentNode set,
        /// keeping both directions of the tree in step.
        /// </summary>
        internal void UpdateFromDocumentInformation(PdfDocumentInformation documentInformation)
        {
            // metadataDocument is the tree that gets saved; loadedDocument holds the parsed stream
            // until the code decides whether it becomes that tree or is nested inside a new root.
            Mivoza.Pdf.Core.Xml.XmlDocument metadataDocument = new Mivoza.Pdf.Core.Xml.XmlDocument();
            Mivoza.Pdf.Core.Xml.XmlDocument loadedDocument = new Mivoza.Pdf.Core.Xml.XmlDocument();
            // An exception anywhere in this block, from parsing through writing, is caught and
            // discarded, so the caller gets no error.
            try
            {
                Mivoza.Pdf.Core.Xml.XmlNameCache nameCache = new Mivoza.Pdf.Core.Xml.XmlNameCache();
                // An empty stream is not parsed, which leads to a fresh packet being built below.
                if (this.metadataStream.InternalStream.Length > 0L)
                {
                    loadedDocument.Load(this.metadataStream.DecodedStream);
                    if (loadedDocument.Root != null)
                    {
                        // Only a root whose local name is xmpmeta is taken as the packet itself;
                        // loadedDocument is then cleared so the same root is not also nested
                        // below.
                        if (loadedDocument.Root.Name.LocalName == "xmpmeta")
                        {
                            metadataDocument = loadedDocument;
                            loadedDocument = null;
                        }
                    }
                }

                // A missing root means no xmpmeta packet was adopted above, so a new x:xmpmeta
                // root is built with the x namespace declared on it.
                if (metadataDocument.Root == null)
                {
                    metadataDocument.Root = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("x:xmpmeta"));
                    metadataDocument.Root.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
                    metadataDocument.Root.Attributes[nameCache.GetName("xmlns:x")] = "adobe:ns:meta/";
                    metadataDocument.Root.XmlNamespace = nameCache.GetName("xmlns:x");
                    // A parsed document with some other root, such as a bare rdf:RDF element, is
                    // moved under the new root so its content is kept rather than dropped.
                    if (loadedDocument != null)
                    {
                        if (loadedDocument.Root != null)
                        {
                            metadataDocument.Root.ChildNodes.Add(loadedDocument.Root);
                            loadedDocument.Root.ParentNode = metadataDocument.Root;
                            loadedDocument = null;
                        }
                    }
                }

                // Without an rdf:RDF element there is nowhere to put the Description nodes, so one
                // is created with the RDF namespace declared on it.
                Mivoza.Pdf.Core.Xml.XmlNode rdfNode = metadataDocument.Root.SelectSingleNode(new string[] { "rdf:RDF" });
                if (rdfNode == null)
                {
                    rdfNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:RDF"));
                    rdfNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
                    rdfNode.Attributes[nameCache.GetName("xmlns:rdf")] = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
                    rdfNode.XmlNamespace = nameCache.GetName("xmlns:rdf");
                    metadataDocument.Root.ChildNodes.Add(rdfNode);
                    rdfNode.ParentNode = metadataDocument.Root;
                }

                // Each schema lives in its own rdf:Description, picked out by the namespace it
                // declares; the Dublin Core one is looked up by its xmlns:dc attribute.
                Mivoza.Pdf.Core.Xml.XmlNode dublinCoreNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:dc", null);
                Mivoza.Pdf.Core.Xml.XmlNode formatNode;
                if (dublinCoreNode == null)
                {
                    dublinCoreNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Description"));
                    dublinCoreNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
                    dublinCoreNode.Attributes[nameCache.GetName("rdf:about")] = "";
                    dublinCoreNode.Attributes[nameCache.GetName("xmlns:dc")] = "http://purl.org/dc/elements/1.1/";
                    rdfNode.ChildNodes.Add(dublinCoreNode);
                    dublinCoreNode.ParentNode = rdfNode;
                    // dc:format is written only when the Description is created, so an existing
                    // Description keeps whatever format it already has.
                    formatNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("dc:format"));
                    formatNode.Content = "application/pdf";
                    dublinCoreNode.ChildNodes.Add(formatNode);
                    formatNode.ParentNode = dublinCoreNode;
                }

                // Each Update call comes after its Description node is ensured, because it only
                // fills that node's children. New Descriptions are appended, so a fresh packet
                // orders them dc, pdf, xmp, then PDF/UA and PDF/A.
                UpdateDublinCoreSchema(dublinCoreNode, nameCache, documentInformation);
                // The PDF schema Description is found or created the same way, keyed by its
                // xmlns:pdf attribute.
                Mivoza.Pdf.Core.Xml.XmlNode pdfNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdf", null);
                if (pdfNode == null)
                {
                    pdfNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Description"));
                    pdfNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
                    pdfNode.Attributes[nameCache.GetName("rdf:about")] = "";
                    pdfNode.Attributes[nameCache.GetName("xmlns:pdf")] = "http://ns.adobe.com/pdf/1.3/";
                    rdfNode.ChildNodes.Add(pdfNode);
                    pdfNode.ParentNode = rdfNode;
                }

                UpdatePdfSchema(pdfNode, nameCache, documentInformation);
                Mivoza.Pdf.Core.Xml.XmlNode xmpNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:xmp", null);
                if (xmpNode == null)
                {
                    xmpNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Description"));
                    xmpNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
                    xmpNode.Attributes[nameCache.GetName("rdf:about")] = "";
                    xmpNode.Attributes[nameCache.GetName("xmlns:xmp")] = "http://ns.adobe.com/xap/1.0/";
                    rdfNode.ChildNodes.Add(xmpNode);
                    xmpNode.ParentNode = rdfNode;
                }

                UpdateXmpBasicSchema(xmpNode, nameCache, documentInformation);
                Mivoza.Pdf.Core.Xml.XmlNode pdfUAIdNode;
                if (isPdfUA)
                {
                    // Reuses a Description that already declares xmlns:pdfuaid; a new one gets
                    // that declaration here, and UpdatePdfUAIdSchema finds the same value and
                    // leaves it unchanged.
                    pdfUAIdNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfuaid", null);
                    if (pdfUAIdNode == null)
                    {
                        pdfUAIdNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Description"));
                        pdfUAIdNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
                        pdfUAIdNode.Attributes[nameCache.GetName("rdf:about")] = "";
                        pdfUAIdNode.Attributes[nameCache.GetName("xmlns:pdfuaid")] = "http://www.aiim.org/pdfua/ns/id/";
                        rdfNode.ChildNodes.Add(pdfUAIdNode);
                        pdfUAIdNode.ParentNode = rdfNode;
                    }

                    UpdatePdfUAIdSchema(pdfUAIdNode, nameCache);
                }

                Mivoza.Pdf.Core.Xml.XmlNode pdfAExtensionNode;
                Mivoza.Pdf.Core.Xml.XmlNode pdfAIdNode;
                if (isPdfA)
                {
                    // An existing extension Description becomes the single home of the PDF/A
                    // identification: a separate pdfaid Description is removed, and part and
                    // conformance are written into the extension node instead.
                    pdfAExtensionNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaExtension", null);
                    if (pdfAExtensionNode != null)
                    {
                        pdfAIdNode = rdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaid", null);
                        // The identity check keeps the node from being removed when one
                        // Description declares both namespaces and so is returned by both lookups.
                        if (pdfAIdNode != null && pdfAIdNode != pdfAExtensionNode)
                        {
                            rdfNode.ChildNodes.Remove(pdfAIdNode);
                        }

                        UpdatePdfAExtensionSchema(pdfAExtensionNode, nameCache);
                    }
                    else
                    {
                        // With no extension Description, a raw node is built from markup text
                        // holding two Descriptions. The first declares extension schemas for the
                        // pdf Trapped property, the xmpMM InstanceID property and the pdfaid part,
                        // amd and conformance properties. The second holds pdfaid:part and
                        // pdfaid:conformance. string.Format puts part at {0} and conformance at
                        // {1} as plain text, so part 1 with conformance B yields those two values
                        // in that element.
                        pdfAExtensionNode = new Mivoza.Pdf.Core.Xml.XmlRawNode(string.Format("<rdf:Description rdf:about=\"\"\r\n    xmlns:pdfaExtension=\"http://www.aiim.org/pdfa/ns/extension/\"    xmlns:pdfaSchema=\"http://www.aiim.org/pdfa/ns/schema#\"    xmlns:pdfaProperty=\"http://www.aiim.org/pdfa/ns/property#\">\r\n<pdfaExtension:schemas>\r\n   <rdf:Bag>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://ns.adobe.com/pdf/1.3/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>pdf</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>Adobe PDF Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>A name object indicating whether the document has been modified to include trapping information</pdfaProperty:description>\r\n                  <pdfaProperty:name>Trapped</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://ns.adobe.com/xap/1.0/mm/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>xmpMM</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>XMP Media Management Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>UUID based identifier for specific incarnation of a document</pdfaProperty:description>\r\n                  <pdfaProperty:name>InstanceID</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>URI</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://www.aiim.org/pdfa/ns/id/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>pdfaid</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>PDF/A ID Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Part of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>part</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Integer</pdfaProperty:valueType>\r\n               </rdf:li>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Amendment of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>amd</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Conformance level of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>conformance</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n   </rdf:Bag>\r\n</pdfaExtension:schemas>\r\n</rdf:Description>\r\n<rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\r\n    <pdfaid:part>{0}</pdfaid:part>\r\n    <pdfaid:conformance>{1}</pdfaid:conformance>\r\n</rdf:Description>\r\n", this.part, this.conformance));
                        rdfNode.ChildNodes.Add(pdfAExtensionNode);
                        pdfAExtensionNode.ParentNode = rdfNode;
                    }
                }

                // Truncating only after the whole tree is built means the old packet stays in the
                // stream until this point; from here on the stream holds only the new output.
                this.metadataStream.InternalStream.SetLength(0L);
                // The opening xpacket instruction is written as raw text ahead of the XML, which
                // is why the writer settings below omit the XML declaration.
                Mivoza.Pdf.NetStandard.TokenWriter.WriteText(this.metadataStream.InternalStream, "<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\r\n");
                System.Xml.XmlWriterSettings writerSettings = new System.Xml.XmlWriterSettings();
                writerSettings.Encoding = System.Text.Encoding.UTF8;
                writerSettings.Indent = true;
                // With CheckCharacters off, the writer does not check for characters outside the
                // XML character range, so such text in the document information is written rather
                // than raising an error.
                writerSettings.CheckCharacters = false;
                writerSettings.OmitXmlDeclaration = true;
                System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(this.metadataStream.InternalStream, writerSettings);
                metadataDocument.Root.Save(writer);
                // Flush must come before the trailer is written straight to the stream; otherwise
                // text still buffered in the writer would land after the closing instruction.
                writer.Flush();
                // Closing xpacket instruction with end set to w, placed after the flushed XML.
                Mivoza.Pdf.NetStandard.TokenWriter.WriteText(this.metadataStream.InternalStream, "\r\n<?xpacket end=\"w\"?>");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Title and description are rebuilt on every call. Their old children are cleared and
        /// replaced by an rdf:Alt holding a single x-default rdf:li, so entries in other languages
        /// do not survive. Keywords and author follow with their own rules.
        /// </summary>
        private void UpdateDublinCoreSchema(Mivoza.Pdf.Core.Xml.XmlNode descriptionNode, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache, PdfDocumentInformation documentInformation)
        {
            Mivoza.Pdf.Core.Xml.XmlNode titleNode = descriptionNode.SelectSingleNode(new string[] { "dc:title" });
            if (titleNode == null)
            {
                titleNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("dc:title"));
                descriptionNode.ChildNodes.Add(titleNode);
                titleNode.ParentNode = descriptionNode;
            }

            // Clearing first keeps repeated calls from stacking up rdf:Alt containers under
            // dc:title.
            titleNode.ChildNodes.Clear();
            Mivoza.Pdf.Core.Xml.XmlNode containerNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Alt"));
            titleNode.ChildNodes.Add(containerNode);
            containerNode.ParentNode = titleNode;
            Mivoza.Pdf.Core.Xml.XmlNode itemNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:li"));
            containerNode.ChildNodes.Add(itemNode);
            itemNode.ParentNode = containerNode;
            itemNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
            itemNode.Attributes[nameCache.GetName("xml:lang")] = "x-default";
            itemNode.Content = documentInformation.Title;
            Mivoza.Pdf.Core.Xml.XmlNode descriptionTextNode = descriptionNode.SelectSingleNode(new string[] { "dc:description" });
            if (descriptionTextNode == null)
            {
                descriptionTextNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("dc:description"));
                descriptionNode.ChildNodes.Add(descriptionTextNode);
                descriptionTextNode.ParentNode = descriptionNode;
            }

            descriptionTextNode.ChildNodes.Clear();
            containerNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Alt"));
            descriptionTextNode.ChildNodes.Add(containerNode);
            containerNode.ParentNode = descriptionTextNode;
            itemNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:li"));
            containerNode.ChildNodes.Add(itemNode);
            itemNode.ParentNode = containerNode;
            itemNode.Attributes = new Dictionary<Mivoza.Pdf.Core.Xml.XmlName, string>();
            itemNode.Attributes[nameCache.GetName("xml:lang")] = "x-default";
            itemNode.Content = documentInformation.Subject;
            Mivoza.Pdf.Core.Xml.XmlNode subjectNode;
            Mivoza.Pdf.Core.Xml.XmlNode bagNode;
            string[] keywords;
            int i;
            // When Keywords is empty, any existing dc:subject is left exactly as it was rather
            // than cleared.
            if (documentInformation.Keywords.Length > 0)
            {
                subjectNode = descriptionNode.SelectSingleNode(new string[] { "dc:subject" });
                if (subjectNode == null)
                {
                    subjectNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("dc:subject"));
                    descriptionNode.ChildNodes.Add(subjectNode);
                    subjectNode.ParentNode = descriptionNode;
                }

                subjectNode.ChildNodes.Clear();
                bagNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Bag"));
                subjectNode.ChildNodes.Add(bagNode);
                bagNode.ParentNode = subjectNode;
                // Keywords are split on commas and semicolons, and each piece is trimmed. For
                // example, "pdf, xmp;metadata" gives three rdf:li items: pdf, xmp and metadata.
                // "a,,b" gives an empty middle item, because empty pieces are kept.
                keywords = documentInformation.Keywords.Split(new char[] { ',', ';' });
                for (i = 0; i < keywords.Length; i++)
                {
                    itemNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:li"));
                    bagNode.ChildNodes.Add(itemNode);
                    itemNode.ParentNode = bagNode;
                    itemNode.Content = keywords[i].Trim();
                }
            }

            // The author becomes the only entry of an rdf:Seq and is not split, so a value listing
            // several names stays one item.
            Mivoza.Pdf.Core.Xml.XmlNode creatorNode = descriptionNode.SelectSingleNode(new string[] { "dc:creator" });
            if (creatorNode == null)
            {
                creatorNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("dc:creator"));
                descriptionNode.ChildNodes.Add(creatorNode);
                creatorNode.ParentNode = descriptionNode;
            }

            creatorNode.ChildNodes.Clear();
            containerNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:Seq"));
            creatorNode.ChildNodes.Add(containerNode);
            containerNode.ParentNode = creatorNode;
            itemNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("rdf:li"));
            containerNode.ChildNodes.Add(itemNode);
            itemNode.ParentNode = containerNode;
            itemNode.Content = documentInformation.Author;
        }

        /// <summary>
        /// Unlike dc:subject, pdf:Keywords keeps the keywords string unsplit and is written even
        /// when it is empty. Existing nodes are reused and only their content is replaced, leaving
        /// the Description's other children alone.
        /// </summary>
        private void UpdatePdfSchema(Mivoza.Pdf.Core.Xml.XmlNode descriptionNode, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache, PdfDocumentInformation documentInformation)
        {
            Mivoza.Pdf.Core.Xml.XmlNode keywordsNode = descriptionNode.SelectSingleNode(new string[] { "pdf:Keywords" });
            if (keywordsNode == null)
            {
                keywordsNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("pdf:Keywords"));
                descriptionNode.ChildNodes.Add(keywordsNode);
                keywordsNode.ParentNode = descriptionNode;
            }

            keywordsNode.Content = documentInformation.Keywords;
            Mivoza.Pdf.Core.Xml.XmlNode producerNode = descriptionNode.SelectSingleNode(new string[] { "pdf:Producer" });
            if (producerNode == null)
            {
                producerNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("pdf:Producer"));
                descriptionNode.ChildNodes.Add(producerNode);
                producerNode.ParentNode = descriptionNode;
            }

            producerNode.Content = documentInformation.Producer;
        }

        /// <summary>
        /// The dates are converted by StringHelper.FormatXmpDate before being stored as node content.
        /// </summary>
        private void UpdateXmpBasicSchema(Mivoza.Pdf.Core.Xml.XmlNode descriptionNode, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache, PdfDocumentInformation documentInformation)
        {
            Mivoza.Pdf.Core.Xml.XmlNode creatorToolNode = descriptionNode.SelectSingleNode(new string[] { "xmp:CreatorTool" });
            if (creatorToolNode == null)
            {
                creatorToolNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("xmp:CreatorTool"));
                descriptionNode.ChildNodes.Add(creatorToolNode);
                creatorToolNode.ParentNode = descriptionNode;
            }

            // CreatorTool takes the document information's Creator; the Producer goes to
            // pdf:Producer instead.
            creatorToolNode.Content = documentInformation.Creator;
            Mivoza.Pdf.Core.Xml.XmlNode createDateNode = descriptionNode.SelectSingleNode(new string[] { "xmp:CreateDate" });
            if (createDateNode == null)
            {
                createDateNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("xmp:CreateDate"));
                descriptionNode.ChildNodes.Add(createDateNode);
                createDateNode.ParentNode = descriptionNode;
            }

            createDateNode.Content = Mivoza.Pdf.NetStandard.StringHelper.FormatXmpDate(documentInformation.CreationDate);
            Mivoza.Pdf.Core.Xml.XmlNode modifyDateNode = descriptionNode.SelectSingleNode(new string[] { "xmp:ModifyDate" });
            if (modifyDateNode == null)
            {
                modifyDateNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName("xmp:ModifyDate"));
                descriptionNode.ChildNodes.Add(modifyDateNode);
                modifyDateNode.ParentNode = descriptionNode;
            }

            // Both dates are rewritten on every call, so the ModifyDate already in the packet is
            // replaced by the document information's value.
            modifyDateNode.Content = Mivoza.Pdf.NetStandard.StringHelper.FormatXmpDate(documentInformation.ModifyDate);
        }

        /// <summary>
        /// The PDF/UA part comes from the same part field used for PDF/A, and no conformance is
        /// written for PDF/UA.
        /// </summary>
        private void UpdatePdfUAIdSchema(Mivoza.Pdf.Core.Xml.XmlNode descriptionNode, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache)
        {
            SetNamespace(descriptionNode, "pdfuaid", "http://www.aiim.org/pdfua/ns/id/", nameCache);
            SetChildContent(descriptionNode, "pdfuaid:part", part, nameCache);
        }

        /// <summary>
        /// Runs only for an extension Description that already exists. The pdfaid, pdfaSchema and
        /// pdfaProperty prefixes are declared on the node itself so that the pdfaid children
        /// written into it resolve. pdfaExtension:schemas is only ensured to exist, and an existing
        /// one keeps its content.
        /// </summary>
        private void UpdatePdfAExtensionSchema(Mivoza.Pdf.Core.Xml.XmlNode descriptionNode, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache)
        {
            SetNamespace(descriptionNode, "pdfaid", "http://www.aiim.org/pdfa/ns/id/", nameCache);
            SetNamespace(descriptionNode, "pdfaSchema", "http://www.aiim.org/pdfa/ns/schema#", nameCache);
            SetNamespace(descriptionNode, "pdfaProperty", "http://www.aiim.org/pdfa/ns/property#", nameCache);
            SetChildContent(descriptionNode, "pdfaid:part", part, nameCache);
            SetChildContent(descriptionNode, "pdfaid:conformance", conformance, nameCache);
            GetOrCreateChild(descriptionNode, "pdfaExtension:schemas", nameCache);
        }

        /// <summary>
        /// Writes the xmlns attribute only when it is missing or holds a different URI; an equal
        /// value is left as it is. The node's Attributes dictionary must already exist, as it does
        /// for the Descriptions passed here.
        /// </summary>
        private void SetNamespace(Mivoza.Pdf.Core.Xml.XmlNode node, string prefix, string namespaceUri, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache)
        {
            Mivoza.Pdf.Core.Xml.XmlName attributeName = nameCache.GetName("xmlns:" + prefix);
            if (node.Attributes.ContainsKey(attributeName))
            {
                if (node.Attributes[attributeName] != namespaceUri)
                {
                    node.Attributes[attributeName] = namespaceUri;
                    return;
                }
            }
            else
            {
                node.Attributes[attributeName] = namespaceUri;
            }
        }

        private Mivoza.Pdf.Core.Xml.XmlNode GetOrCreateChild(Mivoza.Pdf.Core.Xml.XmlNode parentNode, string name, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache)
        {
            // Looks up the child by a one-step path with its name; when none is found, a new child
            // with that name is appended after the parent's existing children.
            Mivoza.Pdf.Core.Xml.XmlNode childNode = parentNode.SelectSingleNode(new string[] { name });
            if (childNode == null)
            {
                childNode = new Mivoza.Pdf.Core.Xml.XmlNode(nameCache.GetName(name));
                parentNode.ChildNodes.Add(childNode);
                childNode.ParentNode = parentNode;
            }

            return childNode;
        }

        /// <summary>
        /// Replaces the content of the child found or created by GetOrCreateChild and returns that
        /// child; a null content value is assigned as it is.
        /// </summary>
        private Mivoza.Pdf.Core.Xml.XmlNode SetChildContent(Mivoza.Pdf.Core.Xml.XmlNode parentNode, string name, string content, Mivoza.Pdf.Core.Xml.XmlNameCache nameCache)
        {
            Mivoza.Pdf.Core.Xml.XmlNode childNode = GetOrCreateChild(parentNode, name, nameCache);
            childNode.Content = content;
            return childNode;
        }
    }
}
