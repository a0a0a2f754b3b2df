using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using HtmlAgilityPack;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Turns HTML comment text into DocBook 5, and writes HTML node trees as XML.
    /// </summary>
    /// <seealso cref="CommentBlock"/>
    public static class HtmlUtility
    {
        const string DocBookNamespace = "http://docbook.org/ns/docbook";
        const string XLinkNamespace = "http://www.w3.org/1999/xlink";

        /// <summary>
        /// An element whose class is one of these becomes a section with that role, the markers
        /// that CommentBlock.FromHtml sorts into parameters, enumerations, columns, exceptions,
        /// returns and example. Summary and remarks are never marked: they are the free text.
        /// </summary>
        static readonly List<string> mSectionRoles = new List<string>(new string[] {
            "example", "returns", "params", "param", "enums", "enum",
            "columns", "column", "exceptions", "exception" });

        /// <summary>
        /// Elements that end a run of text and inline elements.
        /// </summary>
        static readonly List<string> mBlockElements = new List<string>(new string[] {
            "p", "div", "blockquote", "center", "ul", "ol", "dl", "table", "pre", "hr",
            "h1", "h2", "h3", "h4", "h5", "h6" });

        /// <summary>
        /// Elements that have an inline DocBook match.
        /// </summary>
        static readonly List<string> mInlineElements = new List<string>(new string[] {
            "b", "strong", "i", "em", "sub", "sup", "a", "code", "tt" });

        static readonly Regex mWhitespace = new Regex("[ \t\n\r\f]+");

        /// <summary>
        /// Converts HTML text to a DocBook 5 fragment.
        /// </summary>
        /// <param name="html">The HTML text, usually wrapped in a body element.</param>
        /// <returns>The XML text of a d:section with the role "comments" holding the DocBook.
        /// Text and inline elements directly in the body are gathered into para elements. Elements whose class is a section role (see mSectionRoles)
        /// become sections with that role, and their class="title" child the title.</returns>
        public static string ConvertHtmlToDocBookFragment(string html)
        {
            HtmlDocument source = new HtmlDocument();
            source.LoadHtml(html);
            HtmlNode body = source.DocumentNode.SelectSingleNode("//body");
            if (body == null)
            {
                body = source.DocumentNode;
            }

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("d", "section", DocBookNamespace);
            root.SetAttribute("role", "comments");
            doc.AppendChild(root);
            AppendNodes(body.ChildNodes, root, true);
            return doc.OuterXml;
        }

        /// <summary>
        /// Appends the DocBook for a list of HTML nodes. When wrap is true (for the body, sections
        /// and list items) and the nodes hold block elements, each run of text and inline elements
        /// between them is gathered into a para. Below the body, content with no block element
        /// stays as it is, so that parameter text is the same inline text in every comment model.
        /// </summary>
        private static void AppendNodes(IEnumerable<HtmlNode> nodes, XmlElement target, bool wrap)
        {
            bool hasBlocks = false;
            foreach (HtmlNode node in nodes)
            {
                hasBlocks = hasBlocks || (IsBlock(node) && !IsTitle(node));
            }

            XmlElement para = null;
            foreach (HtmlNode node in nodes)
            {
                if (wrap && !IsBlock(node))
                {
                    if (para == null)
                    {
                        para = CreateElement(target, "para");
                    }
                    AppendNode(node, para, false);
                }
                else
                {
                    AppendPara(para, target, hasBlocks);
                    para = null;
                    AppendNode(node, target, wrap);
                }
            }
            AppendPara(para, target, hasBlocks || target == target.OwnerDocument.DocumentElement);
        }

        /// <summary>
        /// Appends a gathered para unless it holds nothing but white space and line breaks. When
        /// keep is false, only the content of the para is appended.
        /// </summary>
        private static void AppendPara(XmlElement para, XmlElement target, bool keep)
        {
            if (para == null)
            {
                return;
            }
            TrimEnds(para);
            if (para.InnerText.Length == 0 && para.SelectSingleNode("*") == null)
            {
                return;
            }
            if (keep)
            {
                target.AppendChild(para);
                return;
            }
            while (para.FirstChild != null)
            {
                target.AppendChild(para.FirstChild);
            }
        }

        private static bool IsBlock(HtmlNode node)
        {
            if (node.NodeType != HtmlNodeType.Element)
            {
                return false;
            }
            if (mBlockElements.Contains(node.Name) || GetRole(node) != null || IsTitle(node))
            {
                return true;
            }
            // An element such as font or span that was never closed may hold the blocks after
            // it. It then counts as a block, and only its content is kept.
            return !mInlineElements.Contains(node.Name) && HasBlocks(node);
        }

        private static bool HasBlocks(HtmlNode node)
        {
            foreach (HtmlNode descendant in node.Descendants())
            {
                if (descendant.NodeType == HtmlNodeType.Element
                    && (mBlockElements.Contains(descendant.Name) || GetRole(descendant) != null))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The title of a marked section gives the name of the parameter, enumeration value,
        /// column or exception.
        /// </summary>
        private static bool IsTitle(HtmlNode node)
        {
            return GetClass(node) == "title" && node.ParentNode != null && GetRole(node.ParentNode) != null;
        }

        private static string GetClass(HtmlNode node)
        {
            return node.GetAttributeValue("class", string.Empty).Trim();
        }

        private static string GetRole(HtmlNode node)
        {
            string role = GetClass(node);
            return mSectionRoles.Contains(role) ? role : null;
        }

        private static string GetAttribute(HtmlNode node, string name)
        {
            return HtmlEntity.DeEntitize(node.GetAttributeValue(name, string.Empty)).Trim();
        }

        private static XmlElement CreateElement(XmlElement target, string name)
        {
            return target.OwnerDocument.CreateElement("d", name, DocBookNamespace);
        }

        private static XmlElement AddElement(XmlElement target, string name)
        {
            XmlElement element = CreateElement(target, name);
            target.AppendChild(element);
            return element;
        }

        /// <summary>
        /// Appends the DocBook for one HTML node. Elements that have no DocBook match pass their
        /// content through.
        /// </summary>
        private static void AppendNode(HtmlNode node, XmlElement target, bool wrap)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                // Runs of white space count as one space, as a browser shows them. A no-break
                // space (&nbsp;) is kept.
                string text = mWhitespace.Replace(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text), " ");
                target.AppendChild(target.OwnerDocument.CreateTextNode(text));
                return;
            }
            if (node.NodeType != HtmlNodeType.Element)
            {
                return;
            }

            XmlElement element;
            string role = GetRole(node);
            if (role != null)
            {
                element = AddElement(target, "section");
                element.SetAttribute("role", role);
                AppendNodes(node.ChildNodes, element, true);
                return;
            }
            if (IsTitle(node))
            {
                element = AddElement(target, "title");
                AppendNodes(node.ChildNodes, element, false);
                TrimEnds(element);
                return;
            }

            switch (node.Name)
            {
                case "p":
                    // A paragraph that was never closed may hold the blocks after it, which a
                    // browser would have put after it.
                    if (HasBlocks(node))
                    {
                        AppendNodes(node.ChildNodes, target, true);
                        break;
                    }
                    element = AddElement(target, "para");
                    string align = GetAttribute(node, "align").ToLowerInvariant();
                    if (align == "center" || align == "right")
                    {
                        element.SetAttribute("role", align);
                    }
                    AppendNodes(node.ChildNodes, element, false);
                    TrimEnds(element);
                    break;
                case "b":
                case "strong":
                    element = AddElement(target, "emphasis");
                    element.SetAttribute("role", "strong");
                    AppendNodes(node.ChildNodes, element, false);
                    break;
                case "i":
                case "em":
                    AppendNodes(node.ChildNodes, AddElement(target, "emphasis"), false);
                    break;
                case "sub":
                    AppendNodes(node.ChildNodes, AddElement(target, "subscript"), false);
                    break;
                case "sup":
                    AppendNodes(node.ChildNodes, AddElement(target, "superscript"), false);
                    break;
                case "br":
                    target.AppendChild(target.OwnerDocument.CreateProcessingInstruction("lb", string.Empty));
                    break;
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    element = AddElement(target, "bridgehead");
                    element.SetAttribute("renderas", node.Name == "h6" ? "sect5" : "sect" + node.Name.Substring(1));
                    AppendNodes(node.ChildNodes, element, false);
                    TrimEnds(element);
                    break;
                case "pre":
                    // As in HTML, a line break right after the start tag is not part of the text.
                    string listing = HtmlEntity.DeEntitize(node.InnerText);
                    AddElement(target, "programlisting").InnerText = listing.StartsWith("\n") ? listing.Substring(1) : listing;
                    break;
                case "code":
                case "tt":
                    // Code that spans lines is a listing. A word or two of code inside a sentence
                    // stays inline.
                    string code = HtmlEntity.DeEntitize(node.InnerText);
                    AddElement(target, code.IndexOf('\n') >= 0 ? "programlisting" : "code").InnerText = code;
                    break;
                case "a":
                    string href = GetAttribute(node, "href");
                    if (href.Length == 0)
                    {
                        AppendNodes(node.ChildNodes, target, wrap);
                        break;
                    }
                    element = AddElement(target, "link");
                    // "#id" and bare names (such as those from JavaDoc's {@link}) refer to topics
                    // of the document. Anything with a scheme is an outside address.
                    if (href.StartsWith("#"))
                    {
                        element.SetAttribute("linkend", href.Substring(1));
                    }
                    else if (href.IndexOf("://") > 0 || href.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                    {
                        XmlAttribute link = target.OwnerDocument.CreateAttribute("xlink", "href", XLinkNamespace);
                        link.Value = href;
                        element.Attributes.Append(link);
                    }
                    else
                    {
                        element.SetAttribute("linkend", href);
                    }
                    AppendNodes(node.ChildNodes, element, false);
                    break;
                case "img":
                    element = AddElement(AddElement(AddElement(target, "mediaobject"), "imageobject"), "imagedata");
                    element.SetAttribute("fileref", GetAttribute(node, "src"));
                    break;
                case "ul":
                    AppendListItems(node, AddElement(target, "itemizedlist"));
                    break;
                case "ol":
                    element = AddElement(target, "orderedlist");
                    switch (GetAttribute(node, "type"))
                    {
                        case "a": element.SetAttribute("numeration", "loweralpha"); break;
                        case "A": element.SetAttribute("numeration", "upperalpha"); break;
                        case "i": element.SetAttribute("numeration", "lowerroman"); break;
                        case "I": element.SetAttribute("numeration", "upperroman"); break;
                    }
                    string start = GetAttribute(node, "start");
                    if (start.Length > 0)
                    {
                        element.SetAttribute("startingnumber", start);
                    }
                    AppendListItems(node, element);
                    break;
                case "dl":
                    AppendDefinitions(node, AddElement(target, "variablelist"));
                    break;
                case "table":
                    AppendTableParts(node, AddElement(target, "informaltable"));
                    break;
                case "hr":
                    break;
                default:
                    // div, span, font, u and any other element: only the content is kept.
                    AppendNodes(node.ChildNodes, target, wrap);
                    break;
            }
        }

        /// <summary>
        /// Appends one listitem per li. Nodes after an li that are not li themselves (such as a
        /// nested list written straight into the list) join the item before them.
        /// </summary>
        private static void AppendListItems(HtmlNode list, XmlElement target)
        {
            List<HtmlNode> content = null;
            foreach (HtmlNode node in list.ChildNodes)
            {
                if (node.Name == "li")
                {
                    AppendListItem(content, target);
                    content = new List<HtmlNode>(node.ChildNodes);
                }
                else if (node.NodeType == HtmlNodeType.Element || (node.NodeType == HtmlNodeType.Text && node.InnerText.Trim().Length > 0))
                {
                    if (content == null)
                    {
                        content = new List<HtmlNode>();
                    }
                    content.Add(node);
                }
            }
            AppendListItem(content, target);
        }

        private static void AppendListItem(List<HtmlNode> content, XmlElement target)
        {
            if (content != null)
            {
                AppendNodes(content, AddElement(target, "listitem"), true);
            }
        }

        /// <summary>
        /// Appends one varlistentry per dt; each dd becomes the listitem of the entry before it.
        /// </summary>
        private static void AppendDefinitions(HtmlNode list, XmlElement target)
        {
            XmlElement entry = null;
            foreach (HtmlNode node in list.ChildNodes)
            {
                if (node.Name == "dt" || (node.Name == "dd" && entry == null))
                {
                    entry = AddElement(target, "varlistentry");
                    XmlElement term = AddElement(entry, "term");
                    if (node.Name == "dt")
                    {
                        AppendNodes(node.ChildNodes, term, false);
                        TrimEnds(term);
                    }
                }
                if (node.Name == "dd")
                {
                    AppendNodes(node.ChildNodes, AddElement(entry, "listitem"), true);
                }
            }
        }

        /// <summary>
        /// Appends the rows, cells and column widths of an HTML table. Table parts keep their HTML
        /// names, which DocBook's HTML table model shares.
        /// </summary>
        private static void AppendTableParts(HtmlNode part, XmlElement target)
        {
            foreach (HtmlNode node in part.ChildNodes)
            {
                switch (node.Name)
                {
                    case "colgroup":
                        AppendTableParts(node, target);
                        break;
                    case "col":
                        XmlElement col = AddElement(target, "col");
                        string width = GetAttribute(node, "width");
                        if (width.Length > 0)
                        {
                            col.SetAttribute("width", width);
                        }
                        break;
                    case "thead":
                    case "tbody":
                    case "tfoot":
                    case "tr":
                        AppendTableParts(node, AddElement(target, node.Name));
                        break;
                    case "td":
                    case "th":
                        XmlElement cell = AddElement(target, node.Name);
                        foreach (string name in new string[] { "colspan", "rowspan" })
                        {
                            string value = GetAttribute(node, name);
                            if (value.Length > 0)
                            {
                                cell.SetAttribute(name, value);
                            }
                        }
                        AppendNodes(node.ChildNodes, cell, false);
                        TrimEnds(cell);
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the white space at the start of the first and at the end of the last text of an
        /// element, which HTML does not show.
        /// </summary>
        private static void TrimEnds(XmlElement element)
        {
            if (element.FirstChild is XmlText)
            {
                element.FirstChild.Value = element.FirstChild.Value.TrimStart(' ');
            }
            if (element.LastChild is XmlText)
            {
                element.LastChild.Value = element.LastChild.Value.TrimEnd(' ');
            }
        }

        /// <summary>
        /// Writes an HTML node tree to the writer as well-formed XML. Element and attribute names
        /// are written in lower case and without a namespace; comments are left out.
        /// </summary>
        /// <param name="node">The node to write, usually the body element.</param>
        /// <param name="writer">The writer where the XML goes.</param>
        public static void WriteHtml(mshtml.IHTMLDOMNode node, XmlTextWriter writer)
        {
            WriteHtml((XmlNode)node, writer);
        }

        public static void WriteHtml(XmlNode node, XmlTextWriter writer)
        {
            switch (node.NodeType)
            {
                case XmlNodeType.Document:
                case XmlNodeType.DocumentFragment:
                case XmlNodeType.EntityReference:
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        WriteHtml(child, writer);
                    }
                    break;
                case XmlNodeType.Element:
                    writer.WriteStartElement(node.LocalName.ToLowerInvariant());
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        if (attribute.Prefix != "xmlns" && attribute.Name != "xmlns")
                        {
                            writer.WriteAttributeString(attribute.LocalName.ToLowerInvariant(), attribute.Value);
                        }
                    }
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        WriteHtml(child, writer);
                    }
                    writer.WriteEndElement();
                    break;
                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    writer.WriteString(node.Value);
                    break;
                case XmlNodeType.ProcessingInstruction:
                    writer.WriteProcessingInstruction(node.Name, node.Value);
                    break;
            }
        }
    }
}
