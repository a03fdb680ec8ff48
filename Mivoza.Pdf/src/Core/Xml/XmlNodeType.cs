/*
 * Kinds of XML node used internally: an element or a text node.
 */
namespace Mivoza.Pdf.Core.Xml
{
    internal enum XmlNodeType
    {
        Element,
        Text,
    }
}
