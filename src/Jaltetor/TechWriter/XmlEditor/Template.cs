/*
 * Fills XML editing templates with values from an object model, and turns the user's edits back
 * into annotations. GetTemplate reads the template text from an embedded resource. Bind, or
 * WriteInnerXml, finds the xlink-tagged elements and follows each "property:" href by reflection.
 * Each element gets either the matching annotation's content or the property's own value, and an
 * xlink type of "annotated" or "default" records which one it got. Enumerate elements are cloned
 * once per listed element, with an index added to their href. Unbind reads the edited Xml, finds
 * the same elements and objects through those marks and indices, and then adds, updates or removes
 * entries in the shared annotation list.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// Holds the unbound template text, the current bound or edited text, and the annotation list
    /// that Unbind changes in place.
    /// </summary>
    public class Template
    {
        /// <summary>
        /// This is the caller's list, not a copy, so annotations that Unbind adds or removes show
        /// up in the caller's list too.
        /// </summary>
        private List<Annotation> mAnnotations;
        /// <summary>
        /// Holds the result of the last Bind. It is also the edited text that Unbind reads.
        /// </summary>
        private string mXml;
        /// <summary>
        /// Every bind starts again from this text, so clones and removed nodes from an earlier bind
        /// never pile up.
        /// </summary>
        private string mOriginalXml;
        private Project mProject;

        /// <summary>
        /// Setting this, for example to the editor's result, changes only what Unbind reads. Bind
        /// still starts from the original template text.
        /// </summary>
        public string Xml
        {
            get { return mXml; }
            set { mXml = value; }
        }

        public Template(List<Annotation> annotations, string xml, Project project)
        {
            mAnnotations = annotations;
            mXml = xml;
            mOriginalXml = xml;
            mProject = project;
        }

        /// <summary>
        /// Writes only the root's children, not the root itself, and leaves Xml unchanged. The
        /// source gives the types of nested and enumerated items, as in Bind.
        /// </summary>
        public void WriteInnerXml(IDescribable item, string itemType, Source source, XmlWriter writer)
        {
            // Binds a fresh copy of the original template, so this can be called many times with
            // different items.
            XmlDocument doc = DoBind(item, itemType, source);

            foreach (XmlNode child in doc.DocumentElement.ChildNodes)
            {
                child.WriteTo(writer);
            }
        }

        /// <summary>
        /// Replaces Xml with the bound result and drops whatever Xml held before, edited content
        /// included.
        /// </summary>
        public void Bind(object item, string itemType, Source source)
        {
            XmlDocument doc = DoBind(item, itemType, source);
            mXml = doc.OuterXml;
        }

        private XmlDocument DoBind(object item, string itemType, Source source)
        {
            // These prefixes serve only the XPath queries below. The template may declare its own
            // prefixes, but see the attribute lookups, which need a.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("a", "http://www.w3.org/1999/xlink");
            nsmgr.AddNamespace("d", "http://docbook.org/ns/docbook");
            nsmgr.AddNamespace("f", "http://jaltetor.com/forms");
            XmlDocument doc = new XmlDocument();

            // Loaded from the untouched template each time, not from mXml.
            doc.LoadXml(mOriginalXml);

            // A key index over mAnnotations for lookups during this bind. It is built once because
            // binding never changes the annotations.
            Dictionary<string, Annotation> annotationMap = Annotation.ListToDictionary(mAnnotations);

            // Selects only the outermost bound elements. Bound elements nested inside another one,
            // such as the fields of an enumerate element, are handled by that outer element's
            // branch.
            XmlNodeList nodeList = doc.SelectNodes("//*[@a:role and @a:href and not(ancestor::*[@a:role])]", nsmgr);

            foreach (XmlNode node in nodeList)
            {
                // The attribute indexer matches qualified names, so the template must write these
                // attributes with the prefix a, even though the XPath above matched them by
                // namespace.
                string role = node.Attributes["a:role"].Value;
                string href = node.Attributes["a:href"].Value;

                // Edit and display treat fragments the same way. They differ only for plain text,
                // where edit looks up an annotation and display shows the raw property value.
                if (role == "http://jaltetor.com/bind/edit" || role == "http://jaltetor.com/bind/display")
                {
                    if (href.StartsWith("property:"))
                    {
                        // The text after the first colon is a dotted property path. For example,
                        // property:Settings.Description names the Description property of the
                        // object held in Settings.
                        string name = href.Substring(href.IndexOf(':') + 1);
                        string[] pnames = name.Split('.');
                        PropertyInfo propInfo = null;
                        object innerobj = item;
                        object outerobj = null;
                        bool missing = false;
                        // Walks the path by reflection. Afterwards name holds the last segment,
                        // propInfo its property and outerobj the object that owns it. Only a null
                        // object partway along counts as missing; a null value at the end does
                        // not.
                        foreach (string pname in pnames)
                        {
                            if (innerobj == null)
                            {
                                missing = true;
                                break;
                            }
                            outerobj = innerobj;
                            propInfo = innerobj.GetType().GetProperty(pname);
                            name = pname;
                            innerobj = propInfo.GetValue(innerobj, null);
                        }

                        // When the path can't be followed, the nearest ancestor marked with a
                        // condition attribute is removed, along with the node; without one, the
                        // node alone is removed.
                        XmlNode condition = node.SelectSingleNode("ancestor::*[@condition]");
                        if (missing && condition != null)
                        {
                            condition.ParentNode.RemoveChild(condition);
                        }
                        else if (missing)
                        {
                            node.ParentNode.RemoveChild(node);
                        }

                        if (missing)
                        {
                            continue;
                        }

                        // Fragments take one of three lookups. A non-describable item just shows
                        // its property, a one-segment path uses the item's own annotation, and a
                        // deeper path uses an annotation tied to both the nested object and the
                        // item.
                        if (propInfo.PropertyType == typeof(DocBookFragment))
                        {
                            if (!(item is IDescribable))
                            {
                                // The map is passed as null. The object overload reads annotations
                                // only for describable objects, and this item is not one.
                                GetAnnotatedContent(item, itemType, null, AnnotationType.None, propInfo.GetValue(outerobj, null) as DocBookFragment, node);
                            }
                            else if (item == outerobj)
                            {
                                // The last path segment doubles as the annotation type, so it must
                                // be the name of an AnnotationType member or Enum.Parse throws.
                                GetAnnotatedContent(item, itemType, annotationMap,
                                    (AnnotationType)Enum.Parse(typeof(AnnotationType), name),
                                    propInfo.GetValue(outerobj, null) as DocBookFragment, node);
                            }
                            else
                            {
                                // The source supplies the nested object's type; the item and
                                // itemType fill the parent part of the annotation.
                                GetAnnotatedContent(outerobj as IDescribable, source.GetTypeOfItem(outerobj as IDescribable), item as IDescribable, itemType, annotationMap,
                                    (AnnotationType)Enum.Parse(typeof(AnnotationType), name),
                                    propInfo.GetValue(outerobj, null) as DocBookFragment, node);
                            }

                        }
                        else
                        {
                            // Edit text is looked up under itemType with the owning object's name.
                            // Display writes the raw value and adds no type mark, so Unbind
                            // ignores it.
                            if (role == "http://jaltetor.com/bind/edit")
                            {
                                GetAnnotatedText(outerobj as IDescribable, itemType, annotationMap,
                                    (AnnotationType)Enum.Parse(typeof(AnnotationType), name),
                                    propInfo.GetValue(outerobj, null) as string, node);
                            }
                            else
                            {
                                node.InnerText = propInfo.GetValue(outerobj, null) as string;
                            }
                        }
                    }
                }

                // The href names a collection property, or "." when the item itself is the
                // collection.
                if (role == "http://jaltetor.com/bind/enumerate" && href.StartsWith("property:"))
                {
                    string tmpName = href.Substring(href.IndexOf(':') + 1);
                    IEnumerable enumerable;
                    if (tmpName == ".")
                    {
                        enumerable = item as IEnumerable;
                    }
                    else
                    {
                        PropertyInfo propInfo = item.GetType().GetProperty(tmpName);
                        enumerable = propInfo.GetValue(item, null) as IEnumerable;
                    }

                    // Counts only the clones actually emitted, so the indices skip excluded
                    // elements. With three elements where the second is excluded, the first gets
                    // [0] and the third gets [1]. Unbind counts the same way to find each element
                    // again.
                    int last = 0;
                    foreach (object o in enumerable)
                    {
                        // Elements with an Exclude property that is true are skipped. Elements
                        // without that property, such as strings, are emitted.
                        PropertyInfo excludeInfo = o.GetType().GetProperty("Exclude");
                        if (excludeInfo != null && (bool)excludeInfo.GetValue(o, null))
                        {
                            continue;
                        }

                        // Deep copy of the enumerate element together with its fields. The
                        // template element itself is removed after the loop.
                        XmlNode repeatNode = node.CloneNode(true);
                        // For example, property:Steps becomes property:Steps[0] on the first
                        // clone.
                        repeatNode.Attributes["a:href"].Value = String.Format("{0}[{1}]", repeatNode.Attributes["a:href"].Value, last);
                        // Unlike the top-level query, this one also matches deeper bound elements,
                        // and all of them bind to the current element o.
                        XmlNodeList repeatNodeList = repeatNode.SelectNodes(".//*[@a:role and @a:href]", nsmgr);
                        foreach (XmlNode repeatChildNode in repeatNodeList)
                        {
                            role = repeatChildNode.Attributes["a:role"].Value;
                            href = repeatChildNode.Attributes["a:href"].Value;

                            if (role == "http://jaltetor.com/bind/edit" || role == "http://jaltetor.com/bind/display")
                            {
                                if (href.StartsWith("property:"))
                                {
                                    string name = href.Substring(href.IndexOf(':') + 1);

                                    // A "." field shows the element itself as text, so it suits
                                    // collections of strings. For any other element, the as-cast
                                    // gives null.
                                    if (name == ".")
                                    {
                                        repeatChildNode.InnerText = o as string;
                                    }
                                    else
                                    {
                                        PropertyInfo pInfo = o.GetType().GetProperty(name);

                                        // Fragment fields get an annotation lookup. Any other
                                        // field shows the raw value without a type mark.
                                        if (pInfo.PropertyType == typeof(DocBookFragment))
                                        {
                                            IDescribable d = o as IDescribable;
                                            DocBookFragment defaultContent = pInfo.GetValue(o, null) as DocBookFragment;
                                            AnnotationType annotationType = (AnnotationType)Enum.Parse(
                                                typeof(AnnotationType), name);
                                            // A Source keeps its own annotation list, so a map is
                                            // built from that list under the item type "Sources",
                                            // and the template's map is not consulted.
                                            if (d is Source)
                                            {
                                                Dictionary<string, Annotation> tmpAnnotationMap =
                                                    Annotation.ListToDictionary((d as Source).Annotations);
                                                GetAnnotatedContent(d, "Sources", tmpAnnotationMap,
                                                    annotationType, defaultContent, repeatChildNode);
                                            }
                                            else if (item.GetType() == typeof(Summary))
                                            {
                                                GetAnnotatedContent(d, source.GetTypeOfItem(d), annotationMap,
                                                    annotationType, defaultContent, repeatChildNode);
                                            }
                                            else
                                            {
                                                // In any other case, the enumerated item and
                                                // itemType form the parent part of the key.
                                                GetAnnotatedContent(d, source.GetTypeOfItem(d), item as IDescribable, itemType,
                                                    annotationMap, annotationType, defaultContent, repeatChildNode);
                                            }
                                        }
                                        else
                                        {
                                            repeatChildNode.InnerText = pInfo.GetValue(o, null) as string;
                                        }
                                    }
                                }
                            }
                        }
                        last++;
                        // Clones go before the template node in enumeration order, so they take its
                        // place and are not reached again by the node list.
                        node.ParentNode.InsertBefore(repeatNode, node);
                    }

                    // Looked up before the node is removed, because a detached node no longer has
                    // ancestors.
                    XmlNode condition = node.SelectSingleNode("ancestor::*[@condition]");
                    node.ParentNode.RemoveChild(node);
                    // When no clone was emitted, the nearest ancestor marked with a condition
                    // attribute is removed as well.
                    if (last == 0 && condition != null)
                    {
                        condition.ParentNode.RemoveChild(condition);
                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// Writes the edited content back. Describable items only gain, change or lose annotations,
        /// while fragments of a non-describable item are stored on the property itself.
        /// </summary>
        public void Unbind(object item, string itemType, Source source)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            nsmgr.AddNamespace("a", "http://www.w3.org/1999/xlink");
            nsmgr.AddNamespace("d", "http://docbook.org/ns/docbook");

            XmlDocument doc = new XmlDocument();
            // Keeps whitespace in the edited content, so stored fragments and their comparison
            // with defaults see the text exactly as written.
            doc.PreserveWhitespace = true;
            doc.LoadXml(mXml);
            // The Set methods keep this map in step with mAnnotations, so a later element sees
            // earlier additions and removals.
            Dictionary<string, Annotation> annotationMap = Annotation.ListToDictionary(mAnnotations);

            // The same query as in DoBind, so both find the same outermost elements.
            XmlNodeList nodeList = doc.SelectNodes("//*[@a:role and @a:href and not(ancestor::*[@a:role])]", nsmgr);

            foreach (XmlNode node in nodeList)
            {
                string role = node.Attributes["a:role"].Value;
                string href = node.Attributes["a:href"].Value;


                if (role == "http://jaltetor.com/bind/edit" && href.StartsWith("property:"))
                {
                    // Bind's helpers set this to annotated or default on each edit element; the
                    // Set methods also handle reset. Every edit element reached here must carry
                    // it.
                    string type = node.Attributes["a:type"].Value;
                    string name = href.Substring(href.IndexOf(':') + 1);

                    string[] pnames = name.Split('.');
                    PropertyInfo propInfo = null;
                    object innerobj = item;
                    object outerobj = null;
                    // Every object along the path must be non-null here, because this walk has no
                    // check that stops on null.
                    foreach (string pname in pnames)
                    {
                        outerobj = innerobj;
                        propInfo = innerobj.GetType().GetProperty(pname);
                        name = pname;
                        innerobj = propInfo.GetValue(innerobj, null);
                    }

                    if (propInfo.PropertyType == typeof(DocBookFragment))
                    {
                        // Content of a non-describable item is stored straight on the property,
                        // without annotations; a reset region stores empty content.
                        if (!(item is IDescribable))
                        {
                            propInfo.SetValue(item, type == "reset" ? new DocBookFragment() : new DocBookFragment(node.ChildNodes), null);
                            continue;
                        }

                        // A one-segment path uses the item-level annotation. A deeper path uses
                        // one tied to the nested object and the item, as in DoBind.
                        if (outerobj == item)
                        {
                            SetAnnotatedContent(item as IDescribable, itemType, annotationMap, mAnnotations,
                                (AnnotationType)Enum.Parse(typeof(AnnotationType), name),
                                propInfo.GetValue(item, null) as DocBookFragment,
                                new DocBookFragment(node.ChildNodes), type);
                        }
                        else
                        {
                            SetAnnotatedContent(outerobj as IDescribable, source.GetTypeOfItem(outerobj as IDescribable), item as IDescribable, itemType, annotationMap, mAnnotations,
                                (AnnotationType)Enum.Parse(typeof(AnnotationType), name),
                                propInfo.GetValue(outerobj, null) as DocBookFragment,
                                new DocBookFragment(node.ChildNodes), type);
                        }
                    }
                    else
                    {

                        // Keyed the way GetAnnotatedText looks it up: itemType together with the
                        // owning object's name.
                        SetAnnotatedText(outerobj as IDescribable, itemType, annotationMap, mAnnotations,
                            (AnnotationType)Enum.Parse(typeof(AnnotationType), name),
                            propInfo.GetValue(outerobj, null) as string,
                            node.InnerText, type);
                    }
                }
                else if (role == "http://jaltetor.com/bind/enumerate" && href.StartsWith("property:"))
                {
                    string name = href.Substring(href.IndexOf(':') + 1);

                    // Recovers the index that Bind added. For Steps[2], bracket is 5, the
                    // substring between the brackets gives 2, and name becomes Steps. Without
                    // brackets, index stays 0 and the first element is used.
                    int index = 0;
                    int bracket = name.IndexOf('[');
                    if (bracket != -1)
                    {
                        index = Convert.ToInt32(name.Substring(bracket + 1, name.Length - bracket - 2));
                        name = name.Substring(0, bracket);
                    }

                    IEnumerable enumerable;
                    if (name == ".")
                    {
                        enumerable = item as IEnumerable;
                    }
                    else
                    {
                        PropertyInfo propInfo = item.GetType().GetProperty(name);
                        enumerable = propInfo.GetValue(item, null) as IEnumerable;
                    }

                    object objToBind = null;
                    int lastValue = 0;
                    // Excluded elements are skipped only for indexed hrefs, which matches Bind's
                    // counting. This finds the right element only if no Exclude flag changed since
                    // Bind. If the index passes the last element, objToBind stays null.
                    foreach (object o in enumerable)
                    {
                        if (bracket != -1)
                        {
                            PropertyInfo pInfo = o.GetType().GetProperty("Exclude");
                            bool exclude = pInfo != null && (bool)pInfo.GetValue(o, null);
                            if (exclude)
                            {
                                continue;
                            }
                        }

                        if (lastValue == index)
                        {
                            objToBind = o;
                            break;
                        }

                        lastValue++;
                    }

                    // Only edit fields are written back; display fields inside the clone are
                    // ignored.
                    XmlNodeList repeatNodeList = node.SelectNodes(".//*[@a:role = 'http://jaltetor.com/bind/edit' and @a:href]", nsmgr);
                    foreach (XmlNode repeatChildNode in repeatNodeList)
                    {
                        role = repeatChildNode.Attributes["a:role"].Value;
                        href = repeatChildNode.Attributes["a:href"].Value;
                        string type = repeatChildNode.Attributes["a:type"].Value;

                        if (role.StartsWith("http://jaltetor.com/bind/") && href.StartsWith("property:"))
                        {
                            name = href.Substring(href.IndexOf(':') + 1);
                            // A "." field, which is the element itself shown as text, is never
                            // written back.
                            if (name != ".")
                            {
                                PropertyInfo pInfo = objToBind.GetType().GetProperty(name);

                                AnnotationType annotationType = (AnnotationType)Enum.Parse(typeof(AnnotationType), name);
                                DocBookFragment defaultContent = pInfo.GetValue(objToBind, null) as
                                    DocBookFragment;
                                // A missing default is replaced by an empty fragment, so edited
                                // content that is still empty counts as unchanged.
                                if (defaultContent == null)
                                {
                                    defaultContent = new DocBookFragment();
                                }
                                if (defaultContent != null)
                                {
                                    // Branches the same way as DoBind, so each annotation is
                                    // written under the key it was read from.
                                    if (objToBind is Source)
                                    {
                                        Dictionary<string, Annotation> tmpAnnotationMap =
                                            Annotation.ListToDictionary((objToBind as Source).Annotations);
                                        SetAnnotatedContent(objToBind as IDescribable, "Sources", tmpAnnotationMap, (objToBind as Source).Annotations,
                                        annotationType, defaultContent, new DocBookFragment(repeatChildNode.ChildNodes), type);
                                    }
                                    else if (item.GetType() == typeof(Summary))
                                    {
                                        SetAnnotatedContent(objToBind as IDescribable, source.GetTypeOfItem(objToBind as IDescribable), annotationMap, mAnnotations,
                                            annotationType, defaultContent, new DocBookFragment(repeatChildNode.ChildNodes), type);
                                    }
                                    else
                                    {
                                        SetAnnotatedContent(objToBind as IDescribable, source.GetTypeOfItem(objToBind as IDescribable), item as IDescribable, itemType, annotationMap, mAnnotations,
                                            annotationType, defaultContent, new DocBookFragment(repeatChildNode.ChildNodes), type);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records one edited fragment for an object nested under a parent. The annotation combines
        /// both objects' types and names with the annotation type, and its key is used to find an
        /// existing entry.
        /// </summary>
        protected void SetAnnotatedContent(IDescribable item, string itemType, IDescribable parent, string parentType, Dictionary<string, Annotation> annotationMap,
            List<Annotation> annotations, AnnotationType annotationType, DocBookFragment defaultContent, DocBookFragment newContent, string bindType)
        {
            // A region the editor left unedited keeps what it had.
            if (bindType == "default")
            {
                return;
            }

            Annotation annotation = new Annotation(itemType, GetItemName(item), parentType, GetItemName(parent),
                annotationType);

            // Text equal to the default, or a reset, leaves no annotation behind, so the default
            // shows again on the next bind. A missing default counts as an empty fragment.
            if ((defaultContent == null && newContent.InnerXml.Length == 0) ||
                (defaultContent != null && newContent.InnerXml == defaultContent.InnerXml) || bindType == "reset")
            {
                // Removed from both the list passed in and the map, which keeps the two in step
                // for later elements.
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    annotations.Remove(annotationMap[annotation.Key]);
                    annotationMap.Remove(annotation.Key);
                }
            }
            else
            {
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    // An existing entry is reused and its content replaced, so this method never
                    // adds a second entry for one key.
                    annotation = annotationMap[annotation.Key];
                }
                else
                {
                    annotationMap.Add(annotation.Key, annotation);
                    annotations.Add(annotation);
                }

                // The check above compares InnerXml strings, so any change in whitespace or
                // attribute order counts as an edit and is stored.
                annotation.Xml = newContent;
            }
        }

        /// <summary>
        /// The item-level form: the annotation has no parent part, and otherwise it works like the
        /// overload above.
        /// </summary>
        protected void SetAnnotatedContent(IDescribable item, string itemType, Dictionary<string, Annotation> annotationMap,
            List<Annotation> annotations, AnnotationType annotationType, DocBookFragment defaultContent, DocBookFragment newContent, string bindType)
        {
            // A region the editor left unedited keeps what it had.
            if (bindType == "default")
            {
                return;
            }

            Annotation annotation = new Annotation(itemType, GetItemName(item), annotationType);

            if ((defaultContent == null && newContent.InnerXml.Length == 0) ||
                (defaultContent != null && newContent.InnerXml == defaultContent.InnerXml) || bindType == "reset")
            {
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    annotations.Remove(annotationMap[annotation.Key]);
                    annotationMap.Remove(annotation.Key);
                }
            }
            else
            {
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    annotation = annotationMap[annotation.Key];
                }
                else
                {
                    annotationMap.Add(annotation.Key, annotation);
                    annotations.Add(annotation);
                }

                annotation.Xml = newContent;
            }
        }

        /// <summary>
        /// The plain-text form of the item-level overload. It stores a string in Text instead of a
        /// fragment in Xml.
        /// </summary>
        protected void SetAnnotatedText(IDescribable item, string itemType, Dictionary<string, Annotation> annotationMap,
            List<Annotation> annotations, AnnotationType annotationType, string defaultContent, string newContent, string bindType)
        {
            // A region the editor left unedited keeps what it had.
            if (bindType == "default")
            {
                return;
            }

            Annotation annotation = new Annotation(itemType, GetItemName(item), annotationType);

            // Plain string equality with no special case for null: when the default is null, empty
            // edited text still counts as a change.
            if (newContent == defaultContent || bindType == "reset")
            {
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    annotations.Remove(annotationMap[annotation.Key]);
                    annotationMap.Remove(annotation.Key);
                }
            }
            else
            {
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    annotation = annotationMap[annotation.Key];
                }
                else
                {
                    annotationMap.Add(annotation.Key, annotation);
                    annotations.Add(annotation);
                }

                annotation.Text = newContent;
            }
        }

        /// <summary>
        /// Fills parentNode with the annotation for item under parent if one exists, otherwise with
        /// the default. An xlink type attribute records which was used, and Unbind reads it later.
        /// </summary>
        protected void GetAnnotatedContent(IDescribable item, string itemType, IDescribable parent, string parentType, Dictionary<string, Annotation> annotationMap,
            AnnotationType annotationType, DocBookFragment defaultContent,
            XmlNode parentNode)
        {
            DocBookFragment content = null;
            Annotation annotation = new Annotation(itemType, GetItemName(item), parentType, GetItemName(parent), annotationType);
            if (annotationMap.ContainsKey(annotation.Key))
            {
                annotation = annotationMap[annotation.Key];
                content = annotation.Xml;
                XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                xa.Value = "annotated";
                parentNode.Attributes.Append(xa);
            }
            else
            {
                content = defaultContent;
                XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                xa.Value = "default";
                parentNode.Attributes.Append(xa);
            }
            // Copied to a list first, because removing nodes from the live ChildNodes while
            // looping over it would skip some of them.
            foreach (XmlNode child in parentNode.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (child.NodeType != XmlNodeType.Attribute)
                {
                    parentNode.RemoveChild(child);
                }
            }
            if (content != null)
            {
                foreach (XmlNode node in content.Nodes)
                {
                    // Fragment nodes belong to another document, so deep imported copies are added
                    // and the stored fragment stays unchanged.
                    XmlNode n = parentNode.OwnerDocument.ImportNode(node, true);
                    parentNode.AppendChild(n);
                }
            }
        }

        /// <summary>
        /// Settings objects give an empty name, so their annotations don't depend on their Name.
        /// </summary>
        private static string GetItemName(IDescribable item)
        {
            if (item is ISettings)
            {
                return String.Empty;
            }
            else
            {
                return item.Name;
            }
        }

        /// <summary>
        /// Text counterpart of the fragment lookup. It uses the item-level key with no parent.
        /// </summary>
        protected void GetAnnotatedText(IDescribable item, string itemType, Dictionary<string, Annotation> annotationMap,
            AnnotationType annotationType, string defaultContent,
            XmlNode parentNode)
        {
            string content = null;
            Annotation annotation = new Annotation(itemType, GetItemName(item), annotationType);
            if (annotationMap.ContainsKey(annotation.Key))
            {
                annotation = annotationMap[annotation.Key];
                content = annotation.Text;
                XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                xa.Value = "annotated";
                parentNode.Attributes.Append(xa);
            }
            else
            {
                content = defaultContent;
                XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                xa.Value = "default";
                parentNode.Attributes.Append(xa);
            }
            foreach (XmlNode child in parentNode.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (child.NodeType != XmlNodeType.Attribute)
                {
                    parentNode.RemoveChild(child);
                }
            }
            // With no annotation and a null default, the element is left empty. InnerText escapes
            // markup, so the text is never parsed as XML.
            if (content != null)
            {
                parentNode.InnerText = content;
            }
        }

        /// <summary>
        /// Item-level fragment lookup for one-segment paths. A non-describable obj always shows the
        /// default and never touches annotationMap, so that map may be null in that case.
        /// </summary>
        protected void GetAnnotatedContent(object obj, string itemType, Dictionary<string, Annotation> annotationMap,
            AnnotationType annotationType, DocBookFragment defaultContent,
            XmlNode parentNode)
        {
            DocBookFragment content = defaultContent;
            IDescribable item = obj as IDescribable;
            if (item != null)
            {
                Annotation annotation = new Annotation(itemType, GetItemName(item), annotationType);
                if (annotationMap.ContainsKey(annotation.Key))
                {
                    annotation = annotationMap[annotation.Key];
                    content = annotation.Xml;
                    XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                    xa.Value = "annotated";
                    parentNode.Attributes.Append(xa);
                }
                else
                {
                    XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                    xa.Value = "default";
                    parentNode.Attributes.Append(xa);
                }
            }
            else
            {
                XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("type", "http://www.w3.org/1999/xlink");
                xa.Value = "default";
                parentNode.Attributes.Append(xa);
            }
            foreach (XmlNode child in parentNode.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (child.NodeType != XmlNodeType.Attribute)
                {
                    parentNode.RemoveChild(child);
                }
            }
            if (content != null)
            {
                foreach (XmlNode node in content.Nodes)
                {
                    XmlNode n = parentNode.OwnerDocument.ImportNode(node, true);
                    parentNode.AppendChild(n);
                }
            }
        }

        /// <summary>
        /// Loads the template from a resource in the assembly of the item's type, named after the
        /// type's namespace. For namespace X.Y, type Edit and style Plain, the name is
        /// X.Y.Templates.EditPlain.xml. If no such resource exists, the stream is null and the
        /// StreamReader constructor throws.
        /// </summary>
        public static Template GetTemplate(object item, List<Annotation> annotations, string templateType, string templateStyle, Project project)
        {
            Assembly a = item.GetType().Assembly;
            Stream stream = null;

            string templatePath = item.GetType().Namespace + ".Templates." + templateType + templateStyle + ".xml";
            stream = a.GetManifestResourceStream(templatePath);

            StreamReader sr = new StreamReader(stream);
            string xml = sr.ReadToEnd();
            
            stream.Close();
            sr.Close();

            return new Template(annotations, xml, project);
        }
    }
}
