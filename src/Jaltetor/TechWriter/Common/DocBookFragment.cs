/*
 * Holds a piece of DocBook content as the children of one d:section wrapper element, kept as the
 * only item of a node collection. The constructors build that wrapper from plain text, a node list
 * or a node collection. XML serialization instead fills the collection directly through Section
 * with loose elements. Nodes wraps such loose elements in a section the first time it is read.
 * WriteContentTo, InnerXml and InnerText all go through Nodes, so they see the wrapper's children,
 * never the wrapper itself.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.ObjectModel;


namespace Jaltetor.TechWriter.Common
{
    [Serializable()]
    public class DocBookFragment
    {
        #region Sections

        private Collection<XmlNode> mSection = null;

        [XmlIgnore()]
        public XmlNodeList Nodes
        {
            get
            {
                // Only the first item is checked: loose nodes are moved under a new section
                // created in the first node's document, and the collection shrinks to that
                // wrapper, e.g. [para, table] becomes [section(para, table)].
                if (mSection.Count > 0 && mSection[0].LocalName != "section")
                {
                    XmlNode section = mSection[0].OwnerDocument.CreateElement("d:section", "http://docbook.org/ns/docbook");

                    for (int i = 0; i < mSection.Count; i++)
                    {
                        section.AppendChild(mSection[i]);
                    }

                    mSection.Clear();
                    mSection.Add(section);
                }

                // An empty fragment yields the child list of a fresh empty document, so callers
                // iterate nothing rather than receiving null.
                if (mSection.Count > 0)
                    return mSection[0].ChildNodes;
                else
                    return mEmptyNodeList;
            }
        }

        [XmlAnyElement()]
        public Collection<XmlNode> Section
        {
            get
            {
                return mSection;
            }
        }

        #endregion

        private XmlNodeList mEmptyNodeList = new XmlDocument().ChildNodes;

        public DocBookFragment()
        {
            mSection = new Collection<XmlNode>();
        }

        /// <summary>
        /// InnerText stores the text as a text node, so markup characters in it are escaped, not
        /// parsed as elements.
        /// </summary>
        public DocBookFragment(string text)
        {
            XmlDocument parent = new XmlDocument();
            mSection = new Collection<XmlNode>();

            XmlNode section = parent.CreateElement("d:section", "http://docbook.org/ns/docbook");
            XmlElement para = parent.CreateElement("d:para", "http://docbook.org/ns/docbook");
            para.InnerText = text;
            section.AppendChild(para);
            mSection.Add(section);
        }

        /// <summary>
        /// Copies the list into a collection so both list-based constructors share InitializeNodes.
        /// </summary>
        public DocBookFragment(XmlNodeList nodes)
        {
            Collection<XmlNode> data = new Collection<XmlNode>();

            for (int i = 0; i < nodes.Count; i++)
            {
                data.Add(nodes[i]);
            }

            InitializeNodes(data);
        }

        public DocBookFragment(Collection<XmlNode> nodes)
        {
            InitializeNodes(nodes);
        }

        private void InitializeNodes(Collection<XmlNode> nodes)
        {
            mSection = new Collection<XmlNode>();

            if (nodes.Count > 0)
            {
                // The wrapper lives in the first node's document, and each node is deep-imported
                // as a copy, leaving the source nodes in place; with no nodes the collection stays
                // empty.
                XmlElement wrapper = nodes[0].OwnerDocument.CreateElement("d:section", "http://docbook.org/ns/docbook");
                mSection.Add(wrapper);

                for (int i = 0; i < nodes.Count; i++)
                {
                    XmlNode newNode = wrapper.OwnerDocument.ImportNode(nodes[i], true);
                    wrapper.AppendChild(newNode);
                }
            }
        }
        
        public void WriteContentTo(XmlWriter writer)
        {
            foreach (XmlNode node in Nodes)
            {
                node.WriteTo(writer);
            }
        }

        public string InnerXml
        {
            get
            {
                StringBuilder result = new StringBuilder();

                foreach (XmlNode node in Nodes)
                {
                    result.Append(node.OuterXml);
                }

                return result.ToString();
            }
        }

        public string InnerText
        {
            get
            {
                StringBuilder result = new StringBuilder();

                foreach (XmlNode node in Nodes)
                {
                    result.Append(node.InnerText);
                }

                return result.ToString();
            }
        }

        public static DocBookFragment ParseXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // The added root lets several top-level elements parse together, and only element
            // children are kept, so "a<para/>b" yields just the para; malformed input makes
            // LoadXml throw an XmlException.
            doc.LoadXml("<xml>" + xml + "</xml>");

            return new DocBookFragment(doc.SelectNodes("/xml/*"));
        }
    }
}
