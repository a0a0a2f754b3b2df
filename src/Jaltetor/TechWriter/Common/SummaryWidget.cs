/*
 * Renders a DocBook informaltable of objects chosen by an XPath from a widget context, with one
 * row per object and one cell per "column" parameter. Bind stores the context and parameters,
 * Render and Preview read them, and Unbind clears them, so drawing must happen between Bind and
 * Unbind. Each column parameter gives a width, a heading expression and an XPath that picks a
 * property from each object. Rows and cells carry xlink attributes naming the object id and
 * property for later binding. An annotation from the context's cache, when present, replaces a
 * property's own content.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Jaltetor.TechWriter.Common
{
    public class SummaryWidget : Widget
    {
        private WidgetContext mContext;
        private List<WidgetParameter> mParameters;

        public override void Bind(WidgetContext context, List<WidgetParameter> parameters)
        {
            mContext = context;
            mParameters = parameters;
        }

        public override void Render(XmlWriter writer)
        {
            writer.WriteStartElement("informaltable");
            writer.WriteAttributeString("xmlns", "http://docbook.org/ns/docbook");

            #region Columns

            // Only parameters named "column" make columns, in parameter order; every other
            // parameter is skipped by all three passes.
            foreach (WidgetParameter parameter in mParameters)
            {
                if (parameter.Name == "column")
                {
                    writer.WriteStartElement("col");
                    writer.WriteAttributeString("width", parameter.Width);
                    writer.WriteEndElement();
                }
            }

            #endregion

            #region Caption

            writer.WriteStartElement("thead");
            writer.WriteStartElement("tr");

            foreach (WidgetParameter parameter in mParameters)
            {
                if (parameter.Name == "column")
                {
                    // The label is an XPath expression; a result that is not a string, such as a
                    // number or node set, becomes null through "as" and gives an empty heading.
                    string heading = mContext.Navigator.Evaluate(parameter.Label) as string;
                    writer.WriteElementString("th", heading);
                }
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            #endregion

            writer.WriteStartElement("tbody");

            // Each match of the context's Select expression is resolved through the object cache
            // to the object itself, whose id then goes into the row's href.
            foreach (XPathNavigator navigator in mContext.Navigator.Select(mContext.Select))
            {
                XPathNavigator entry = mContext.ObjectCache.Dereference(navigator, mContext.Source);

                writer.WriteStartElement("tr");
                // The "a" prefix is bound to the XLink namespace by these calls.
                writer.WriteAttributeString("a", "role", "http://www.w3.org/1999/xlink", "http://jaltetor.com/bind/enumerate");
                writer.WriteAttributeString("a", "href", "http://www.w3.org/1999/xlink", "reference:" + mContext.ObjectCache.GetObjectId(entry));

                foreach (WidgetParameter column in mParameters)
                {
                    if (column.Name == "column")
                    {
                        // The column value is an XPath relative to the object, and only its first
                        // match is used.
                        XPathNavigator property = entry.SelectSingleNode(column.Value);

                        // An object without the property gets an empty cell, so the row keeps its
                        // column count.
                        if (property == null)
                        {
                            writer.WriteElementString("td", "");
                            continue;
                        }

                        Annotation annotation = mContext.AnnotationCache.GetAnnotation(property, mContext.Source);

                        writer.WriteStartElement("td");
                        // The role ends in the column mode's lowercased text, e.g. a mode whose
                        // text is "Edit" gives ".../bind/edit".
                        writer.WriteAttributeString("a", "role", "http://www.w3.org/1999/xlink", "http://jaltetor.com/bind/" + column.Mode.ToString().ToLower());
                        writer.WriteAttributeString("a", "href", "http://www.w3.org/1999/xlink", "property:" + property.LocalName);
                        // "annotated" marks cells whose content comes from an annotation instead
                        // of the property itself.
                        writer.WriteAttributeString("a", "type", "http://www.w3.org/1999/xlink", annotation == null ? "default" : "annotated");

                        // A property with child elements has no string value; in untyped XML its
                        // typed value would be the flattened text of those children.
                        string text = property.SelectSingleNode("*") == null ? property.Value : null;

                        // Leaf properties show the annotation text or their own value; structured
                        // ones show the annotation's XML, or else a copy of their child elements.
                        if (text != null)
                        {
                            if (annotation != null)
                                writer.WriteString(annotation.Text);
                            else
                                writer.WriteString(text);
                        }
                        else if (annotation != null)
                        {
                            annotation.Xml.WriteContentTo(writer);
                        }
                        else
                        {
                            XPathNodeIterator children = property.Select("*");

                            if (children != null)
                            {
                                foreach (XPathNavigator child in children)
                                {
                                    // Passing false copies each child without default attributes
                                    // that come only from a DTD or schema.
                                    writer.WriteNode(child, false);
                                }
                            }
                        }

                        // Closes the cell.
                        writer.WriteEndElement();
                    }
                }

                // Closes the row.
                writer.WriteEndElement();
            }

            // Closes tbody.
            writer.WriteEndElement();

            // Closes informaltable.
            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes the table with its columns and headings only, for showing the widget without
        /// its objects.
        /// </summary>
        public override void Preview(XmlWriter writer)
        {
            // Headings are evaluated against the bound context, so Preview also needs a prior Bind
            // and throws NullReferenceException without one.
            writer.WriteStartElement("informaltable");
            writer.WriteAttributeString("xmlns", "http://docbook.org/ns/docbook");
            foreach (WidgetParameter parameter in mParameters)
            {
                if (parameter.Name == "column")
                {
                    writer.WriteStartElement("col");
                    writer.WriteAttributeString("width", parameter.Width);
                    writer.WriteEndElement();
                }
            }
            writer.WriteStartElement("thead");
            writer.WriteStartElement("tr");
            foreach (WidgetParameter parameter in mParameters)
            {
                if (parameter.Name == "column")
                {
                    writer.WriteElementString("th", mContext.Navigator.Evaluate(parameter.Label) as string);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// After this, Render or Preview would throw on the cleared fields until Bind is called
        /// again.
        /// </summary>
        public override void Unbind()
        {
            mContext = null;
            mParameters = null;
        }
    }
}
