using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.CodeDom;
using System.Collections.ObjectModel;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Represents an entire comment block in a language-neutral manner.
    /// </summary>
    /// <seealso cref="DocBookFragment"/>
    /// <seealso cref="CommentModel"/>
    public class CommentBlock
    {
        /// <summary>
        /// Each section is held as a DocBook fragment. The dictionaries below are keyed by the name
        /// taken from a section title or a JavaDoc tag.
        /// </summary>
        DocBookFragment mSummary;
        DocBookFragment mRemarks;
        DocBookFragment mExample;
        Dictionary<string, DocBookFragment> mParameters;
        Dictionary<string, DocBookFragment> mColumns;
        Dictionary<string, DocBookFragment> mEnums;
        Dictionary<string, DocBookFragment> mExceptions;
        DocBookFragment mReturns;

        /// <summary>
        /// This one manager maps the prefix "d" to the DocBook 5 namespace. Every XPath query in
        /// this class that uses "d:" depends on it.
        /// </summary>
        static XmlNamespaceManager mNsMgr = InitializeNamespaceManager();
        /// <summary>
        /// The transforms are compiled once, when the type is first initialized, from resources
        /// embedded in this assembly. If a resource cannot be loaded, the type initializer fails
        /// and this class cannot be used at all.
        /// </summary>
        static XslCompiledTransform mConvertFromXmlTransform = LoadTransform("XmlCommentsToDocBook.xslt");
        static XslCompiledTransform mConvertToHtmlTransform = LoadTransform("DocBookFragmentToHtml.xslt");
        static XslCompiledTransform mConvertToJavaDocTransform = LoadTransform("DocBookFragmentToJavaDoc.xslt");
        static XslCompiledTransform mConvertToXmlTransform = LoadTransform("DocBookFragmentToXmlComments.xslt");
        static XslCompiledTransform mConvertToTextTransform = LoadTransform("DocBookFragmentToPlainText.xslt");

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/>.
        /// </summary>
        public CommentBlock()
        {
            // The dictionaries are created here and never replaced, so the read-only properties
            // never return null. Summary, Remarks, Example and Returns stay null until something
            // sets them.
            mParameters = new Dictionary<string, DocBookFragment>();
            mColumns = new Dictionary<string, DocBookFragment>();
            mEnums = new Dictionary<string, DocBookFragment>();
            mExceptions = new Dictionary<string, DocBookFragment>();
        }

        private static XmlNamespaceManager InitializeNamespaceManager()
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("d", "http://docbook.org/ns/docbook");
            return nsmgr;
        }

        /// <summary>
        /// The summary section of the comments, stored as a fragment of DocBook5.
        /// </summary>
        public DocBookFragment Summary
        {
            get { return mSummary; }
            set { mSummary = value; }
        }

        /// <summary>
        /// The remarks section of the comments, stored as a fragment of DocBook5.
        /// </summary>
        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        /// <summary>
        /// The example section of the comments, stored as a fragment of DocBook5.
        /// </summary>
        public DocBookFragment Example
        {
            get { return mExample; }
            set { mExample = value; }
        }

        /// <summary>
        /// The parameter blocks of the comments, stored as fragments of DocBook5.
        /// </summary>
        public Dictionary<string, DocBookFragment> Parameters
        {
            get { return mParameters; }
        }

        /// <summary>
        /// The column blocks of the comments, stored as fragments of DocBook5.
        /// </summary>
        public Dictionary<string, DocBookFragment> Columns
        {
            get { return mColumns; }
        }

        /// <summary>
        /// The enumeration value blocks of the comments, stored as fragments of DocBook5.
        /// </summary>
        public Dictionary<string, DocBookFragment> Enums
        {
            get { return mEnums; }
        }

        /// <summary>
        /// The exception blocks of the comments, stored as fragments of DocBook5.
        /// </summary>
        public Dictionary<string, DocBookFragment> Exceptions
        {
            get { return mExceptions; }
        }

        /// <summary>
        /// The returns section of the comments, stored as a fragment of DocBook5.
        /// </summary>
        public DocBookFragment Returns
        {
            get { return mReturns; }
            set { mReturns = value; }
        }

        /// <summary>
        /// Parses a comment block in the given <see cref="CommentModel">comment model</see>.
        /// </summary>
        /// <param name="comments">The comment block text.</param>
        /// <param name="model">The comment model the text is written in.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock Parse(string comments, CommentModel model)
        {
            // Only the models listed here can be parsed. Any other value throws.
            switch (model)
            {
                case CommentModel.Html:
                    {
                        return FromHtml(comments);
                    }
                case CommentModel.HtmlEncoded:
                    {
                        return FromHtmlEncoded(comments);
                    }
                case CommentModel.JavaDoc:
                    {
                        return FromJavaDoc(comments);
                    }
                case CommentModel.JavaDocEncoded:
                    {
                        return FromJavaDocEncoded(comments);
                    }
                case CommentModel.PlainText:
                    {
                        return FromPlainText(comments);
                    }
                case CommentModel.XmlComments:
                    {
                        return FromXmlComments(comments);
                    }
                default:
                    {
                        throw new InvalidOperationException("Invalid comment model.");
                    }
            }
        }

        #region FromHtmlEncoded

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified HTML comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as HTML text.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock FromHtmlEncoded(string comments)
        {
            // "&amp;" is decoded last so that text which was escaped twice is decoded only once.
            // For example, "&amp;lt;" becomes "&lt;" and not "<".
            return FromHtml(comments.Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&quot;", "\"")
                .Replace("&apos;", "'")
                .Replace("&amp;", "&"));
        }

        #endregion FromHtmlEncoded

        #region FromHtml

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified HTML comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as HTML text.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock FromHtml(string comments)
        {
            CommentBlock comment = new CommentBlock();
            // Null or whitespace-only input gives an empty block: no summary, no remarks and empty
            // dictionaries.
            if (comments == null || comments.Trim().Length == 0)
                return comment;
            comments = comments.Trim();

            XmlDocument doc = NormalizeHtmlComments(comments);
            // The role attribute decides where each section goes. Sections that are handled are
            // taken out of the document, so that only the summary and remarks content is left for
            // SplitSummaryAndRemarks. The list is copied first, because the loop changes the
            // document the lazily read list walks.
            XmlNodeList sections = doc.SelectNodes("//d:section[@role]", mNsMgr);
            foreach (XmlNode section in sections.Cast<XmlNode>().ToList())
            {
                // The title, where a section has one, names its param, enum, column or exception.
                XmlNode title = section.SelectSingleNode("d:title", mNsMgr);
                switch (section.Attributes["role"].Value)
                {
                    case "param":
                        // The title gives the key. The nodes other than the title become the
                        // fragment. As in the other parsers, the first section with a name wins.
                        if (!comment.Parameters.ContainsKey(title.InnerText))
                            comment.Parameters.Add(title.InnerText, new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "enum":
                        if (!comment.Enums.ContainsKey(title.InnerText))
                            comment.Enums.Add(title.InnerText, new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "column":
                        if (!comment.Columns.ContainsKey(title.InnerText))
                            comment.Columns.Add(title.InnerText, new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "exception":
                        if (!comment.Exceptions.ContainsKey(title.InnerText))
                            comment.Exceptions.Add(title.InnerText, new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "returns":
                        // Returns and example have no title, so every child node is kept.
                        comment.Returns = new DocBookFragment(section.SelectNodes("node()"));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "example":
                        comment.Example = new DocBookFragment(section.SelectNodes("node()"));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "params":
                    case "columns":
                    case "enums":
                    case "exceptions":
                    // Container roles wrap the individual param, enum, column and exception
                    // sections.
                    case "comments":
                        // Ignore "container" nodes which will be removed later on,
                        // but don't remove them here because they'll mess up the
                        // pass of all sections with '//d:section' (the removal will
                        // result in exceptions on testing the role attribute of
                        // a recently removed node).
                        break;
                    // A section with any other role is removed. It ends up in no part of the
                    // block.
                    default:
                        // Drop any invalid attribute word from the document
                        // to ensure proper conversion...
                        section.ParentNode.RemoveChild(section);
                        break;
                }
            }

            // Remove unused 'containers'... The list is copied first, as above.
            sections = doc.SelectNodes("//d:section[@role = 'params' or @role = 'columns' or @role = 'enums' or @role = 'exceptions']", mNsMgr);
            foreach (XmlNode section in sections.Cast<XmlNode>().ToList())
            {
                section.ParentNode.RemoveChild(section);
            }

            // By this point the document holds only the free text, and this call splits it into
            // summary and remarks.
            SplitSummaryAndRemarks(doc, comment);
            return comment;
        }

        /// <summary>
        /// Normalizes the HTML-formatted comments in a valid XML document.
        /// </summary>
        /// <param name="comments">The comment block, stored as HTML text.</param>
        /// <returns>An XML document containing the normalized way as DocBook5 with role tags.</returns>
        public static XmlDocument NormalizeHtmlComments(string comments)
        {
            // Line endings are changed to "\n" first, so that CR and CRLF input give the same
            // document.
            comments = comments.Replace("\r\n", "\n").Replace("\r", "\n");

            XmlDocument doc = new XmlDocument();
            try
            {
                // The comments are wrapped in a single body element, so that text with several
                // top-level elements or bare text still forms one document.
                string xml = HtmlUtility.ConvertHtmlToDocBookFragment("<body>" + comments + "</body>");
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                // XML could not be loaded...  but since we have not provided a schema,
                // the error is wrongfully triggered anyway...
            }
            // If loading fails, the document returned is empty. A query on it finds no nodes, so
            // the caller gets a block with no content.
            return doc;
        }

        /// <summary>
        /// Splits the summary and remarks of the specified comments document and stores it in the comment block.
        /// </summary>
        /// <param name="doc">The document containing the comments as DocBook 5 with roles.</param>
        /// <param name="block">The comment block where to store the summary and remarks.</param>
        private static void SplitSummaryAndRemarks(XmlDocument doc, CommentBlock block)
        {
            block.Summary = null;
            block.Remarks = null;

            // Only the direct children of the root section are read. Nested parts were already
            // removed or stored in their own sections.
            XmlNodeList list = doc.SelectNodes("/d:section/node()", mNsMgr);
            Collection<XmlNode> summary = new Collection<XmlNode>();
            Collection<XmlNode> remarks = new Collection<XmlNode>();

            if (list.Count > 0)
            {
                int index = 0;
                // If the content starts with a para, the summary is the inside of that para,
                // without the para element, and the remarks are everything after it. If it starts
                // with something else, the summary is every node before the first para. For
                // example, the children "text, para A, para B" give the summary "text" and the
                // remarks "para A, para B".
                if (list[0].LocalName == "para")
                {
                    // Special case if there is a single paragraph...
                    foreach (XmlNode n in list[0].ChildNodes)
                    {
                        summary.Add(n);
                    }
                    index++;
                }
                else
                {
                    while (index < list.Count && list[index].LocalName != "para")
                    {
                        summary.Add(list[index]);
                        index++;
                    }
                }
                block.Summary = new DocBookFragment(summary);

                // Remarks are set only when nodes are left after the summary. Otherwise they stay
                // null.
                if (index < list.Count)
                {
                    for (; index < list.Count; index++)
                    {
                        remarks.Add(list[index]);
                    }
                    block.Remarks = new DocBookFragment(remarks);
                }
            }
            
        }

        #endregion FromHtml

        #region FromJavaDocEncoded

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified Java comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as JavaDoc text.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock FromJavaDocEncoded(string comments)
        {
            // "&amp;" is decoded last here too, so that text escaped twice is decoded only once.
            return FromJavaDoc(comments.Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&quot;", "\"")
                .Replace("&apos;", "'")
                .Replace("&amp;", "&"));
        }

        #endregion FromJavaDocEncoded

        #region FromJavaDoc

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified Java comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as JavaDoc text.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock FromJavaDoc(string comments)
        {
            CommentBlock comment = new CommentBlock();
            if (comments == null || comments.Trim().Length == 0)
                return comment;
            comments = comments.Trim();

            // The first "@" that starts a word starts the block tags. Inline tags such as
            // "{@link x}" and addresses such as "a@b.org" stay in the body text. An "@" at
            // position 0 is taken as a tag at once.
            int mainIndex = comments.IndexOf('@');
            while (mainIndex > 0 && mainIndex < comments.Length - 1
                && !char.IsWhiteSpace(comments, mainIndex - 1))
            {
                mainIndex = comments.IndexOf('@', mainIndex + 1);
            }
            if (mainIndex != -1)
            {
                // The text before the first block tag becomes the summary and remarks. The text
                // from the tag to the end holds all the block tags.
                string attributed = comments.Substring(mainIndex);
                XmlDocument doc = NormalizeJavaDocComments(comments.Substring(0, mainIndex));
                SplitSummaryAndRemarks(doc, comment);

                // The tag text starts with "@", so the first item of the split is empty. It
                // matches no tag name and is skipped. Only an "@" that starts a word starts a new
                // item, so inline tags and addresses stay in a tag's text.
                string[] attrs = System.Text.RegularExpressions.Regex.Split(attributed, "(?<!\\S)@");
                foreach (string attribute in attrs)
                {
                    // Tabs and line breaks become spaces only in the copy used to match tag names
                    // and split words. This lets a tag name followed by a newline still match.
                    string cleanAttr = attribute.Replace('\t', ' ')
                        .Replace('\n', ' ')
                        .Replace('\r', ' ');

                    string name = null;
                    string content = null;

                    // Known single tags on separator on a line...
                    if (cleanAttr.StartsWith("return "))
                    {
                        name = "@return";
                        // 6 is the length of "return" and 7 the length of "example". The content
                        // keeps the original line breaks of the raw attribute.
                        content = attribute.Substring(6).Trim();
                    }
                    else if (cleanAttr.StartsWith("example "))
                    {
                        name = "@example";
                        content = attribute.Substring(7).Trim();
                    }
                    // Known multiple parameter tags...
                    else if (cleanAttr.StartsWith("param ")
                        || cleanAttr.StartsWith("column ")
                        || cleanAttr.StartsWith("enum ")
                        || cleanAttr.StartsWith("throws ")
                        || cleanAttr.StartsWith("exception "))
                    {
                        int p = 1;
                        // parts[0] is the tag word and parts[1] starts the name. The description
                        // comes from cleanAttr, so its line breaks are already spaces.
                        string[] parts = cleanAttr.Split(' ');

                        // Special keyworkds...
                        StringBuilder sb;
                        // A name in brackets or quotes may contain spaces. For example, "param
                        // [first name] the value" gives the name "first name" and the content "the
                        // value".
                        if (parts[1].StartsWith("["))
                        {
                            sb = new StringBuilder();
                            sb.Append(parts[1].Substring(1));
                            // A single bracketed word loses its closing bracket here.
                            if (parts[1].Length > 1 && parts[1].EndsWith("]"))
                                sb.Length--;
                            while (p < parts.Length - 1 && !parts[p].EndsWith("]"))
                            {
                                p++;
                                sb.Append(' ');
                                if (parts[p].EndsWith("]"))
                                {
                                    sb.Append(parts[p].Substring(0, parts[p].Length - 1));
                                }
                                else
                                {
                                    sb.Append(parts[p]);
                                }
                            }
                            name = sb.ToString();
                            p++;
                        }
                        else if (parts[1].StartsWith("\""))
                        {
                            sb = new StringBuilder();
                            sb.Append(parts[1].Substring(1));
                            if (parts[1].Length > 1 && parts[1].EndsWith("\""))
                                sb.Length--;
                            while (p < parts.Length - 1 && !parts[p].EndsWith("\""))
                            {
                                p++;
                                sb.Append(' ');
                                if (parts[p].EndsWith("\""))
                                {
                                    sb.Append(parts[p].Substring(0, parts[p].Length - 1));
                                }
                                else
                                {
                                    sb.Append(parts[p]);
                                }
                            }
                            name = sb.ToString();
                            p++;
                        }
                        else
                        {
                            name = parts[p];
                            p++;
                        }
                        // The words left after the name are joined with single spaces and trimmed,
                        // and they become the content.
                        sb = new StringBuilder();
                        while (p < parts.Length)
                        {
                            sb.Append(parts[p++]);
                            sb.Append(' ');
                        }
                        content = sb.ToString().Trim();
                    }

                    if (name != null)
                    {
                        // Each content is turned into DocBook on its own. Its nodes come from the
                        // root section of that separate document.
                        if (name == "@return")
                        {
                            comment.Returns = new DocBookFragment(NormalizeJavaDocComments(content)
                                .SelectNodes("/d:section/node()", mNsMgr));
                        }
                        else if (name == "@example")
                        {
                            comment.Example = new DocBookFragment(NormalizeJavaDocComments(content)
                                .SelectNodes("/d:section/node()", mNsMgr));
                        }
                        else if (cleanAttr.StartsWith("param "))
                        {
                            // When a name appears more than once, only the first entry is kept.
                            // Later entries with the same name are ignored.
                            if (!comment.Parameters.ContainsKey(name))
                                comment.Parameters.Add(name, new DocBookFragment(NormalizeJavaDocComments(content).SelectNodes("/d:section/node()", mNsMgr)));
                        }
                        else if (cleanAttr.StartsWith("throws ") || cleanAttr.StartsWith("exception "))
                        {
                            if (!comment.Exceptions.ContainsKey(name))
                                comment.Exceptions.Add(name, new DocBookFragment(NormalizeJavaDocComments(content).SelectNodes("/d:section/node()", mNsMgr)));
                        }
                        else if (cleanAttr.StartsWith("enum "))
                        {
                            if (!comment.Enums.ContainsKey(name))
                                comment.Enums.Add(name, new DocBookFragment(NormalizeJavaDocComments(content).SelectNodes("/d:section/node()", mNsMgr)));
                        }
                        else if (cleanAttr.StartsWith("column "))
                        {
                            if (!comment.Columns.ContainsKey(name))
                                comment.Columns.Add(name, new DocBookFragment(NormalizeJavaDocComments(content).SelectNodes("/d:section/node()", mNsMgr)));
                        }
                    }
                }
            }
            else
            {
                XmlDocument doc = NormalizeJavaDocComments(comments);
                SplitSummaryAndRemarks(doc, comment);
            }
            return comment;
        }

        /// <summary>
        /// Converts Java comments to a DocBook5 fragment.
        /// </summary>
        /// <param name="comments">Html-like Javadoc comments.</param>
        /// <returns>A DocBook5 fragment that represents the comment block.</returns>
        public static XmlDocument NormalizeJavaDocComments(string comments)
        {
            comments = comments.Replace("\r\n", "\n").Replace("\r", "\n");

            XmlDocument doc = new XmlDocument();

            // Convert {@link x}, {@linkplain x} and {@value x}...
            comments = System.Text.RegularExpressions.Regex.Replace(comments, "({@link\\s+([^\\s]*)\\s+([^}]*)})", "<a href='$2'>$3</a>");
            comments = System.Text.RegularExpressions.Regex.Replace(comments, "({@linkplain\\s+([^\\s]*)\\s+([^}]*)})", "<a href='$2'>$3</a>");
            // Every other inline tag keeps only the text after its first word. For example,
            // "{@code x < y}" becomes "x < y".
            comments = System.Text.RegularExpressions.Regex.Replace(comments, "({@[^\\s]*\\s+([^}]*)})", "$2");
            
            try
            {
                string xml = HtmlUtility.ConvertHtmlToDocBookFragment("<body>" + comments + "</body>");
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                // No schema specified but we sayk: XmlException: Global element 'body' has not been declared.
            }
            // As in the HTML path, a load failure leaves the document empty.
            return doc;
        }

        #endregion FromJavaDoc

        #region FromPlainText

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified plain text comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as plain text.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock FromPlainText(string comments)
        {
            return FromPlainText(comments, true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified plain text comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as plain text.</param>
        /// <param name="trimLines">if set to <c>true</c> then lines are trimmed.</param>
        /// <returns>A new instance of the <see cref="CommentBlock"/> class.</returns>
        public static CommentBlock FromPlainText(string comments, bool trimLines)
        {
            CommentBlock comment = new CommentBlock();
            // The namespace is read before the empty check, but it is only needed once the writer
            // is used.
            string ns = mNsMgr.LookupNamespace("d");
            if (comments == null || comments.Trim().Length == 0)
                return comment;

            StringWriter output = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(output);
            writer.WriteStartElement("d", "section", ns);
            // This attribute declares DocBook as the default namespace on the root, besides the
            // "d" prefix.
            writer.WriteAttributeString("xmlns", ns);
            writer.WriteAttributeString("role", "comments");

            // After normalizing, each blank line starts a new para. Non-blank lines inside one
            // para are joined with a line-break processing instruction.
            string[] lines = NormalizePlainTextComments(comments, trimLines).Split('\n');
            if (lines.Length > 0)
            {
                writer.WriteStartElement("d", "para", ns);
                bool isFirstLine = true;

                for (int i = 0; i < lines.Length; i++)
                {
                    string line = trimLines ? lines[i].Trim() : lines[i];
                    if (line.Length > 0)
                    {
                        // <?lb?> is a processing instruction for line break...
                        if (!isFirstLine)
                            writer.WriteProcessingInstruction("lb", null);

                        writer.WriteString(line);
                        isFirstLine = false;
                    }
                    else
                    {
                        // A blank line ends the current para and opens a new one, so consecutive
                        // blank lines produce empty paras.
                        writer.WriteEndElement();
                        writer.WriteStartElement("d", "para", ns);
                        isFirstLine = true;
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Close();
                output.Close();

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(output.ToString());

                // The summary is the inside of the first para.
                comment.Summary = new DocBookFragment(doc.SelectNodes("/d:section/d:para[1]/node()", mNsMgr));

                if (doc.DocumentElement.ChildNodes.Count > 1)
                {
                    // With exactly two paras, the remarks are the inside of the second para. With
                    // more, they are the para elements themselves, which keeps the paragraph
                    // breaks. For example, three paras give remarks made of two para elements.
                    if (doc.DocumentElement.ChildNodes.Count == 2)
                    {
                        comment.Remarks = new DocBookFragment(doc.SelectNodes("/d:section/d:para[2]/node()", mNsMgr));
                    }
                    else
                    {
                        comment.Remarks = new DocBookFragment(doc.SelectNodes("/d:section/d:para[position() > 1]", mNsMgr));
                    }
                }
            }

            return comment;
        }

        /// <summary>
        /// This returns the text with "\n" line endings. When trimLines is true, each line is
        /// trimmed and runs of spaces are collapsed to one space.
        /// </summary>
        private static string NormalizePlainTextComments(string comments, bool trimLines)
        {
            if (comments == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            string[] lines = comments.Trim().Replace("\r\n", "\n").Replace("\r", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = trimLines ? lines[i].Trim() : lines[i];
                char[] chars = line.ToCharArray();
                for (int j = 0; j < chars.Length; j++)
                {
                    char c = chars[j];
                    // When trimming, a space is dropped if the next character is also a space.
                    // Only the last space of each run is kept, so "a   b" becomes "a b".
                    if (!trimLines || (c != ' ') || j >= chars.Length - 1 || chars[j + 1] != ' ')
                    {
                        // Characters with codes 0 to 8 are always dropped. Tab (9) and everything
                        // above it are kept.
                        if (c > 8)
                        {
                            sb.Append(c);
                        }
                    }
                }
                // A "\n" is added between lines only, never after the last one.
                if (i + 1 < lines.Length)
                    sb.Append("\n");
            }
            return sb.ToString();
        }
        #endregion FromPlainText

        #region FromXml

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> from the specified XML comments.
        /// </summary>
        /// <param name="comments">The comment block, stored as XML comments.</param>
        /// <returns>An instance CommentBlock from the comments provided.</returns>
        public static CommentBlock FromXmlComments(string comments)
        {
            CommentBlock comment = new CommentBlock();
            if (comments == null || comments.Trim().Length == 0)
                return comment;

            XmlDocument doc = NormalizeXmlComments(comments);

            // Each single section takes the first match. Any later section with the same role is
            // ignored.
            XmlNode summary = doc.SelectSingleNode("//d:section[@role = 'summary']", mNsMgr);
            if (summary != null)
            {
                comment.Summary = new DocBookFragment(summary.ChildNodes);
            }
            XmlNode remarks = doc.SelectSingleNode("//d:section[@role = 'remarks']", mNsMgr);
            if (remarks != null)
            {
                comment.Remarks = new DocBookFragment(remarks.ChildNodes);
            }
            XmlNode ret = doc.SelectSingleNode("//d:section[@role = 'returns']", mNsMgr);
            if (ret != null)
            {
                comment.Returns = new DocBookFragment(ret.ChildNodes);
            }
            XmlNode sample = doc.SelectSingleNode("//d:section[@role = 'example']", mNsMgr);
            if (sample != null)
            {
                comment.Example = new DocBookFragment(sample.ChildNodes);
            }

            // Parameters...
            XmlNodeList sections = doc.SelectNodes("//d:section[@role = 'param']", mNsMgr);
            // As in the JavaDoc path, the first section wins when a name repeats. A section with
            // no title is skipped.
            if (sections != null)
            {
                foreach (XmlNode n in sections)
                {
                    XmlNodeList ns = n.SelectNodes("d:title", mNsMgr);
                    if (ns != null && ns.Count > 0)
                    {
                        string name = ns[0].InnerText;
                        if (!comment.Parameters.ContainsKey(name))
                        {
                            comment.Parameters.Add(name, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                        }
                    }
                }
            }

            // Enums...
            sections = doc.SelectNodes("//d:section[@role = 'enum']", mNsMgr);
            if (sections != null)
            {
                foreach (XmlNode n in sections)
                {
                    XmlNodeList ns = n.SelectNodes("d:title", mNsMgr);
                    if (ns != null && ns.Count > 0)
                    {
                        string name = ns[0].InnerText;
                        if (!comment.Enums.ContainsKey(name))
                        {
                            comment.Enums.Add(name, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                        }
                    }
                }
            }

            // Columns...
            sections = doc.SelectNodes("//d:section[@role = 'column']", mNsMgr);
            if (sections != null)
            {
                foreach (XmlNode n in sections)
                {
                    XmlNodeList ns = n.SelectNodes("d:title", mNsMgr);
                    if (ns != null && ns.Count > 0)
                    {
                        string name = ns[0].InnerText;
                        if (!comment.Columns.ContainsKey(name))
                        {
                            comment.Columns.Add(name, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                        }
                    }
                }
            }

            // Exceptions...
            sections = doc.SelectNodes("//d:section[@role = 'exception']", mNsMgr);
            if (sections != null)
            {
                foreach (XmlNode n in sections)
                {
                    XmlNodeList ns = n.SelectNodes("d:title", mNsMgr);
                    if (ns != null && ns.Count > 0)
                    {
                        string name = ns[0].InnerText;
                        if (!comment.Exceptions.ContainsKey(name))
                        {
                            comment.Exceptions.Add(name, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                        }
                    }
                }
            }

            return comment;
        }

        /// <summary>
        /// Converts XML comments to a DocBook5 fragment.
        /// </summary>
        /// <param name="comments">Xml comments.</param>
        /// <returns>A DocBook 5 fragment.</returns>
        public static XmlDocument NormalizeXmlComments(string comments)
        {
            comments = comments.Replace("\r\n", "\n").Replace("\r", "\n");

            // The input is decoded only if it starts escaped, so that real XML that contains
            // "&lt;" in its text keeps it. "&amp;" is decoded last.
            if (comments.Trim().StartsWith("&lt;"))
            {
                comments = comments.Replace("&lt;", "<")
                    .Replace("&gt;", ">")
                    .Replace("&quot;", "\"")
                    .Replace("&apos;", "'")
                    .Replace("&amp;", "&");
            }

            StringWriter strw = new StringWriter();
            // A synthetic "xml" root is added so that several top-level comment elements, such as
            // summary and param, form one document for the transform.
            StringReader r = new StringReader("<xml>" + comments + "</xml>");
            XmlTextReader tr;
            XmlTextWriter tw;
            try
            {
                tr = new XmlTextReader(r);
                tw = new XmlTextWriter(strw);
                mConvertFromXmlTransform.Transform(tr, tw);
                tw.Close();
                tr.Close();
            }
            catch (XmlException)
            {
                // Malformed XML gives an empty document, so FromXmlComments returns an empty
                // block.
                return new XmlDocument();
            }
            finally
            {
                strw.Close();
                r.Close();
            }

            string finalComments = strw.ToString();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(finalComments);
            return doc;
        }
        #endregion FromXmlComments

        #region Utility

        /// <summary>
        /// Loads a stylesheet as a compiled transform.
        /// </summary>
        /// <param name="stylesheet">The stylesheet of the transform.</param>
        /// <returns>A compiled transformation from the provided stylesheet file.</returns>
        private static XslCompiledTransform LoadTransform(string stylesheet)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the default namespace of the assembly plus the file name. If
            // the name is wrong, the stream is null.
            System.IO.Stream s = asm.GetManifestResourceStream("Jaltetor.TechWriter.Common." + stylesheet);
            // XsltSettings(false, true) turns off the XSLT document() function and allows embedded
            // script blocks in the stylesheets.
            XsltSettings settings = new XsltSettings(false, true);
            transform.Load(new XmlTextReader(s), settings, null);
            s.Close();
            return transform;
        }

        #endregion Utility

        #region ToXmlComments

        /// <summary>
        /// Formats the comments in the specified comment model.
        /// </summary>
        /// <param name="model">The comment model to use for formatting.</param>
        /// <param name="summaryOnly">if set to <c>true</c> format only the summary section, otherwise format the whole comment block.</param>
        /// <param name="writer">The <see cref="XmlWriter"/> where to put the formatted text.</param>
        public void FormatToXml(CommentModel model, bool summaryOnly, XmlWriter writer)
        {
            // The block is first written as DocBook into a string, then read back as the input of
            // the transform for the model.
            StringWriter strw = new StringWriter();
            XmlWriter w = new XmlTextWriter(strw);
            WriteContentTo(w, summaryOnly);
            w.Close();
            strw.Close();

            StringReader r = new StringReader(strw.ToString());
            XmlTextReader tr = new XmlTextReader(r);
            // Plain text is not handled here and throws, because this method can only write XML.
            switch (model)
            {
                case CommentModel.Html:
                case CommentModel.HtmlEncoded:
                    ToHtml(summaryOnly, tr, writer);
                    break;
                case CommentModel.JavaDoc:
                case CommentModel.JavaDocEncoded:
                    ToJavaDoc(summaryOnly, tr, writer);
                    break;
                case CommentModel.XmlComments:
                    ToXmlComments(summaryOnly, tr, writer);
                    break;
                default:
                    throw new InvalidOperationException("Invalid comment model.");
            }
        }

        #endregion ToXmlComments

        #region Format

        /// <summary>
        /// Formats the comments in the specified comment model.
        /// </summary>
        /// <param name="model">The comment model to use for formatting.</param>
        /// <param name="summaryOnly">if set to <c>true</c> format only the summary section, otherwise format the whole comment block.</param>
        /// <returns>A string representing the comments in the specified comment model.</returns>
        public string Format(CommentModel model, bool summaryOnly)
        {
            StringWriter strw = new StringWriter();
            XmlWriter w = new XmlTextWriter(strw);
            WriteContentTo(w, summaryOnly);
            w.Close();
            strw.Close();

            StringReader r = new StringReader(strw.ToString());
            XmlTextReader tr = new XmlTextReader(r);

            // Every model except plain text goes through an XML writer. Fragment conformance
            // allows output with several top-level nodes or plain text, and no declaration is
            // written.
            if (model != CommentModel.PlainText)
            {
                strw = new StringWriter();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.IndentChars = " ";
                settings.Indent = true;
                settings.NewLineChars = "\r\n";
                settings.OmitXmlDeclaration = true;
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                w = XmlWriter.Create(strw, settings);
                switch (model)
                {
                    case CommentModel.Html:
                    case CommentModel.HtmlEncoded:
                        ToHtml(summaryOnly, tr, w);
                        break;
                    case CommentModel.JavaDoc:
                    case CommentModel.JavaDocEncoded:
                        ToJavaDoc(summaryOnly, tr, w);
                        break;
                    case CommentModel.XmlComments:
                        ToXmlComments(summaryOnly, tr, w);
                        break;
                    default:
                        throw new InvalidOperationException("Invalid comment model.");
                }
                w.Close();
                strw.Close();
                return strw.ToString();
            }
            else
            {
                // The plain text transform writes straight to a TextWriter, so none of the XML
                // writer settings apply.
                return ToPlainText(summaryOnly, tr);
            }
        }
        #endregion Format

        /// <summary>
        /// Converts the current comment to HTML.
        /// </summary>
        /// <param name="summaryOnly">Dictates wether to include only the summary or the remarks as well.</param>
        /// <param name="reader">The xml reader providing access to the xml comments.</param>
        /// <param name="writer">The xml writer where to write the HTML content.</param>
        public static void ToHtml(bool summaryOnly, XmlTextReader reader, XmlWriter writer)
        {
            mConvertToHtmlTransform.Transform(reader, writer);
        }
        /// <summary>
        /// Converts the current comment to JavaDoc.
        /// </summary>
        /// <param name="summaryOnly">Dictates wether to include only the summary or the remarks as well.</param>
        /// <param name="reader">The xml reader providing access to the xml comments.</param>
        /// <param name="writer">The xml writer where to write the JavaDoc content.</param>
        public void ToJavaDoc(bool summaryOnly, XmlTextReader reader, XmlWriter writer)
        {
            mConvertToJavaDocTransform.Transform(reader, writer);
        }
        /// <summary>
        /// Converts the current comment to XML comments.
        /// </summary>
        /// <param name="summaryOnly">Dictates wether to include only the summary or the remarks as well.</param>
        /// <param name="reader">The xml reader providing access to the xml comments.</param>
        /// <param name="writer">The xml writer where to write the XML comments content.</param>
        public void ToXmlComments(bool summaryOnly, XmlTextReader reader, XmlWriter writer)
        {
            mConvertToXmlTransform.Transform(reader, writer);
        }

        /// <summary>
        /// Converts the current comment to plain text.
        /// </summary>
        /// <param name="summaryOnly">true if converting the comment block to plain text only implies the summary text.</param>
        /// <param name="reader">The xml reader providing access to the xml comments.</param>
        /// <returns>A string representing the entire comment block in plain text.</returns>
        public string ToPlainText(bool summaryOnly, XmlTextReader reader)
        {
            StringWriter writer = new StringWriter();
            mConvertToTextTransform.Transform(reader, null, writer);
            writer.Close();
            return writer.ToString();
        }

        /// <summary>
        /// Writes the comment block as DocBook 5 onto an <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> where to write the content.</param>
        /// <param name="summaryOnly">True if converting the comment block to plain text only implies the summary text.</param>
        public void WriteContentTo(XmlWriter writer, bool summaryOnly)
        {
            // Every section is written in the DocBook namespace and marked by role. The roles
            // match the ones the parsers read, so the output can be parsed again.
            string ns = mNsMgr.LookupNamespace("d");
            writer.WriteStartElement("article", ns);
            writer.WriteAttributeString("xmlns", ns);
            writer.WriteAttributeString("version", "5.0");

            // The summary is written whenever it is set. The other sections are written only when
            // summaryOnly is false.
            if (mSummary != null)
            {
                writer.WriteStartElement("section", ns);
                writer.WriteAttributeString("role", "summary");
                mSummary.WriteContentTo(writer);
                writer.WriteEndElement();
            }

            if (!summaryOnly)
            {
                if (mRemarks != null)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "remarks");
                    mRemarks.WriteContentTo(writer);
                    writer.WriteEndElement();
                }
                // An example with no nodes is left out, while remarks and returns are written even
                // when they are empty.
                if (mExample != null && mExample.Nodes.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "example");
                    mExample.WriteContentTo(writer);
                    writer.WriteEndElement();
                }
                // Each group is written as a container section that holds one titled section per
                // key. Empty groups are left out completely.
                if (mParameters.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "params");
                    foreach (string key in mParameters.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", "param");
                        writer.WriteElementString("title", ns, key);
                        if (mParameters[key] != null)
                        {
                            mParameters[key].WriteContentTo(writer);
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                if (mEnums.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "enums");
                    foreach (string key in mEnums.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", "enum");
                        writer.WriteElementString("title", ns, key);
                        if (mEnums[key] != null)
                        {
                            mEnums[key].WriteContentTo(writer);
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                if (mColumns.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "columns");
                    foreach (string key in mColumns.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", "column");
                        writer.WriteElementString("title", ns, key);
                        if (mColumns[key] != null)
                        {
                            mColumns[key].WriteContentTo(writer);
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                if (mExceptions.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "exceptions");
                    foreach (string key in mExceptions.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", "exception");
                        writer.WriteElementString("title", ns, key);
                        if (mExceptions[key] != null)
                        {
                            mExceptions[key].WriteContentTo(writer);
                        }
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                if (mReturns != null)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", "returns");
                    mReturns.WriteContentTo(writer);
                    writer.WriteEndElement();
                }
            }
            // This closes the article element.
            writer.WriteEndElement();
        }
    }
}
