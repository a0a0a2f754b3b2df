/*
 * Holds the documentable parts of an XML schema: its elements, attributes, complex types and
 * simple types with their enumeration values, plus the namespaces and prefixes the schema uses. It
 * implements the generic source operations over these. Callers fill the four item lists and the
 * namespace tables, the latter through MapNamespaces and the protected helpers that derived
 * readers call. ApplyFilters then sets each item's Exclude flag and the per-category ExcludeAll
 * shortcuts, which ValidItem and ValidQualifiedItem read afterwards. WriteAnnotationsToXml merges
 * every item with its stored annotations through the ApplyAnnotations overloads and writes the
 * result. MinimizeAnnotations and GetMismatchedAnnotations prune stored annotations or report
 * those that no longer match the item lists.
 */
namespace Jaltetor.TechWriter.Schema {
    #region Using directives.
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;
    using Jaltetor.TechWriter.Common;
    #endregion
    /// <summary>
    /// Defines an XML schema (XSD), possibly including
    /// multiple namespaces.
    /// </summary>
    /// <seealso cref="Jaltetor.TechWriter.Common.ISource"/>
    /// <seealso cref="Jaltetor.TechWriter.Common.Source"/>
    public abstract class SchemaSource: Source {
        #region Items categories.
        /// <summary>
        /// These category strings are the values stored in annotations' ItemType and ParentType and
        /// in filters' ItemType, and they are the labels of every switch below. Renaming one stops
        /// existing annotations and filters from matching, and changes the topic references built
        /// from the category name.
        /// </summary>
        public const string ElementItems = "Elements";
        public const string ComplexTypeItems = "Complex Types";
        public const string SimpleTypeItems = "Simple Types";
        public const string AttributeItems = "Attributes";
        public const string EnumerationItems = "Enumeration Values";
        #endregion
        /// <summary>
        /// Also returned as Location.
        /// </summary>
        private string mSchemaPath;
        /// <summary>
        /// ValidItem and ValidQualifiedItem read this object's Namespace without checking for null,
        /// so it must be set before either is called; GenerateTopicReference(string) does check and
        /// falls back to Name.
        /// </summary>
        private SchemaNamespace mTargetNamespace;
        private List<SchemaElement> mElements;
        private List<SchemaAttribute> mAttributes;
        private List<SchemaComplexType> mComplexTypes;
        private List<SchemaSimpleType> mSimpleTypes;
        /// <summary>
        /// Replaced wholesale by MapNamespaces and appended to by AddNamespace and AddPrefix, so it
        /// keeps the same entries as mNamespaceMap.
        /// </summary>
        protected List<SchemaNamespace> mNamespaces;
        /// <summary>
        /// Keyed by namespace URL; every namespace added through the methods below is also placed
        /// here, which is what lets FindPrefix and AddNamespace skip URLs they already know.
        /// </summary>
        private Dictionary<string, SchemaNamespace> mNamespaceMap;
        /// <summary>
        /// Keyed by prefix; only AddPrefix (through ValidatePrefix) and MapNamespaces write to it,
        /// so namespaces added by AddNamespace have no entry here.
        /// </summary>
        private Dictionary<string, SchemaNamespace> mPrefixMap;
        /// <summary>
        /// The ExcludeAll flags are cached results computed by ApplyFilters; they are XmlIgnore'd
        /// below, so they are recomputed rather than restored after deserialization.
        /// </summary>
        private bool mExcludeAllElements;
        private bool mExcludeAllAttributes;
        private bool mExcludeAllComplexTypes;
        private bool mExcludeAllSimpleTypes;
        private bool mExcludeAllNamespaces;
        /// <summary>
        /// Starts as an empty fragment in the constructor rather than null, and
        /// WriteAnnotationsToXml uses it as the fallback source description.
        /// </summary>
        private DocBookFragment mDescription;
        /// <summary>
        /// Null means Title is derived from Name; assigning null restores that derived value.
        /// </summary>
        private string mTitle;
        public SchemaNamespace TargetNamespace {
            get {
                return mTargetNamespace;
            }
            set {
                mTargetNamespace = value;
            }
        } // TargetNamespace
        /// <summary>
        /// Fixed family name shared by every schema source, whatever derived class reads it.
        /// </summary>
        public override string SourceFamily {
            get {
                return "Schema";
            }
        } // SourceFamily
        /// <summary>
        /// Not serialized because ApplyFilters derives it from Filters; a value set here is
        /// overwritten by the next ApplyFilters call.
        /// </summary>
        [XmlIgnore()]
        public bool ExcludeAllElements {
            get {
                return mExcludeAllElements;
            }
            set {
                mExcludeAllElements = value;
            }
        } // ExcludeAllElements
        [XmlIgnore()]
        public bool ExcludeAllAttributes {
            get {
                return mExcludeAllAttributes;
            }
            set {
                mExcludeAllAttributes = value;
            }
        } // ExcludeAllAttributes
        [XmlIgnore()]
        public bool ExcludeAllComplexTypes {
            get {
                return mExcludeAllComplexTypes;
            }
            set {
                mExcludeAllComplexTypes = value;
            }
        } // ExcludeAllComplexTypes
        [XmlIgnore()]
        public bool ExcludeAllSimpleTypes {
            get {
                return mExcludeAllSimpleTypes;
            }
            set {
                mExcludeAllSimpleTypes = value;
            }
        } // ExcludeAllSimpleTypes
        [XmlIgnore()]
        public bool ExcludeAllNamespaces {
            get {
                return mExcludeAllNamespaces;
            }
            set {
                mExcludeAllNamespaces = value;
            }
        } // ExcludeAllNamespaces
        /// <summary>
        /// XmlElement on a list serializes each item as a repeated Element child directly inside
        /// the source, with no wrapping collection element; the other three lists follow the same
        /// pattern.
        /// </summary>
        [XmlElement(typeof(SchemaElement), ElementName = "Element")]
        public List<SchemaElement> Elements {
            get {
                return mElements;
            }
            set {
                mElements = value;
            }
        } // Elements
        [XmlElement(typeof(SchemaAttribute), ElementName = "Attribute")]
        public List<SchemaAttribute> Attributes {
            get {
                return mAttributes;
            }
            set {
                mAttributes = value;
            }
        } // Attributes
        [XmlElement(typeof(SchemaComplexType), ElementName = "ComplexType")]
        public List<SchemaComplexType> ComplexTypes {
            get {
                return mComplexTypes;
            }
            set {
                mComplexTypes = value;
            }
        } // ComplexTypes
        [XmlElement(typeof(SchemaSimpleType), ElementName = "SimpleType")]
        public List<SchemaSimpleType> SimpleTypes {
            get {
                return mSimpleTypes;
            }
            set {
                mSimpleTypes = value;
            }
        } // SimpleTypes
        /// <summary>
        /// Gets or sets the name of the file containing the schema.
        /// </summary>
        /// <value>A valid filename.</value>
        public string SchemaPath {
            get {
                return mSchemaPath;
            }
            set {
                mSchemaPath = value;
            }
        } // SchemaPath
        /// <summary>
        /// With no explicit title, a source named orders reports "orders XML Schema"; once a title
        /// is set, that text is returned unchanged.
        /// </summary>
        public override string Title {
            get {
                if (mTitle == null) {
                    return Name + " XML Schema";
                } else {
                    return mTitle;
                }
            }
            set {
                mTitle = value;
            }
        } // Title
        public override DocBookFragment Description {
            get {
                return mDescription;
            }
            set {
                mDescription = value;
            }
        } // Description
        /// <summary>
        /// The schema file path doubles as the location reported for this source; there is no
        /// separate setter.
        /// </summary>
        public override string Location {
            get {
                return mSchemaPath;
            }
        } // Location

        /// <summary>
        /// Initializes a new instance of a SchemaSource.
        /// </summary>
        public SchemaSource() {
            // All four item lists start empty, so ApplyFilters, GetTopLevelItemTypes and the
            // annotation methods can iterate a freshly built source.
            mElements = new List<SchemaElement>();
            mAttributes = new List<SchemaAttribute>();
            mComplexTypes = new List<SchemaComplexType>();
            mSimpleTypes = new List<SchemaSimpleType>();
            mDescription = new DocBookFragment();
            // Create an initial empty dictionary for namespaces
            // so mNamespaceMap is initialized
            // when code tries to use it later.
            mNamespaceMap = new Dictionary<string, SchemaNamespace>();
            // Create the namespace list and the dictionary for prefixes.
            mNamespaces = new List<SchemaNamespace>();
            // Both namespace dictionaries exist from construction on, so FindPrefix, AddNamespace
            // and AddPrefix work even if MapNamespaces is never called.
            mPrefixMap = new Dictionary<string, SchemaNamespace>();
        } // SchemaSource

        /// <summary>
        /// Returns a map of text keys and corresponding language strings
        /// for formatting DocBook output in a given language, optionally
        /// with customized text from an XML file.
        /// </summary>
        /// <param name="customFile">An optional XML file containing 
        /// replacement text for some strings.</param>
        /// <returns>A dictionary mapping text entity names to text strings.
        /// </returns>
        public static SortedDictionary<string, string> GetLanguageText(string customFile) {
            // Loads the built-in text table embedded in this assembly, then lets the custom file
            // overlay it. The resource name must match the embedded file's full manifest name, and
            // GetManifestResourceStream returns null when no resource has that name.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stream = null;
            try {
                // The finally block closes the stream only when one was obtained, so a missing
                // resource does not cause a second failure there.
                stream = assembly.GetManifestResourceStream("Jaltetor.TechWriter.Schema.DefaultLanguageText.xml");
                SortedDictionary<string, string> map = Content.LoadTextMap(stream);
                // The stream is closed by the finally block after this return, so LoadTextMap must
                // have finished reading it by the time it returns.
                return Content.LoadCustomTextMap(map, customFile);
            }
            finally {
                if (stream != null) {
                    stream.Close();
                }
            }
        } // GetLanguageText

        /// <summary>
        /// Writes annotations for this source into an XML stream.
        /// </summary>
        /// <param name="project">The project settings.</param>
        /// <param name="writer">A stream to write annotations into.</param>
        /// <param name="commentModel">The model to use for prioritizing
        /// summary and remarks comments.</param>
        public override void WriteAnnotationsToXml(ISettings project, XmlWriter writer, CommentModel commentModel) {
            // The project's Language value is what is passed as the custom text file to overlay on
            // the built-in table. Every lang key used below must exist in the resulting map,
            // because a SortedDictionary indexer throws for a missing key.
            SortedDictionary<string, string> lang = GetLanguageText(project.Language);
            // Lookups below go through Annotation.Key, so only one annotation per key takes part.
            Dictionary<string, Annotation> annotationMap = Annotation.ListToDictionary(Annotations);
            Summary defaultSummary = new Summary(String.Empty, null, this.Name, null);
            // The source's own description is the fallback, as an item's own is for the items
            // below, so an import does not replace it with nothing.
            defaultSummary.Description = this.Description;
            // A single block is reused for the source and all four category headers; its Summary
            // is overwritten before each FormatToXml call, and Remarks is never set on it.
            CommentBlock block = new CommentBlock();
            IDescribable item = null;
            // Output shape: one Source element holding an unnamed Annotation for the source, then
            // for each category an unnamed header Annotation followed by one named Annotation per
            // item. Categories come in this order: elements, attributes, simple types, complex
            // types.
            writer.WriteStartElement("Source");
            writer.WriteAttributeString("name", this.Name);
            writer.WriteStartElement("Annotation");
            writer.WriteAttributeString("type", SourceItems);
            // The title is the language text formatted with the source name as {0}. For instance,
            // a text of "{0} Schema" with Name orders gives "orders Schema", unless a Title
            // annotation for the source overrides it.
            item = ApplyAnnotations(defaultSummary, SourceItems, annotationMap, string.Format(lang["SchemaTitle"], Name));
            writer.WriteAttributeString("title", item.Title);
            block.Summary = item.Description;
            block.FormatToXml(commentModel, false, writer);
            writer.WriteEndElement(); // Annotation
            // From here on the summary has an empty name and no description. The same object
            // stands in for all four category headers, which are keyed by category type alone.
            defaultSummary = new Summary(String.Empty, null, String.Empty, null);
            writer.WriteStartElement("Annotation");
            writer.WriteAttributeString("type", ElementItems);
            item = ApplyAnnotations(defaultSummary, ElementItems, annotationMap, string.Format(lang["ElementsTitle"], Name));
            writer.WriteAttributeString("title", item.Title);
            block.Summary = item.Description;
            block.FormatToXml(commentModel, false, writer);
            writer.WriteEndElement(); // Annotation
            // Each element is merged with its annotations first. Only elements whose merged
            // Description is non-null get an Annotation node, so an element with remarks or an
            // example but no description is left out entirely.
            foreach (SchemaElement element in Elements) {
                SchemaElement elementItem = ApplyAnnotations(element, annotationMap, string.Format(lang["ElementTitle"], element.Name));
                if (elementItem.Description != null) {
                    writer.WriteStartElement("Annotation");
                    writer.WriteAttributeString("type", ElementItems);
                    writer.WriteAttributeString("name", elementItem.Name);
                    writer.WriteAttributeString("title", elementItem.Title);
                    // With summaryOnly false this writes remarks, enumeration value descriptions
                    // and the example as well as the summary.
                    FormatCommentsToXml(elementItem, commentModel, false, writer);
                    writer.WriteEndElement();
                }
            }
            // Same header-then-items pattern as for elements, but attribute items carry no
            // example.
            writer.WriteStartElement("Annotation");
            writer.WriteAttributeString("type", AttributeItems);
            item = ApplyAnnotations(defaultSummary, AttributeItems, annotationMap, string.Format(lang["AttributesTitle"], Name));
            writer.WriteAttributeString("title", item.Title);
            block.Summary = item.Description;
            block.FormatToXml(commentModel, false, writer);
            writer.WriteEndElement(); // Annotation
            foreach (SchemaAttribute attr in Attributes) {
                SchemaAttribute attributeItem = ApplyAnnotations(attr, annotationMap, string.Format(lang["AttributeTitle"], attr.Name));
                if (attributeItem.Description != null) {
                    writer.WriteStartElement("Annotation");
                    writer.WriteAttributeString("type", AttributeItems);
                    writer.WriteAttributeString("name", attributeItem.Name);
                    writer.WriteAttributeString("title", attributeItem.Title);
                    FormatCommentsToXml(attributeItem, commentModel, false, writer);
                    writer.WriteEndElement();
                }
            }
            // Simple types are written before complex types, which is the reverse of the order
            // GetTopLevelItemTypes reports.
            writer.WriteStartElement("Annotation");
            writer.WriteAttributeString("type", SimpleTypeItems);
            item = ApplyAnnotations(defaultSummary, SimpleTypeItems, annotationMap, string.Format(lang["SimpleTypesTitle"], Name));
            writer.WriteAttributeString("title", item.Title);
            block.Summary = item.Description;
            block.FormatToXml(commentModel, false, writer);
            writer.WriteEndElement(); // Annotation
            foreach (SchemaSimpleType type in SimpleTypes) {
                SchemaSimpleType simpleTypeItem = ApplyAnnotations(type, annotationMap, string.Format(lang["SimpleTypeTitle"], type.Name));
                if (simpleTypeItem.Description != null) {
                    writer.WriteStartElement("Annotation");
                    writer.WriteAttributeString("type", SimpleTypeItems);
                    writer.WriteAttributeString("name", simpleTypeItem.Name);
                    writer.WriteAttributeString("title", simpleTypeItem.Title);
                    FormatCommentsToXml(simpleTypeItem, commentModel, false, writer);
                    writer.WriteEndElement();
                }
            }
            // Complex types have no enumeration values, so their items carry only summary and
            // remarks.
            writer.WriteStartElement("Annotation");
            writer.WriteAttributeString("type", ComplexTypeItems);
            item = ApplyAnnotations(defaultSummary, ComplexTypeItems, annotationMap, string.Format(lang["ComplexTypesTitle"], Name));
            writer.WriteAttributeString("title", item.Title);
            block.Summary = item.Description;
            block.FormatToXml(commentModel, false, writer);
            writer.WriteEndElement(); // Annotation
            foreach (SchemaComplexType type in ComplexTypes) {
                SchemaComplexType complexTypeItem = ApplyAnnotations(type, annotationMap, string.Format(lang["ComplexTypeTitle"], type.Name));
                if (complexTypeItem.Description != null) {
                    writer.WriteStartElement("Annotation");
                    writer.WriteAttributeString("type", ComplexTypeItems);
                    writer.WriteAttributeString("name", complexTypeItem.Name);
                    writer.WriteAttributeString("title", complexTypeItem.Title);
                    FormatCommentsToXml(complexTypeItem, commentModel, false, writer);
                    writer.WriteEndElement();
                }
            }
            // Closes the Source element. Flush pushes everything buffered to the underlying output
            // before the caller continues with the writer.
            writer.WriteEndElement(); // Source
            writer.Flush();
        } // WriteAnnotationsToXml

        /// <summary>
        /// Removes extra annotations from this source.
        /// </summary>
        /// <remarks>
        /// For any annotation where the text or XML is the same as
        /// that of the item itself, remove the annotation.
        /// </remarks>
        public override void MinimizeAnnotations() {
            // Name-keyed maps make each annotation's item lookup a dictionary hit instead of a
            // list scan.
            Dictionary<string, SchemaElement> elementMap = SchemaElement.ListToDictionary(Elements);
            Dictionary<string, SchemaAttribute> attributeMap = SchemaAttribute.ListToDictionary(Attributes);
            Dictionary<string, SchemaComplexType> complexTypeMap = SchemaComplexType.ListToDictionary(ComplexTypes);
            Dictionary<string, SchemaSimpleType> simpleTypeMap = SchemaSimpleType.ListToDictionary(SimpleTypes);
            // The loop walks backwards so that RemoveAt(i) shifts only entries already visited.
            // For instance, removing index 3 of 5 moves only index 4, which has already been
            // checked.
            for (int i = Annotations.Count - 1; i >= 0; --i) {
                Annotation annotation = Annotations[i];
                switch (annotation.ItemType) {
                    // Source-level annotations are pruned only when they name this source; ones
                    // naming some other source name are kept untouched.
                    case SourceItems: {
                        if (annotation.ItemName == this.Name) {
                            switch (annotation.AnnotationType) {
                                case AnnotationType.Title: {
                                    // Compared against the Title property, so an annotation whose
                                    // text equals the derived "Name XML Schema" fallback also
                                    // counts as redundant and is removed.
                                    if (IsTextEqual(annotation.Text, this.Title)) {
                                        Annotations.RemoveAt(i);
                                    }
                                    break;
                                }
                                case AnnotationType.Description: {
                                    if (IsXmlEqual(annotation.Xml, this.Description)) {
                                        Annotations.RemoveAt(i);
                                    }
                                    break;
                                }
                                case AnnotationType.Remarks: {
                                    if (IsXmlEqual(annotation.Xml, this.Remarks)) {
                                        Annotations.RemoveAt(i);
                                    }
                                    break;
                                }
                                // Any other annotation type, such as Example, is removed for the
                                // source whatever its content, since the source only carries
                                // title, description and remarks.
                                default: {
                                    Annotations.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                    // A named annotation is pruned only if its element still exists; one naming an
                    // unknown element stays in the list, where GetMismatchedAnnotations will
                    // report it.
                    case ElementItems: {
                        if (annotation.ItemName != null && annotation.ItemName.Length > 0) {
                            if (elementMap.ContainsKey(annotation.ItemName)) {
                                SchemaElement element = elementMap[annotation.ItemName];
                                switch (annotation.AnnotationType) {
                                    case AnnotationType.Title: {
                                        if (IsTextEqual(annotation.Text, element.Title)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Description: {
                                        if (IsXmlEqual(annotation.Xml, element.Description)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Remarks: {
                                        if (IsXmlEqual(annotation.Xml, element.Remarks)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    // Elements are the only category with an Example case; for the
                                    // other categories an Example annotation falls to the default
                                    // branch and is removed.
                                    case AnnotationType.Example: {
                                        if (IsXmlEqual(annotation.Xml, element.Example)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    // An annotation type that an element does not carry is dropped
                                    // outright.
                                    default: {
                                        Annotations.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        } else {
                            // Annotations with no item name are category headers. Since && binds
                            // tighter than ||, this removes every type except Description and
                            // Title, and it removes a Description only when IsXmlEqual finds it
                            // equal to null. Header titles are always kept; for example, an
                            // unnamed Remarks is removed while an unnamed Title stays.
                            if (annotation.AnnotationType != AnnotationType.Description && annotation.AnnotationType != AnnotationType.Title ||
                                annotation.AnnotationType == AnnotationType.Description && IsXmlEqual(annotation.Xml, null)) {
                                Annotations.RemoveAt(i);
                            }
                        }
                        break;
                    }
                    // Same rules as elements, minus the Example case.
                    case AttributeItems: {
                        if (annotation.ItemName != null && annotation.ItemName.Length > 0) {
                            if (attributeMap.ContainsKey(annotation.ItemName)) {
                                SchemaAttribute attribute = attributeMap[annotation.ItemName];
                                switch (annotation.AnnotationType) {
                                    case AnnotationType.Title: {
                                        if (IsTextEqual(annotation.Text, attribute.Title)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Description: {
                                        if (IsXmlEqual(annotation.Xml, attribute.Description)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Remarks: {
                                        if (IsXmlEqual(annotation.Xml, attribute.Remarks)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    default: {
                                        Annotations.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        } else {
                            if (annotation.AnnotationType != AnnotationType.Description && annotation.AnnotationType != AnnotationType.Title ||
                                annotation.AnnotationType == AnnotationType.Description && IsXmlEqual(annotation.Xml, null)) {
                                Annotations.RemoveAt(i);
                            }
                        }
                        break;
                    }
                    // Same rules as attributes: title, description and remarks are compared, and
                    // anything else is removed.
                    case ComplexTypeItems: {
                        if (annotation.ItemName != null && annotation.ItemName.Length > 0) {
                            if (complexTypeMap.ContainsKey(annotation.ItemName)) {
                                SchemaComplexType complexType = complexTypeMap[annotation.ItemName];
                                switch (annotation.AnnotationType) {
                                    case AnnotationType.Title: {
                                        if (IsTextEqual(annotation.Text, complexType.Title)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Description: {
                                        if (IsXmlEqual(annotation.Xml, complexType.Description)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Remarks: {
                                        if (IsXmlEqual(annotation.Xml, complexType.Remarks)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    default: {
                                        Annotations.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        } else {
                            if (annotation.AnnotationType != AnnotationType.Description && annotation.AnnotationType != AnnotationType.Title ||
                                annotation.AnnotationType == AnnotationType.Description && IsXmlEqual(annotation.Xml, null)) {
                                Annotations.RemoveAt(i);
                            }
                        }
                        break;
                    }
                    // Same rules again; a simple type's enumeration values are handled under
                    // EnumerationItems, not here.
                    case SimpleTypeItems: {
                        if (annotation.ItemName != null && annotation.ItemName.Length > 0) {
                            if (simpleTypeMap.ContainsKey(annotation.ItemName)) {
                                SchemaSimpleType simpleType = simpleTypeMap[annotation.ItemName];
                                switch (annotation.AnnotationType) {
                                    case AnnotationType.Title: {
                                        if (IsTextEqual(annotation.Text, simpleType.Title)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Description: {
                                        if (IsXmlEqual(annotation.Xml, simpleType.Description)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    case AnnotationType.Remarks: {
                                        if (IsXmlEqual(annotation.Xml, simpleType.Remarks)) {
                                            Annotations.RemoveAt(i);
                                        }
                                        break;
                                    }
                                    default: {
                                        Annotations.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        } else {
                            if (annotation.AnnotationType != AnnotationType.Description && annotation.AnnotationType != AnnotationType.Title ||
                                annotation.AnnotationType == AnnotationType.Description && IsXmlEqual(annotation.Xml, null)) {
                                Annotations.RemoveAt(i);
                            }
                        }
                        break;
                    }
                    // Enumeration value annotations are located through their parent: ParentType
                    // picks the category and ParentName the item whose Enumerations hold the
                    // value. An annotation whose parent or value cannot be found is kept.
                    case EnumerationItems: {
                        if (annotation.ParentType == SimpleTypeItems) {
                            if (simpleTypeMap.ContainsKey(annotation.ParentName)) {
                                // The value map is rebuilt for every enumeration annotation, so
                                // the cost grows with the parent's number of values each time.
                                Dictionary<string, SchemaEnumeration> enumMap = SchemaEnumeration.ListToDictionary(simpleTypeMap[annotation.ParentName].Enumerations);
                                if (enumMap.ContainsKey(annotation.ItemName)) {
                                    SchemaEnumeration enumeration = enumMap[annotation.ItemName];
                                    switch (annotation.AnnotationType) {
                                        // Only a description can be annotated on an enumeration
                                        // value; any other type is removed once the value is
                                        // found.
                                        case AnnotationType.Description: {
                                            if (IsXmlEqual(annotation.Xml, enumeration.Description)) {
                                                Annotations.RemoveAt(i);
                                            }
                                            break;
                                        }
                                        default: {
                                            Annotations.RemoveAt(i);
                                            break;
                                        }
                                    }
                                }
                            }
                        } else {
                            // Attribute parents: the same lookup and pruning as for simple types.
                            if (annotation.ParentType == AttributeItems) {
                                if (attributeMap.ContainsKey(annotation.ParentName)) {
                                    Dictionary<string, SchemaEnumeration> enumMap = SchemaEnumeration.ListToDictionary(attributeMap[annotation.ParentName].Enumerations);
                                    if (enumMap.ContainsKey(annotation.ItemName)) {
                                        SchemaEnumeration enumeration = enumMap[annotation.ItemName];
                                        switch (annotation.AnnotationType) {
                                            case AnnotationType.Description: {
                                                if (IsXmlEqual(annotation.Xml, enumeration.Description)) {
                                                    Annotations.RemoveAt(i);
                                                }
                                                break;
                                            }
                                            default: {
                                                Annotations.RemoveAt(i);
                                                break;
                                            }
                                        }
                                    }
                                }
                            } else {
                                // Element parents. A ParentType outside these three categories
                                // matches no branch, so such annotations are never removed here.
                                if (annotation.ParentType == ElementItems) {
                                    if (elementMap.ContainsKey(annotation.ParentName)) {
                                        Dictionary<string, SchemaEnumeration> enumMap = SchemaEnumeration.ListToDictionary(elementMap[annotation.ParentName].Enumerations);
                                        if (enumMap.ContainsKey(annotation.ItemName)) {
                                            SchemaEnumeration enumeration = enumMap[annotation.ItemName];
                                            switch (annotation.AnnotationType) {
                                                case AnnotationType.Description: {
                                                    if (IsXmlEqual(annotation.Xml, enumeration.Description)) {
                                                        Annotations.RemoveAt(i);
                                                    }
                                                    break;
                                                }
                                                default: {
                                                    Annotations.RemoveAt(i);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        break;
                    }
                }
            }
        } // MinimizeAnnotations

        /// <summary>
        /// Collects annotations that name an item, or an enumeration value, that this schema no
        /// longer has. Annotations with an empty or null ItemName, and source-level annotations,
        /// are never reported. The list is only read here, so a foreach is enough.
        /// </summary>
        public override List<Annotation> GetMismatchedAnnotations() {
            Dictionary<string, SchemaElement> elementMap = SchemaElement.ListToDictionary(Elements);
            Dictionary<string, SchemaAttribute> attributeMap = SchemaAttribute.ListToDictionary(Attributes);
            Dictionary<string, SchemaComplexType> complexTypeMap = SchemaComplexType.ListToDictionary(ComplexTypes);
            Dictionary<string, SchemaSimpleType> simpleTypeMap = SchemaSimpleType.ListToDictionary(SimpleTypes);
            List<Annotation> results = new List<Annotation>();
            foreach (Annotation annotation in Annotations) {
                if (annotation.ItemName != null && annotation.ItemName.Length > 0) {
                    switch (annotation.ItemType) {
                        case ElementItems: {
                            if (!elementMap.ContainsKey(annotation.ItemName)) {
                                results.Add(annotation);
                            }
                            break;
                        }
                        case AttributeItems: {
                            if (!attributeMap.ContainsKey(annotation.ItemName)) {
                                results.Add(annotation);
                            }
                            break;
                        }
                        case ComplexTypeItems: {
                            if (!complexTypeMap.ContainsKey(annotation.ItemName)) {
                                results.Add(annotation);
                            }
                            break;
                        }
                        case SimpleTypeItems: {
                            if (!simpleTypeMap.ContainsKey(annotation.ItemName)) {
                                results.Add(annotation);
                            }
                            break;
                        }
                        // An enumeration annotation is reported when its parent is missing, or
                        // when the parent exists but has no value of that name. If ParentType is
                        // not Elements, Attributes or Simple Types, enums stays null and the
                        // annotation is not reported.
                        case EnumerationItems: {
                            List<SchemaEnumeration> enums = null;
                            switch (annotation.ParentType) {
                                case ElementItems: {
                                    if (!elementMap.ContainsKey(annotation.ParentName)) {
                                        results.Add(annotation);
                                    } else {
                                        enums = elementMap[annotation.ParentName].Enumerations;
                                    }
                                    break;
                                }
                                case AttributeItems: {
                                    if (!attributeMap.ContainsKey(annotation.ParentName)) {
                                        results.Add(annotation);
                                    } else {
                                        enums = attributeMap[annotation.ParentName].Enumerations;
                                    }
                                    break;
                                }
                                case SimpleTypeItems: {
                                    if (!simpleTypeMap.ContainsKey(annotation.ParentName)) {
                                        results.Add(annotation);
                                    } else {
                                        enums = simpleTypeMap[annotation.ParentName].Enumerations;
                                    }
                                    break;
                                }
                            }
                            if (enums != null) {
                                bool found = false;
                                // A linear search by Name, unlike MinimizeAnnotations, which
                                // builds a dictionary of values.
                                foreach (SchemaEnumeration enumeration in enums) {
                                    if (enumeration.Name == annotation.ItemName) {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found) {
                                    results.Add(annotation);
                                }
                            }
                            break;
                        }
                    }
                }
            }
            return results;
        } // GetMismatchedAnnotations

        /// <summary>
        /// Lists only categories that have at least one item, in the order elements, attributes,
        /// complex types, simple types; an empty schema yields an empty list.
        /// </summary>
        public override List<string> GetTopLevelItemTypes() {
            List<string> results = new List<string>();
            if (this.Elements.Count > 0) {
                results.Add(ElementItems);
            }
            if (this.Attributes.Count > 0) {
                results.Add(AttributeItems);
            }
            if (this.ComplexTypes.Count > 0) {
                results.Add(ComplexTypeItems);
            }
            if (this.SimpleTypes.Count > 0) {
                results.Add(SimpleTypeItems);
            }
            return results;
        } // GetTopLevelItemTypes

        /// <summary>
        /// A name equal to the target namespace URL stands for the whole category. It is turned
        /// into null through the ref parameter, so the caller sees the change. A null name answers
        /// from the cached ExcludeAll flag, so ApplyFilters must have run first.
        /// </summary>
        public override bool ValidQualifiedItem(ref string itemName, ref string itemType) {
            if (itemName == TargetNamespace.Namespace) {
                itemName = null;
            }
            switch (itemType) {
                case ElementItems: {
                    if (itemName == null) {
                        return !ExcludeAllElements;
                    } else {
                        // Only the qualified name is compared here, and the first item with that
                        // name decides the result.
                        foreach (SchemaElement item in Elements) {
                            if (item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
                case AttributeItems: {
                    if (itemName == null) {
                        return !ExcludeAllAttributes;
                    } else {
                        foreach (SchemaAttribute item in Attributes) {
                            if (item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
                case ComplexTypeItems: {
                    if (itemName == null) {
                        return !ExcludeAllComplexTypes;
                    } else {
                        foreach (SchemaComplexType item in ComplexTypes) {
                            if (item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
                case SimpleTypeItems: {
                    if (itemName == null) {
                        return !ExcludeAllSimpleTypes;
                    } else {
                        foreach (SchemaSimpleType item in SimpleTypes) {
                            if (item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
            }
            // Reached for an unknown name, an unknown category, or the Enumeration Values
            // category, which has no case above.
            return false;
        } // ValidQualifiedItem

        /// <summary>
        /// Behaves like ValidQualifiedItem, but an item also matches on its unqualified Name, so
        /// either spelling of the name finds it.
        /// </summary>
        public override bool ValidItem(ref string itemName, ref string itemType) {
            if (itemName == TargetNamespace.Namespace) {
                itemName = null;
            }
            switch (itemType) {
                case ElementItems: {
                    if (itemName == null) {
                        return !ExcludeAllElements;
                    } else {
                        foreach (SchemaElement item in Elements) {
                            if (item.Name == itemName || item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
                case AttributeItems: {
                    if (itemName == null) {
                        return !ExcludeAllAttributes;
                    } else {
                        foreach (SchemaAttribute item in Attributes) {
                            if (item.Name == itemName || item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
                case ComplexTypeItems: {
                    if (itemName == null) {
                        return !ExcludeAllComplexTypes;
                    } else {
                        foreach (SchemaComplexType item in ComplexTypes) {
                            if (item.Name == itemName || item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
                case SimpleTypeItems: {
                    if (itemName == null) {
                        return !ExcludeAllSimpleTypes;
                    } else {
                        foreach (SchemaSimpleType item in SimpleTypes) {
                            if (item.Name == itemName || item.QualifiedName == itemName) {
                                return !item.Exclude;
                            }
                        }
                    }
                    break;
                }
            }
            return false;
        } // ValidItem

        /// <summary>
        /// Singular display labels for the category strings; any other value, including null,
        /// throws.
        /// </summary>
        public override string GetItemTypeLabel(string itemType) {
            switch (itemType) {
                case ElementItems: {
                    return "Element";
                }
                case AttributeItems: {
                    return "Attribute";
                }
                case ComplexTypeItems: {
                    return "Complex Type";
                }
                case SimpleTypeItems: {
                    return "Simple Type";
                }
                case EnumerationItems: {
                    return "Enumeration Value";
                }
                default: {
                    throw new ArgumentException("Invalid item type", "itemType");
                }
            }
        } // GetItemTypeLabel

        /// <summary>
        /// Maps an item back to its category by runtime type; the first cast that succeeds wins,
        /// and an item of any other type throws.
        /// </summary>
        public override string GetTypeOfItem(IDescribable item) {
            SchemaElement element = item as SchemaElement;
            if (element != null) {
                return ElementItems;
            }
            SchemaAttribute attribute = item as SchemaAttribute;
            if (attribute != null) {
                return AttributeItems;
            }
            SchemaComplexType complexType = item as SchemaComplexType;
            if (complexType != null) {
                return ComplexTypeItems;
            }
            SchemaSimpleType simpleType = item as SchemaSimpleType;
            if (simpleType != null) {
                return SimpleTypeItems;
            }
            SchemaEnumeration enumeration = item as SchemaEnumeration;
            if (enumeration != null) {
                return EnumerationItems;
            }
            throw new ArgumentException("Invalid item", "item");
        } // GetTypeOfItem

        /// <summary>
        /// Each call returns a new list copied through ToArray, so adding or removing entries in it
        /// leaves this source's lists as they were; the items themselves are not copied.
        /// </summary>
        public override List<IDescribable> GetTopLevelItems(string itemType) {
            switch (itemType) {
                case ElementItems: {
                    return new List<IDescribable>(Elements.ToArray());
                }
                case AttributeItems: {
                    return new List<IDescribable>(Attributes.ToArray());
                }
                case ComplexTypeItems: {
                    return new List<IDescribable>(ComplexTypes.ToArray());
                }
                case SimpleTypeItems: {
                    return new List<IDescribable>(SimpleTypes.ToArray());
                }
                default: {
                    throw new ArgumentException("Invalid item type", "itemType");
                }
            }
        } // GetTopLevelItems

        /// <summary>
        /// subItemType is not consulted; itemType alone decides how item is cast, so an item whose
        /// type does not match itemType fails the cast. Complex types have no sub-items and, like
        /// enumeration values, throw ArgumentException.
        /// </summary>
        public override List<IDescribable> GetSubItems(IDescribable item, string itemType, string subItemType) {
            switch (itemType) {
                case ElementItems: {
                    return new List<IDescribable>(((SchemaElement) item).Enumerations.ToArray());
                }
                case AttributeItems: {
                    return new List<IDescribable>(((SchemaAttribute) item).Enumerations.ToArray());
                }
                case SimpleTypeItems: {
                    return new List<IDescribable>(((SchemaSimpleType) item).Enumerations.ToArray());
                }
                default: {
                    throw new ArgumentException("Invalid item type", "itemType");
                }
            }
        } // GetSubItems

        /// <summary>
        /// Applies filters to produce exclusion flag values cached in
        /// this object model, for data juggling later.
        /// </summary>
        public override void ApplyFilters() {
            // The ExcludeAll flags are reset first, so the result depends only on the current
            // Filters and not on any earlier run.
            mExcludeAllElements = false;
            mExcludeAllAttributes = false;
            mExcludeAllComplexTypes = false;
            mExcludeAllSimpleTypes = false;
            mExcludeAllNamespaces = false;
            // A little hack to speed up exclusion of an entire category.
            foreach (Filter filter in Filters) {
                // Only an Exclude filter whose pattern is exactly "*" sets a category's shortcut
                // flag here; other patterns take effect through the per-item loops below.
                if (filter.FilterType == FilterType.Exclude && filter.Pattern == "*") {
                    switch (filter.ItemType) {
                        case ElementItems: {
                            mExcludeAllElements = true;
                            break;
                        }
                        case AttributeItems: {
                            mExcludeAllAttributes = true;
                            break;
                        }
                        case ComplexTypeItems: {
                            mExcludeAllComplexTypes = true;
                            break;
                        }
                        case SimpleTypeItems: {
                            mExcludeAllSimpleTypes = true;
                            break;
                        }
                    }
                }
            }
            // Every element starts from the category default. Each matching element filter then
            // overwrites Exclude in list order, so the last matching filter wins. For instance,
            // with Exclude "*" followed by an Include filter whose pattern matches ORDER, the
            // element order ends included and the ExcludeAll flag is cleared.
            foreach (SchemaElement element in mElements) {
                element.Exclude = mExcludeAllElements;
            }
            foreach (SchemaElement element in mElements) {
                foreach (Filter filter in Filters) {
                    if (filter.ItemType == ElementItems &&
                            Regex.IsMatch(element.Name.ToUpper(), filter.RegularExpressionPattern)) {
                        element.Exclude = (filter.FilterType == FilterType.Exclude);
                        if (!element.Exclude) {
                            mExcludeAllElements = false;
                        }
                    }
                }
            }
            // If no element is left included, the category flag is set even without a "*" filter.
            // This covers an empty element list and a list whose every element was excluded by
            // individual filters, so a whole-category ValidItem check then returns false.
            if (!mExcludeAllElements) {
                bool found = false;
                foreach (SchemaElement value in mElements) {
                    if (!value.Exclude) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    mExcludeAllElements = true;
                }
            }
            // Attributes follow the same three steps as elements: category default, filters in
            // order with the last match winning, then a check for any attribute left included.
            foreach (SchemaAttribute attribute in mAttributes) {
                attribute.Exclude = mExcludeAllAttributes;
            }
            foreach (SchemaAttribute attribute in mAttributes) {
                foreach (Filter filter in Filters) {
                    if (filter.ItemType == AttributeItems &&
                            Regex.IsMatch(attribute.Name.ToUpper(), filter.RegularExpressionPattern)) {
                        attribute.Exclude = (filter.FilterType == FilterType.Exclude);
                        if (!attribute.Exclude) {
                            mExcludeAllAttributes = false;
                        }
                    }
                }
            }
            // As for elements, an empty attribute list or one with every attribute excluded sets
            // the category flag.
            if (!mExcludeAllAttributes) {
                bool found = false;
                foreach (SchemaAttribute value in mAttributes) {
                    if (!value.Exclude) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    mExcludeAllAttributes = true;
                }
            }

            // Complex types follow the same three steps as elements.
            foreach (SchemaComplexType type in mComplexTypes) {
                type.Exclude = mExcludeAllComplexTypes;
            }
            foreach (SchemaComplexType type in mComplexTypes) {
                foreach (Filter filter in Filters) {
                    if (filter.ItemType == ComplexTypeItems &&
                            Regex.IsMatch(type.Name.ToUpper(), filter.RegularExpressionPattern)) {
                        type.Exclude = (filter.FilterType == FilterType.Exclude);
                        if (!type.Exclude) {
                            mExcludeAllComplexTypes = false;
                        }
                    }
                }
            }
            // As above, no included complex type means the whole category counts as excluded.
            if (!mExcludeAllComplexTypes) {
                bool found = false;
                foreach (SchemaComplexType value in mComplexTypes) {
                    if (!value.Exclude) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    mExcludeAllComplexTypes = true;
                }
            }

            // Simple types follow the same three steps as elements.
            foreach (SchemaSimpleType type in mSimpleTypes) {
                type.Exclude = mExcludeAllSimpleTypes;
            }
            foreach (SchemaSimpleType type in mSimpleTypes) {
                foreach (Filter filter in Filters) {
                    if (filter.ItemType == SimpleTypeItems &&
                            Regex.IsMatch(type.Name.ToUpper(), filter.RegularExpressionPattern)) {
                        type.Exclude = (filter.FilterType == FilterType.Exclude);
                        if (!type.Exclude) {
                            mExcludeAllSimpleTypes = false;
                        }
                    }
                }
            }
            // As above, no included simple type means the whole category counts as excluded.
            if (!mExcludeAllSimpleTypes) {
                bool found = false;
                foreach (SchemaSimpleType value in mSimpleTypes) {
                    if (!value.Exclude) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    mExcludeAllSimpleTypes = true;
                }
            }
        } // ApplyFilters

        /// <summary>
        /// Returns a clone of this object.
        /// </summary>
        /// <returns>A copy of this object.</returns>
        public SchemaSource Clone() {
            // MemberwiseClone is a shallow copy, so the clone shares the item lists, namespace
            // lists and dictionaries with the original; changes to their contents show in both.
            return MemberwiseClone() as SchemaSource;
        } // Clone
        /// <summary>
        /// Returns the text after the last colon, unless that colon lies after the last '['. For
        /// instance, xs:string gives string, a:b[c] gives b[c], and name[x:y] is returned whole
        /// because its colon is inside the bracketed part.
        /// </summary>
        public static string GetLocalName(string qualifiedName) {
            int colon = qualifiedName.LastIndexOf(':');
            int bracket = qualifiedName.LastIndexOf('[');
            if (colon != -1) {
                if ((bracket == -1 || colon < bracket)) {
                    return qualifiedName.Substring(colon + 1);
                }
            }
            return qualifiedName;
        } // GetLocalName
        /// <summary>
        /// Counterpart of GetLocalName, returning the part before the split colon. For instance,
        /// xs:string gives xs, while name[x:y], a name with no colon, and null all give null.
        /// RequalifyReference and Requalify treat null as an unqualified name.
        /// </summary>
        public static string GetNamespace(string qualifiedName) {
            if (qualifiedName == null) {
                return null;
            }
            int colon = qualifiedName.LastIndexOf(':');
            int bracket = qualifiedName.LastIndexOf('[');
            if (colon != -1) {
                if ((bracket == -1 || colon < bracket)) {
                    return qualifiedName.Substring(0, colon);
                }
            }
            return null;
        } // GetNamespace

        /// <summary>
        /// Returns the title, description, and remarks for a schema,
        /// customized with additional XML sections from a given
        /// annotation map.
        /// </summary>
        /// <param name="item">A schema object to retrieve comments for.</param>
        /// <param name="annotationMap">A dictionary mapping Annotation.Key
        /// values to objects containing formatted XML comment text.</param>
        /// <param name="defaultTitle">The default title to use if guessing.</param>
        /// <returns>A new schema object
        /// with comments customized with annotations.</returns>
        public SchemaSource ApplyAnnotations(SchemaSource item, Dictionary<string, Annotation> annotationMap, string defaultTitle) {
            // The base overload resolves title and description. Remarks are looked up here under
            // the source's name, falling back to the source's own remarks when no annotation has
            // that key.
            Annotation annotation = null;
            SchemaSource newItem = ApplyAnnotations(item, SourceItems, annotationMap, defaultTitle) as SchemaSource;
            annotation = new Annotation(SourceItems, item.Name, AnnotationType.Remarks);
            newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
            return newItem;
        } // ApplyAnnotations

        /// <summary>
        /// Returns the title, description, example, remarks, and list
        /// of enumerations for an element, customized with additional
        /// XML sections from a given annotation map.
        /// </summary>
        /// <param name="item">An element object to retrieve comments for.</param>
        /// <param name="annotationMap">A dictionary mapping Annotation.Key
        /// values to objects containing formatted XML comment text.</param>
        /// <param name="defaultTitle">The default title to use if guessing.</param>
        /// <returns>A new element object
        /// with comments customized with annotations.</returns>
        public SchemaElement ApplyAnnotations(SchemaElement item, Dictionary<string, Annotation> annotationMap, string defaultTitle) {
            // Builds the annotated copy step by step: base title and description, then remarks,
            // enumeration value descriptions, and finally the example, each falling back to the
            // item's own value.
            Annotation annotation = null;
            SchemaElement newItem = ApplyAnnotations(item, ElementItems, annotationMap, defaultTitle) as SchemaElement;
            annotation = new Annotation(ElementItems, item.Name, AnnotationType.Remarks);
            newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
            // newItem gets a list of cloned values, each with its description resolved from the
            // annotation map.
            newItem.Enumerations = new List<SchemaEnumeration>();
            foreach (SchemaEnumeration enumeration in item.Enumerations) {
                SchemaEnumeration newEnum = enumeration.Clone() as SchemaEnumeration;
                // A value's description is first looked up under this element. If nothing is
                // stored there and the element has a TypeName, the lookup moves to the simple type
                // of that name. For instance, element status of type StatusType with value open
                // falls back to the key for open under simple type StatusType.
                annotation = new Annotation(EnumerationItems, newEnum.Name, ElementItems, newItem.Name, AnnotationType.Description);
                if (!annotationMap.ContainsKey(annotation.Key) && newItem.TypeName != null) {
                    annotation = new Annotation(EnumerationItems, newEnum.Name, SimpleTypeItems, newItem.TypeName, AnnotationType.Description);
                }
                newEnum.Description = Annotation.GetXml(annotationMap, annotation, enumeration.Description);
                newItem.Enumerations.Add(newEnum);
            }
            // Elements are the only items whose example can be annotated.
            annotation = new Annotation(ElementItems, newItem.Name, AnnotationType.Example);
            newItem.Example = Annotation.GetXml(annotationMap, annotation, item.Example);
            return newItem;
        } // ApplyAnnotations

        /// <summary>
        /// Returns the title, description, remarks, and list of enumerations
        /// for an attribute, customized with additional XML sections from
        /// a given annotation map.
        /// </summary>
        /// <param name="item">An attribute object to retrieve comments for.</param>
        /// <param name="annotationMap">A dictionary mapping Annotation.Key
        /// values to objects containing formatted XML comment text.</param>
        /// <param name="defaultTitle">The default title to use if guessing.</param>
        /// <returns>A new attribute object
        /// with comments customized with annotations.</returns>
        public SchemaAttribute ApplyAnnotations(SchemaAttribute item, Dictionary<string, Annotation> annotationMap, string defaultTitle) {
            // Same as the element overload but without an example: remarks come first, then value
            // descriptions with the same fallback from the attribute to its TypeName's simple
            // type.
            Annotation annotation = null;
            SchemaAttribute newItem = ApplyAnnotations(item, AttributeItems, annotationMap, defaultTitle) as SchemaAttribute;
            annotation = new Annotation(AttributeItems, item.Name, AnnotationType.Remarks);
            newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
            newItem.Enumerations = new List<SchemaEnumeration>();
            foreach (SchemaEnumeration enumeration in item.Enumerations) {
                SchemaEnumeration newEnum = enumeration.Clone() as SchemaEnumeration;
                annotation = new Annotation(EnumerationItems, newEnum.Name, AttributeItems, newItem.Name, AnnotationType.Description);
                // The fallback applies only when no annotation exists under the attribute itself,
                // so an annotation under the attribute always wins over one under the type.
                if (!annotationMap.ContainsKey(annotation.Key) && newItem.TypeName != null) {
                    annotation = new Annotation(EnumerationItems, newEnum.Name, SimpleTypeItems, newItem.TypeName, AnnotationType.Description);
                }
                newEnum.Description = Annotation.GetXml(annotationMap, annotation, enumeration.Description);
                newItem.Enumerations.Add(newEnum);
            }
            return newItem;
        } // ApplyAnnotations

        /// <summary>
        /// Returns the title, description, remarks, and list of
        /// enumerations for a simple type, customized with additional
        /// XML sections from a given annotation map.
        /// </summary>
        /// <param name="item">A simple type object to retrieve comments for.</param>
        /// <param name="annotationMap">A dictionary mapping Annotation.Key
        /// values to objects containing formatted XML comment text.</param>
        /// <param name="defaultTitle">The default title to use if guessing.</param>
        /// <returns>A new simple type object
        /// with comments customized with annotations.</returns>
        public SchemaSimpleType ApplyAnnotations(SchemaSimpleType item, Dictionary<string, Annotation> annotationMap, string defaultTitle) {
            // A simple type is itself the parent of its values, so value descriptions are looked
            // up under its own name with no fallback.
            Annotation annotation = null;
            SchemaSimpleType newItem = ApplyAnnotations(item, SimpleTypeItems, annotationMap, defaultTitle) as SchemaSimpleType;
            annotation = new Annotation(SimpleTypeItems, item.Name, AnnotationType.Remarks);
            newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
            newItem.Enumerations = new List<SchemaEnumeration>();
            foreach (SchemaEnumeration enumeration in item.Enumerations) {
                SchemaEnumeration newEnum = enumeration.Clone() as SchemaEnumeration;
                annotation = new Annotation(EnumerationItems, newEnum.Name, SimpleTypeItems, newItem.Name, AnnotationType.Description);
                newEnum.Description = Annotation.GetXml(annotationMap, annotation, enumeration.Description);
                newItem.Enumerations.Add(newEnum);
            }
            return newItem;
        } // ApplyAnnotations

        /// <summary>
        /// Returns the title, description, and remarks for a complex type,
        /// customized with additional XML sections from a given annotation map.
        /// </summary>
        /// <param name="item">A complex type object to retrieve comments for.</param>
        /// <param name="annotationMap">A dictionary mapping Annotation.Key
        /// values to objects containing formatted XML comment text.</param>
        /// <param name="defaultTitle">The default title to use if guessing.</param>
        /// <returns>A new complex type object
        /// with comments customized with annotations.</returns>
        public SchemaComplexType ApplyAnnotations(SchemaComplexType item, Dictionary<string, Annotation> annotationMap, string defaultTitle) {
            // Complex types have no enumeration values, so only remarks are added to the base
            // result.
            Annotation annotation = null;
            SchemaComplexType newItem = ApplyAnnotations(item, ComplexTypeItems, annotationMap, defaultTitle) as SchemaComplexType;
            annotation = new Annotation(ComplexTypeItems, item.Name, AnnotationType.Remarks);
            newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
            return newItem;
        } // ApplyAnnotations

        /// <summary>
        /// Updates the mapping of namespace URLs to namespace prefixes.
        /// </summary>
        /// <param name="namespaces">A list of namespace URLs.</param>
        /// <remarks>Only call this function once per schema source.</remarks>
        public void MapNamespaces(List<SchemaNamespace> namespaces) {
            // Keeps a reference to the caller's list rather than a copy, so later AddNamespace and
            // AddPrefix calls also append to that list. Dictionary.Add throws on a duplicate URL
            // or prefix, and prefixes added here do not pass through ValidatePrefix.
            mNamespaces = namespaces;
            mNamespaceMap = new Dictionary<string, SchemaNamespace>();
            mPrefixMap = new Dictionary<string, SchemaNamespace>();            
            foreach (SchemaNamespace ns in mNamespaces) {
                mNamespaceMap.Add(ns.Namespace, ns);
                if (ns.Prefix != null) {
                    mPrefixMap.Add(ns.Prefix, ns);
                }
            }
        } // MapNamespaces

        /// <summary>
        /// Adds a namespace URL without a prefix, if it is not
        /// known yet.
        /// </summary>
        /// <param name="url">The URL of the namespace to add.</param>
        protected void AddNamespace(string url) {
            // Registers a URL with no prefix; a URL already known is left as it is. Such
            // namespaces get no mPrefixMap entry until AddPrefix gives them a prefix.
            if (!mNamespaceMap.ContainsKey(url)) {
                SchemaNamespace ns = new SchemaNamespace();
                ns.Namespace = url;
                mNamespaces.Add(ns);
                mNamespaceMap.Add(url, ns);
            }
        } // AddNamespace

        /// <summary>
        /// Retrieves the namespace prefix for a given namespace URL.
        /// </summary>
        /// <param name="url">The URL of a namespace.</param>
        /// <remarks>Because of the nature of XML schemas, where element
        /// declarations appear in one document and referring elements
        /// appear potentially in many others, and XSD documents define
        /// URLs but no prefixes, we have to invent a prefix in most cases.
        /// Prefixes are read once from the XSD file, but additional
        /// prefixes can be spoofed as the XML schema declarations are
        /// retrieved later.</remarks>
        /// <returns>An XML namespace prefix, or null if none is known.</returns>
        protected string FindPrefix(string url) {
            // Looking up an unknown URL also registers it without a prefix, so a later AddPrefix
            // can still assign one. Both an unknown URL and a known one without a prefix return
            // null.
            if (url == null) {
                return null;
            }
            if (mNamespaceMap.ContainsKey(url)) {
                return mNamespaceMap[url].Prefix;
            }
            else {
                AddNamespace(url);
                return null;
            }
        } // FindPrefix

        /// <summary>
        /// A null or empty prefix is ignored. For a known URL, the first prefix given sticks and
        /// later ones are ignored. The prefix stored can differ from the one passed in, because
        /// ValidatePrefix renames clashes.
        /// </summary>
        protected void AddPrefix(string url, string prefix) {
            if (prefix != null && prefix.Length > 0) {
                if (!mNamespaceMap.ContainsKey(url)) {
                    SchemaNamespace newNs = new SchemaNamespace();
                    newNs.Namespace = url;
                    newNs.Prefix = prefix;
                    mNamespaces.Add(newNs);
                    mNamespaceMap.Add(url, newNs);
                    ValidatePrefix(mPrefixMap, newNs);
                }
                else {
                    SchemaNamespace ns = mNamespaceMap[url];
                    if (ns.Prefix == null) {
                        ns.Prefix = prefix;
                        ValidatePrefix(mPrefixMap, ns);
                    }
                }
            }
        } // AddPrefix
        /// <summary>
        /// Makes ns's prefix unique in prefixMap by renaming it when another namespace already
        /// holds it, then records it. The renaming changes the prefix stored on ns, so later
        /// FindPrefix calls return the new name.
        /// </summary>
        private void ValidatePrefix(Dictionary<string, SchemaNamespace> prefixMap, SchemaNamespace ns) {
            // Change null prefixes to an empty string.
            if (ns.Prefix == null) {
                ns.Prefix = String.Empty;
            }
            // If the namespace uses an empty prefix,
            // but that prefix is already in use for a different namespace,
            // just invent a name above and beyond all the others.
            if (ns.Prefix.Length == 0 && prefixMap.ContainsKey(ns.Prefix) &&
                (prefixMap[ns.Prefix].Namespace != ns.Namespace)) {
                // An empty prefix held by another namespace is replaced by uns; the next check
                // still renames uns if that prefix is taken too.
                ns.Prefix = "uns"; // for "unqualified namespace"
            }
            // If the prefix is overlapped for a different namespace,
            // just invent a name above and beyond all the others.
            if (prefixMap.ContainsKey(ns.Prefix) &&
                (prefixMap[ns.Prefix].Namespace != ns.Namespace)) {
                // Appends the smallest free number from 2 up. For instance, if xs and xs2 belong
                // to other namespaces, the prefix becomes xs3. The loop ends because the map holds
                // finitely many keys.
                int n = 2;
                while (prefixMap.ContainsKey(ns.Prefix + n.ToString())) {
                    ++n;
                }
                ns.Prefix = ns.Prefix + n.ToString();
            }
            // When the prefix already maps to this same namespace URL, the existing entry is kept
            // and nothing is added.
            if (!prefixMap.ContainsKey(ns.Prefix)) {
                prefixMap.Add(ns.Prefix, ns);
            }
        } // ValidatePrefix

        /// <summary>
        /// Null comments leave the target as it was. Otherwise both Description and Remarks are
        /// replaced by the parsed summary and remarks, using this source's CommentModel even when
        /// another source is passed in.
        /// </summary>
        public void ParseComments(String comments, SchemaSource source) {
            if (comments != null) {
                CommentBlock block = CommentBlock.Parse(comments, this.CommentModel);
                source.Description = block.Summary;
                source.Remarks = block.Remarks;
            }
        } // ParseComments

        public void ParseComments(String comments, SchemaElement item) {
            if (comments != null) {
                CommentBlock block = CommentBlock.Parse(comments, this.CommentModel);
                item.Description = block.Summary;
                item.Remarks = block.Remarks;
            }
        } // ParseComments

        /// <summary>
        /// With summaryOnly set, only the description is written. Otherwise remarks, each
        /// enumeration value's description keyed by its name, and the example are added.
        /// </summary>
        public void FormatCommentsToXml(SchemaElement item, CommentModel model, bool summaryOnly, XmlWriter writer) {
            CommentBlock block = new CommentBlock();
            block.Summary = item.Description;
            if (!summaryOnly) {
                block.Remarks = item.Remarks;
                foreach (SchemaEnumeration enumeration in item.Enumerations) {
                    block.Enums.Add(enumeration.Name, enumeration.Description);
                }
                block.Example = item.Example;
            }
            block.FormatToXml(model, summaryOnly, writer);
        } // FormatCommentsToXml

        /// <summary>
        /// Same as the element version: null leaves the attribute unchanged, and otherwise both
        /// fields are overwritten.
        /// </summary>
        public void ParseComments(String comments, SchemaAttribute item) {
            if (comments != null) {
                CommentBlock block = CommentBlock.Parse(comments, this.CommentModel);
                item.Description = block.Summary;
                item.Remarks = block.Remarks;
            }
        } // ParseComments

        /// <summary>
        /// Attributes carry no example, so only remarks and enumeration value descriptions are
        /// added beyond the summary.
        /// </summary>
        public void FormatCommentsToXml(SchemaAttribute item, CommentModel model, bool summaryOnly, XmlWriter writer) {
            CommentBlock block = new CommentBlock();
            block.Summary = item.Description;
            if (!summaryOnly) {
                block.Remarks = item.Remarks;
                foreach (SchemaEnumeration enumeration in item.Enumerations) {
                    block.Enums.Add(enumeration.Name, enumeration.Description);
                }
            }
            block.FormatToXml(model, summaryOnly, writer);
        } // FormatCommentsToXml

        /// <summary>
        /// Same parse-and-overwrite rule for complex types.
        /// </summary>
        public void ParseComments(String comments, SchemaComplexType item) {
            if (comments != null) {
                CommentBlock block = CommentBlock.Parse(comments, this.CommentModel);
                item.Description = block.Summary;
                item.Remarks = block.Remarks;
            }
        } // ParseComments

        /// <summary>
        /// Complex types have neither enumeration values nor examples, so at most summary and
        /// remarks are written.
        /// </summary>
        public void FormatCommentsToXml(SchemaComplexType item, CommentModel model, bool summaryOnly, XmlWriter writer) {
            CommentBlock block = new CommentBlock();
            block.Summary = item.Description;
            if (!summaryOnly) {
                block.Remarks = item.Remarks;
            }
            block.FormatToXml(model, summaryOnly, writer);
        } // FormatCommentsToXml

        /// <summary>
        /// Same parse-and-overwrite rule for simple types.
        /// </summary>
        public void ParseComments(String comments, SchemaSimpleType item) {
            if (comments != null) {
                CommentBlock block = CommentBlock.Parse(comments, this.CommentModel);
                item.Description = block.Summary;
                item.Remarks = block.Remarks;
            }
        } // ParseComments

        /// <summary>
        /// Simple types add their enumeration value descriptions but, like attributes, no example.
        /// </summary>
        public void FormatCommentsToXml(SchemaSimpleType item, CommentModel model, bool summaryOnly, XmlWriter writer) {
            CommentBlock block = new CommentBlock();
            block.Summary = item.Description;
            if (!summaryOnly) {
                block.Remarks = item.Remarks;
                foreach (SchemaEnumeration enumeration in item.Enumerations) {
                    block.Enums.Add(enumeration.Name, enumeration.Description);
                }
            }
            block.FormatToXml(model, summaryOnly, writer);
        } // FormatCommentsToXml

        /// <summary>
        /// Category topics are keyed by the target namespace URL when one is set, and by the source
        /// name otherwise. For instance, category Elements in a source named orders with no target
        /// namespace gives "Elements.orders". Unlike the item overload, itemType is not passed
        /// through EncodeTopic here.
        /// </summary>
        public override string GenerateTopicReference(string itemType) {
            if ((TargetNamespace != null) && (TargetNamespace.Namespace != null) && (TargetNamespace.Namespace.Length > 0)) {
                return itemType + "." + TargetNamespace.Namespace;
            }
            else {
                return itemType + "." + Name;
            }
        } // GenerateTopicReference
        /// <summary>
        /// Item topics combine the encoded category with the item's re-qualified name. Enumeration
        /// values pass GetTypeOfItem but match none of the casts below, so they reach the
        /// exception.
        /// </summary>
        public override string GenerateTopicReference(IDescribable item) {
            string itemType = EncodeTopic(GetTypeOfItem(item));
            SchemaElement element = item as SchemaElement;
            if (element != null) {
                return itemType + "." + RequalifyReference(element.QualifiedName);
            }
            SchemaAttribute attribute = item as SchemaAttribute;
            if (attribute != null) {
                return itemType + "." + RequalifyReference(attribute.QualifiedName);
            }
            SchemaComplexType complexType = item as SchemaComplexType;
            if (complexType != null) {
                return itemType + "." + RequalifyReference(complexType.QualifiedName);
            }
            SchemaSimpleType simpleType = item as SchemaSimpleType;
            if (simpleType != null) {
                return itemType + "." + RequalifyReference(simpleType.QualifiedName);
            }
            throw new System.InvalidOperationException("Unknown item type.");
        } // GenerateTopicReference
        /// <summary>
        /// An unqualified name is tied to this source as the encoded source name, a '#', and the
        /// encoded item name. For instance, item in source orders gives the two encoded parts
        /// joined by '#', while a name with a namespace part is encoded alone.
        /// </summary>
        public string RequalifyReference(string name) {
            string namespaceName = GetNamespace(name);
            if (namespaceName == null) {
                return EncodeTopic(Name) + "#" + EncodeTopic(name);
            }
            return EncodeTopic(name);
        } // RequalifyReference
        /// <summary>
        /// Plain-text counterpart of RequalifyReference without encoding. For instance, item in
        /// source orders gives orders-item, while xs:string is returned unchanged.
        /// </summary>
        public string Requalify(string name) {
            string namespaceName = GetNamespace(name);
            if (namespaceName == null) {
                return Name + "-" + name;
            }
            return name;
        } // Requalify
    } // SchemaSource
} // Jaltetor.TechWriter.Schema
