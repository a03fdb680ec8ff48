/*
 * Builds a small in-memory XML tree from a stream with System.Xml's reader and writes it back
 * through an XmlWriter. XmlDocument.Load walks the reader's events and creates an XmlNode per
 * element, with names shared through XmlNameCache. It adds text children and also appends each
 * element's text to that element's Content; text inside elements whose local name is "style" is
 * gathered and parsed into Css rules. XmlNode.Save writes elements recursively and finds namespace
 * URIs by searching xmlns attributes up the ParentNode chain, so ParentNode must be set for
 * prefixes to resolve. XmlRawNode skips all of this and writes its text unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// A qualified XML name such as "rdf:li"; two names are equal when their text is equal.
    /// </summary>
    internal class XmlName
    {
        internal XmlName(string value)
        {
            Value = value;
        }

        internal string Value { get; }

        internal string Prefix
        {
            get
            {
                int colon = Value.IndexOf(':');
                // A colon at index 0 gives no prefix: "rdf:li" gives "rdf", while "li" and ":li"
                // both give "".
                return colon > 0 ? Value.Substring(0, colon) : string.Empty;
            }
        }

        internal string LocalName
        {
            get
            {
                int colon = Value.IndexOf(':');
                // Everything after the first colon, or the whole text when there is none: "rdf:li"
                // gives "li" and ":li" gives "li".
                return colon >= 0 ? Value.Substring(colon + 1) : Value;
            }
        }

        public override bool Equals(object obj)
        {
            XmlName other = obj as XmlName;
            // Comparison is by ordinal string equality. GetHashCode hashes the same text, so
            // Attributes lookups work with a separately created XmlName that has the same text.
            return other != null && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>
    /// Hands out one XmlName object per distinct name.
    /// </summary>
    internal class XmlNameCache
    {
        private Dictionary<string, XmlName> names = new Dictionary<string, XmlName>();

        internal XmlName GetName(string name)
        {
            XmlName result;
            // Repeated requests for the same text return the same instance, so a document's nodes
            // share name objects.
            if (!names.TryGetValue(name, out result))
            {
                result = new XmlName(name);
                names[name] = result;
            }
            return result;
        }
    }

    /// <summary>
    /// An element (or a text node) of a small XML tree read and written through System.Xml.
    /// </summary>
    internal class XmlNode
    {
        /// <summary>
        /// Shared by every text node, which Save tells apart by Type rather than by name.
        /// </summary>
        private static readonly XmlName TextName = new XmlName("#text");
        private string content;
        private List<XmlNode> childNodes = new List<XmlNode>();

        internal XmlNode(XmlName name)
        {
            Name = name;
            Attributes = new Dictionary<XmlName, string>();
        }

        internal XmlName Name { get; }

        internal XmlNodeType Type { get; set; }

        internal Dictionary<XmlName, string> Attributes { get; set; }

        internal List<XmlNode> ChildNodes => childNodes;

        internal XmlNode ParentNode { get; set; }

        internal XmlName XmlNamespace { get; set; }

        internal XmlDocument Document { get; set; }

        /// <summary>
        /// The text of the node; setting it replaces the text children of an element.
        /// </summary>
        internal string Content
        {
            get
            {
                return content;
            }
            set
            {
                // The text children are dropped so that Save writes the new content string
                // instead. Load uses ContentFromReader instead, which leaves the children in
                // place.
                childNodes.RemoveAll(child => child.Type == XmlNodeType.Text);
                content = value;
            }
        }

        /// <summary>
        /// The declarations of the "style" attribute ("a: b; c: d"), or null.
        /// </summary>
        internal Dictionary<string, string> Style
        {
            get
            {
                // Matches only the unprefixed "style" key. Each call parses a new dictionary, so
                // changes to the result are not stored in the attribute.
                foreach (KeyValuePair<XmlName, string> attribute in Attributes)
                {
                    if (attribute.Key.Value == "style")
                    {
                        return XmlDocument.ParseDeclarations(attribute.Value);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Follows the path of child names from this node; null when a step is missing.
        /// </summary>
        internal XmlNode SelectSingleNode(string[] path)
        {
            XmlNode node = this;
            // Each step takes the first matching element child and never backtracks. For
            // {"a","b"}, a "b" found only under a second "a" is missed. An empty path returns this
            // node.
            foreach (string name in path)
            {
                XmlNode next = null;
                foreach (XmlNode child in node.childNodes)
                {
                    if (child.Type == XmlNodeType.Element && child.Name.Value == name)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                node = next;
            }
            return node;
        }

        /// <summary>
        /// The first child with the name that has the attribute (with the value, unless the value is null).
        /// </summary>
        internal XmlNode SelectSingleNode(string name, string attributeName, string attributeValue)
        {
            foreach (XmlNode child in childNodes)
            {
                if (child.Type != XmlNodeType.Element || child.Name.Value != name)
                {
                    continue;
                }
                foreach (KeyValuePair<XmlName, string> attribute in child.Attributes)
                {
                    // Attribute names are compared by full text, prefix included.
                    if (attribute.Key.Value == attributeName && (attributeValue == null || attribute.Value == attributeValue))
                    {
                        return child;
                    }
                }
            }
            return null;
        }

        internal void ContentFromReader(string text)
        {
            content = text;
        }

        internal static XmlNode CreateText(string text)
        {
            XmlNode node = new XmlNode(TextName);
            node.Type = XmlNodeType.Text;
            node.content = text;
            return node;
        }

        /// <summary>
        /// Writes the node and its subtree; prefixes are bound to the namespaces declared on the
        /// node or its ancestors.
        /// </summary>
        internal virtual void Save(System.Xml.XmlWriter writer)
        {
            if (Type == XmlNodeType.Text)
            {
                // Null text writes an empty string.
                writer.WriteString(content ?? string.Empty);
                return;
            }

            string prefix = Name.Prefix;
            writer.WriteStartElement(prefix, Name.LocalName, FindNamespace(prefix, writer));
            foreach (KeyValuePair<XmlName, string> attribute in Attributes)
            {
                string attributePrefix = attribute.Key.Prefix;
                // The default namespace declaration is not written as an attribute. It reaches
                // WriteStartElement as the namespace that FindNamespace returns for the empty
                // prefix.
                if (attribute.Key.Value == "xmlns")
                {
                    continue;
                }
                if (attributePrefix == "xmlns")
                {
                    // Prefixed declarations must be written in the xmlns namespace for XmlWriter
                    // to accept them.
                    writer.WriteAttributeString("xmlns", attribute.Key.LocalName, "http://www.w3.org/2000/xmlns/", attribute.Value);
                }
                else if (attributePrefix.Length == 0)
                {
                    writer.WriteAttributeString(attribute.Key.Value, attribute.Value);
                }
                else
                {
                    writer.WriteAttributeString(attributePrefix, attribute.Key.LocalName, FindNamespace(attributePrefix, writer), attribute.Value);
                }
            }
            // Content is written only when there are no text children. This way text read by Load,
            // which is held both as children and as accumulated content, is not written twice. A
            // value set through Content is written before any element children.
            if (content != null && !childNodes.Exists(child => child.Type == XmlNodeType.Text))
            {
                writer.WriteString(content);
            }
            foreach (XmlNode child in childNodes)
            {
                child.Save(writer);
            }
            writer.WriteEndElement();
        }

        private string FindNamespace(string prefix, System.Xml.XmlWriter writer)
        {
            // An empty prefix looks up "xmlns" and "dc" looks up "xmlns:dc". The search runs from
            // this node upward, so the nearest declaration wins.
            string key = prefix.Length == 0 ? "xmlns" : "xmlns:" + prefix;
            for (XmlNode node = this; node != null; node = node.ParentNode)
            {
                foreach (KeyValuePair<XmlName, string> attribute in node.Attributes)
                {
                    if (attribute.Key.Value == key)
                    {
                        return attribute.Value;
                    }
                }
            }
            // The xml prefix is bound to its fixed namespace without a declaration.
            if (prefix == "xml")
            {
                return "http://www.w3.org/XML/1998/namespace";
            }
            // An undeclared prefix gets a URN made from its name, e.g. "dc" becomes "urn:dc". No
            // prefix means no namespace.
            return prefix.Length == 0 ? string.Empty : "urn:" + prefix;
        }
    }

    /// <summary>
    /// A node given as ready XML text, written as it is.
    /// </summary>
    internal class XmlRawNode : XmlNode
    {
        private string xml;

        internal XmlRawNode(string xml) : base(new XmlName("#raw"))
        {
            this.xml = xml;
        }

        internal override void Save(System.Xml.XmlWriter writer)
        {
            // Written unescaped, so the text must be valid XML where it appears.
            writer.WriteRaw(xml);
        }
    }

    /// <summary>
    /// An XML document: the root element and, for SVG, the rules of its style sheets
    /// (selector to declarations).
    /// </summary>
    internal class XmlDocument
    {
        internal XmlNode Root { get; set; }

        internal Dictionary<string, Dictionary<string, string>> Css { get; private set; }

        /// <summary>
        /// Reads the document; DTDs are ignored and no external resource is loaded.
        /// </summary>
        internal void Load(Stream stream)
        {
            XmlNameCache names = new XmlNameCache();
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
            settings.XmlResolver = null;
            // Comments and processing instructions are never read, so Save cannot write them back.
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;

            Root = null;
            XmlNode current = null;
            StringBuilder css = new StringBuilder();
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream, settings))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            XmlNode node = new XmlNode(names.GetName(reader.Name));
                            node.Document = this;
                            // Read while the reader is on the element. An empty element such as
                            // <a/> gets no EndElement event, so it must not become current.
                            bool empty = reader.IsEmptyElement;
                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    node.Attributes[names.GetName(reader.Name)] = reader.Value;
                                }
                                while (reader.MoveToNextAttribute());
                                // Moves the reader back to the element so the next Read continues
                                // after it rather than from an attribute.
                                reader.MoveToElement();
                            }
                            // The first element becomes Root; every later element is attached
                            // under the current open element.
                            if (current == null)
                            {
                                Root = node;
                            }
                            else
                            {
                                current.ChildNodes.Add(node);
                                node.ParentNode = current;
                            }
                            if (!empty)
                            {
                                current = node;
                            }
                            break;
                        case System.Xml.XmlNodeType.Text:
                        case System.Xml.XmlNodeType.CDATA:
                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            if (current != null)
                            {
                                XmlNode text = XmlNode.CreateText(reader.Value);
                                text.Document = this;
                                text.ParentNode = current;
                                // Text pieces are concatenated. For "a<b/>c", Content becomes "ac"
                                // and there are two text children. CDATA and significant
                                // whitespace join in the same way.
                                string before = current.Content;
                                current.ChildNodes.Add(text);
                                current.ContentFromReader(before + reader.Value);
                                // Text from every style element is concatenated and parsed once
                                // after reading.
                                if (current.Name.LocalName == "style")
                                {
                                    css.Append(reader.Value);
                                }
                            }
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            // Closing the root leaves current null, so any later text is ignored.
                            current = current != null ? current.ParentNode : null;
                            break;
                    }
                }
            }
            // Replaced on every Load. It is empty when there is no style text.
            Css = ParseStyleSheet(css.ToString());
        }

        /// <summary>
        /// Parses "selector, selector { name: value; ... }" rules.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ParseStyleSheet(string text)
        {
            Dictionary<string, Dictionary<string, string>> rules = new Dictionary<string, Dictionary<string, string>>();
            int index = 0;
            while (index < text.Length)
            {
                int open = text.IndexOf('{', index);
                // A "{" with no later "}" ends parsing, and the rest of the text is ignored.
                int close = open < 0 ? -1 : text.IndexOf('}', open);
                if (close < 0)
                {
                    break;
                }
                Dictionary<string, string> declarations = ParseDeclarations(text.Substring(open + 1, close - open - 1));
                // The text between the previous "}" and this "{" is a comma-separated selector
                // list. "a, b { x: 1 }" gives both a and b the declaration x=1.
                foreach (string selector in text.Substring(index, open - index).Split(','))
                {
                    string key = selector.Trim();
                    if (key.Length == 0)
                    {
                        // Blank selectors, such as the one from a trailing comma, are skipped.
                        continue;
                    }
                    Dictionary<string, string> rule;
                    if (!rules.TryGetValue(key, out rule))
                    {
                        rule = new Dictionary<string, string>();
                        rules[key] = rule;
                    }
                    foreach (KeyValuePair<string, string> declaration in declarations)
                    {
                        // A selector seen again keeps its earlier properties, and the new values
                        // override matching names. "a{x:1} a{x:2;y:3}" gives a x=2, y=3.
                        rule[declaration.Key] = declaration.Value;
                    }
                }
                index = close + 1;
            }
            return rules;
        }

        /// <summary>
        /// Parses "name: value; name: value".
        /// </summary>
        internal static Dictionary<string, string> ParseDeclarations(string text)
        {
            Dictionary<string, string> declarations = new Dictionary<string, string>();
            foreach (string part in text.Split(';'))
            {
                int colon = part.IndexOf(':');
                // Parts without a name before the colon, or with no colon, are skipped. The split
                // is at the first colon, so "fill: url(a:b)" gives fill = "url(a:b)". A repeated
                // name keeps its last value.
                if (colon > 0)
                {
                    declarations[part.Substring(0, colon).Trim()] = part.Substring(colon + 1).Trim();
                }
            }
            return declarations;
        }
    }
}
