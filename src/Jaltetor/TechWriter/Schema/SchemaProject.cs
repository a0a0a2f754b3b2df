/*
 * Holds the settings of a schema reference project: its sources, its namespace entries and many
 * boolean switches that decide which details of schemas, elements, attributes, simple and complex
 * types and content models go into the generated reference. Settings are public read-write
 * properties, so XmlSerializer writes and restores them, while Title, Description and Name are
 * computed and kept out of the file. Serialize and Open both take their Sources array tags from
 * GetSerializationOverrides, so a saved project can be read back with the same registered source
 * types. Upgrade rewrites filters and annotation XML of version 7.0 projects once per instance,
 * BuildObjectCache groups every source's objects by kind for lookup, and Build hands the project
 * to a SchemaReferenceContent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema {

    /// <summary>
    /// Each switch has a backing field with an initializer, so a value missing from a loaded file
    /// keeps that default: XmlSerializer runs the constructor and then only sets the members it
    /// finds.
    /// </summary>
    [Serializable]
    public class SchemaProject : Project, ISettings {

        /// <summary>
        /// Entries are expected to be SchemaSource objects, because BuildObjectCache and Upgrade
        /// walk this list with SchemaSource as the loop type and each entry is cast to it.
        /// </summary>
        List<Source> mSources;

        /// <summary>
        /// Most switches default to true; element example, element default, content model default
        /// and element nillable start as false.
        /// </summary>
        bool     mIncludeElementComments          = true;
        bool     mIncludeElementType              = true;
        bool     mIncludeElementExample           = false;
        bool     mIncludeElementEnumerations      = true;
        bool     mIncludeElementRestrictions      = true;
        bool     mIncludeElementDefinition        = true;

        bool     mIncludeAttributeComments        = true;
        bool     mIncludeAttributeType            = true;
        bool     mIncludeAttributeEnumerations    = true;
        bool     mIncludeAttributeRestrictions    = true;
        bool     mIncludeAttributeDefinition      = true;

        bool     mIncludeNamespaceDefinition      = true;
        bool     mIncludeNamespacePrefix          = true;
        bool     mIncludePrefixOnObjects          = true;
        bool     mIncludeEnumerationComments      = true;

        bool     mIncludeComplexTypeComments      = true;
        bool     mIncludeSimpleTypeComments       = true;
        bool     mIncludeContentModelType         = true;
        bool     mIncludeContentModelDefault      = false;
        bool     mIncludeContentModelOccurs       = true;
        bool     mIncludeContentModelComments     = true;
        bool     mIncludeContentModelCompositor   = true;
        bool     mIncludeComplexTypeBaseType      = true;
        bool     mIncludeSimpleTypeBaseType       = true;
        bool     mIncludeSimpleTypeEnumerations   = true;
        bool     mIncludeComplexTypeDefinition    = true;
        bool     mIncludeSimpleTypeDefinition     = true;
        bool     mIncludeAttributeRequired        = true;
        bool     mIncludeAttributeDefault         = true;
        bool     mIncludeElementDefault           = false;
        bool     mIncludeSimpleTypeRestrictions   = true;
        bool     mIncludeSimpleTypeReferences     = true;
        bool     mIncludeComplexTypeReferences    = true;
        bool     mIncludeElementReferences        = true;
        bool     mIncludeAttributeReferences      = true;
        bool     mIncludeSchemaComments           = true;
        bool     mIncludeSchemaRemarks            = true;
        bool     mIncludeElementRemarks           = true;
        bool     mIncludeAttributeRemarks         = true;
        bool     mIncludeComplexTypeRemarks       = true;
        bool     mIncludeSimpleTypeRemarks        = true;
        bool     mIncludeElementNillable          = false;

        /// <summary>
        /// Attribute topics are kept by default, and contents outside a sequence are sorted by
        /// default.
        /// </summary>
        bool     mOmitAttributeTopics             = false;
        bool     mSortNonSequencedContents        = true;

        /// <summary>
        /// Written as repeated Namespace elements through the Namespaces property, and emptied by
        /// Load.
        /// </summary>
        List<SchemaNamespace> mNamespaces;

        /// <summary>
        /// Private, so XmlSerializer does not write it; it lives only in this instance and makes
        /// Upgrade run once.
        /// </summary>
        bool mUpgraded;

        ///////////////////////////////////////////////////////////////////////

        public SchemaProject() {
            // Both lists exist from construction, so the getters return an empty list rather than
            // null for a new project; a deserializer may later replace them through the setters.
            mSources    = new List<Source>();
            mNamespaces = new List<SchemaNamespace>();
        }

        ///////////////////////////////////////////////////////////////////////

        [XmlElement(typeof(SchemaNamespace), ElementName="Namespace")]
        public List<SchemaNamespace> Namespaces {
            get { return mNamespaces; }
            set { mNamespaces = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool OmitAttributeTopics {
            get { return mOmitAttributeTopics; }
            set { mOmitAttributeTopics = value; }
        }

        public bool IncludeElementComments {
            get { return mIncludeElementComments; }
            set { mIncludeElementComments = value; }
        }

        public bool IncludeAttributeComments {
            get { return mIncludeAttributeComments; }
            set { mIncludeAttributeComments = value; }
        }

        public bool IncludeNamespaceDefinition {
            get { return mIncludeNamespaceDefinition; }
            set { mIncludeNamespaceDefinition = value; }
        }

        public bool IncludeNamespacePrefix {
            get { return mIncludeNamespacePrefix; }
            set { mIncludeNamespacePrefix = value; }
        }

        public bool IncludePrefixOnObjects {
            get { return mIncludePrefixOnObjects; }
            set { mIncludePrefixOnObjects = value; }
        }

        public bool IncludeComplexTypeComments {
            get { return mIncludeComplexTypeComments; }
            set { mIncludeComplexTypeComments = value; }
        }

        public bool IncludeSimpleTypeComments {
            get { return mIncludeSimpleTypeComments; }
            set { mIncludeSimpleTypeComments = value; }
        }

        public bool IncludeEnumerationComments {
            get { return mIncludeEnumerationComments; }
            set { mIncludeEnumerationComments = value; }
        }

        public bool IncludeComplexTypeDefinition {
            get { return mIncludeComplexTypeDefinition; }
            set { mIncludeComplexTypeDefinition = value; }
        }

        public bool IncludeSimpleTypeDefinition {
            get { return mIncludeSimpleTypeDefinition; }
            set { mIncludeSimpleTypeDefinition = value; }
        }

        public bool IncludeElementDefinition {
            get { return mIncludeElementDefinition; }
            set { mIncludeElementDefinition = value; }
        }

        public bool IncludeAttributeRequired {
            get { return mIncludeAttributeRequired; }
            set { mIncludeAttributeRequired = value; }
        }

        public bool IncludeAttributeDefault {
            get { return mIncludeAttributeDefault; }
            set { mIncludeAttributeDefault = value; }
        }

        public bool IncludeElementDefault {
            get { return mIncludeElementDefault; }
            set { mIncludeElementDefault = value; }
        }

        public bool IncludeElementRestrictions {
            get { return mIncludeElementRestrictions; }
            set { mIncludeElementRestrictions = value; }
        }

        public bool IncludeSimpleTypeRestrictions {
            get { return mIncludeSimpleTypeRestrictions; }
            set { mIncludeSimpleTypeRestrictions = value; }
        }

        public bool IncludeContentModelCompositor {
            get { return mIncludeContentModelCompositor; }
            set { mIncludeContentModelCompositor = value; }
        }

        public bool IncludeAttributeEnumerations {
            get { return mIncludeAttributeEnumerations; }
            set { mIncludeAttributeEnumerations = value; }
        }

        public bool IncludeAttributeRestrictions {
            get { return mIncludeAttributeRestrictions; }
            set { mIncludeAttributeRestrictions = value; }
        }

        public bool IncludeAttributeDefinition {
            get { return mIncludeAttributeDefinition; }
            set { mIncludeAttributeDefinition = value; }
        }

        public bool IncludeSimpleTypeReferences {
            get { return mIncludeSimpleTypeReferences; }
            set { mIncludeSimpleTypeReferences = value; }
        }

        public bool IncludeComplexTypeReferences {
            get { return mIncludeComplexTypeReferences; }
            set { mIncludeComplexTypeReferences = value; }
        }

        public bool IncludeElementReferences {
            get { return mIncludeElementReferences; }
            set { mIncludeElementReferences = value; }
        }

        public bool IncludeAttributeReferences {
            get { return mIncludeAttributeReferences; }
            set { mIncludeAttributeReferences = value; }
        }

        public bool IncludeSchemaComments {
            get { return mIncludeSchemaComments; }
            set { mIncludeSchemaComments = value; }
        }

        public bool IncludeSchemaRemarks {
            get { return mIncludeSchemaRemarks; }
            set { mIncludeSchemaRemarks = value; }
        }

        public bool IncludeElementRemarks {
            get { return mIncludeElementRemarks; }
            set { mIncludeElementRemarks = value; }
        }

        public bool IncludeAttributeRemarks {
            get { return mIncludeAttributeRemarks; }
            set { mIncludeAttributeRemarks = value; }
        }

        public bool IncludeComplexTypeRemarks {
            get { return mIncludeComplexTypeRemarks; }
            set { mIncludeComplexTypeRemarks = value; }
        }

        public bool IncludeSimpleTypeRemarks {
            get { return mIncludeSimpleTypeRemarks; }
            set { mIncludeSimpleTypeRemarks = value; }
        }

        /// <summary>
        /// Has no setter of its own and reads the same field as IncludeSchemaComments, so the two
        /// always agree and changes go through IncludeSchemaComments.
        /// </summary>
        public override bool IncludeSourceComments {
            get { return mIncludeSchemaComments; }
        }

        ///////////////////////////////////////////////////////////////////////

        [XmlIgnore()]
        public override string Title {
            // With exactly one source the title comes from that source, e.g. a source named po
            // gives "po XML Schema Reference"; with zero or several sources it falls back to Name,
            // which comes from the file path, and it is null when there is no path.
            get {
                 if (mSources.Count == 1)
                    return mSources[0].Name + " XML Schema Reference";
                else  if (this.Name != null)
                    return this.Name + " XML Schema Reference";
                else
                    return null;
            }
            // The setter discards any value, so the title cannot be assigned and, with XmlIgnore,
            // is never stored in the project file.
            set {
            }
        }

        [XmlIgnore()]
        public override DocBookFragment Description {
            // Returns a new fragment with fixed text on every read, and the empty setter drops any
            // assigned value.
            get { return new DocBookFragment("This document contains XML Schema references for the following schemas."); }
            set {
            }
        }

        public bool IncludeElementType {
            get { return mIncludeElementType; }
            set { mIncludeElementType = value; }
        }

        public bool IncludeElementExample {
            get { return mIncludeElementExample; }
            set { mIncludeElementExample = value; }
        }

        public bool IncludeContentModelType {
            get { return mIncludeContentModelType; }
            set { mIncludeContentModelType = value; }
        }

        public bool IncludeContentModelDefault {
            get { return mIncludeContentModelDefault; }
            set { mIncludeContentModelDefault = value; }
        }

        public bool IncludeContentModelOccurs {
            get { return mIncludeContentModelOccurs; }
            set { mIncludeContentModelOccurs = value; }
        }

        public bool IncludeContentModelComments {
            get { return mIncludeContentModelComments; }
            set { mIncludeContentModelComments = value; }
        }

        public bool IncludeComplexTypeBaseType {
            get { return mIncludeComplexTypeBaseType; }
            set { mIncludeComplexTypeBaseType = value; }
        }

        public bool IncludeSimpleTypeBaseType {
            get { return mIncludeSimpleTypeBaseType; }
            set { mIncludeSimpleTypeBaseType = value; }
        }

        public bool IncludeElementEnumerations {
            get { return mIncludeElementEnumerations; }
            set { mIncludeElementEnumerations = value; }
        }

        public bool IncludeSimpleTypeEnumerations {
            get { return mIncludeSimpleTypeEnumerations; }
            set { mIncludeSimpleTypeEnumerations = value; }
        }

        public bool IncludeAttributeType {
            get { return mIncludeAttributeType; }
            set { mIncludeAttributeType = value; }
        }

        public bool SortNonSequencedContents {
            get { return mSortNonSequencedContents; }
            set { mSortNonSequencedContents = value; }
        }

        public bool IncludeElementNillable {
            get { return mIncludeElementNillable; }
            set { mIncludeElementNillable = value; }
        }

        [XmlIgnore()]
        [Browsable(false)]
        public override string Name {
            get {
                // Derived only from Path: a Path whose file name is orders.xml gives "orders".
                // There is no setter, and Browsable(false) hides it from property grids.
                if (Path == null)
                    return null;
                else
                    return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        [XmlArrayItem(typeof(XmlSource))]
        [XmlArrayItem(typeof(XsdSource))]
        [XmlArrayItem(typeof(DtdSource))]
        [XmlArrayItem(typeof(JsonSource))]
        [Browsable(false)]
        public override List<Source> Sources {
            get { return mSources; }
            set { mSources = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public override string ToString() {
            // Yields null for a project that has no path yet, because Name is null then.
            if (Name != null)
                return "Project '" + Name + "'";
            else
                return null;
        }

        ///////////////////////////////////////////////////////////////////////

        public override ObjectCache BuildObjectCache(Source source) {
            // A new cache is built on every call and covers every source of the project. For each
            // source it fills four dictionaries keyed by object name and registers them under the
            // labels "Elements", "Attributes", "Complex Types" and "Simple Types" together with
            // that source. A source with elements order and item and one complex type gives an
            // Elements map of 2 entries and a Complex Types map of 1, and empty Attributes and
            // Simple Types maps are still added. Dictionary.Add throws ArgumentException when two
            // objects of one kind in one source share a name, and ArgumentNullException when a
            // name is null.
            ObjectCache cache = new ObjectCache();

            foreach (SchemaSource schemaSource in Sources) {
                Dictionary<string, IDescribable> objects;

                objects = new Dictionary<string,IDescribable>();
                foreach (SchemaElement element in schemaSource.Elements)
                    objects.Add(element.Name, element);
                cache.Add("Elements", objects, schemaSource);

                objects = new Dictionary<string, IDescribable>();
                foreach (SchemaAttribute attribute in schemaSource.Attributes)
                    objects.Add(attribute.Name, attribute);
                cache.Add("Attributes", objects, schemaSource);

                objects = new Dictionary<string, IDescribable>();
                foreach (SchemaComplexType type in schemaSource.ComplexTypes)
                    objects.Add(type.Name, type);
                cache.Add("Complex Types", objects, schemaSource);

                objects = new Dictionary<string, IDescribable>();
                foreach (SchemaSimpleType type in schemaSource.SimpleTypes)
                    objects.Add(type.Name, type);
                cache.Add("Simple Types", objects, schemaSource);
            }

            return cache;
        }

        ///////////////////////////////////////////////////////////////////////

        public override void Load() {
            // Only the namespace list is emptied; sources, switches and the upgrade flag are left
            // as they are, so anything that fills the namespaces has to run after this.
            mNamespaces.Clear();
        }

        ///////////////////////////////////////////////////////////////////////

        public override void Upgrade() {
            // The flag is set at the end whatever the version, so a second call does nothing even
            // when Version was not 7.0 or has changed since.
            if (mUpgraded)
                return;

            // Applies only when Version equals 7.0 exactly; projects of any other version pass
            // straight to setting the flag.
            if (Version == 7.0) {
                foreach (SchemaSource source in Sources) {
                    // Prefix stripping runs only when the source has a target namespace with a
                    // non-empty prefix; the DocBook attribute pass below runs for every source.
                    if (source.TargetNamespace != null && source.TargetNamespace.Prefix != null &&
                        source.TargetNamespace.Prefix.Length > 0) {
                        foreach (Filter filter in source.Filters) {
                            // A leading prefix is removed and bracketed references are rewritten
                            // anywhere in the pattern: with prefix po, "po:order" becomes "order"
                            // and "x[type po:Addr]" becomes "x[type Addr]".
                            if (filter.Pattern.StartsWith(source.TargetNamespace.Prefix + ':'))
                                filter.Pattern = filter.Pattern.Substring(source.TargetNamespace.Prefix.Length + 1);

                            filter.Pattern = filter.Pattern.Replace("[type " + source.TargetNamespace.Prefix + ':', "[type ");
                            filter.Pattern = filter.Pattern.Replace("[element " + source.TargetNamespace.Prefix + ':', "[element ");
                            filter.Pattern = filter.Pattern.Replace("[group " + source.TargetNamespace.Prefix + ':', "[group ");
                        }

                        foreach (Annotation annotation in source.Annotations) {
                            // Item names get the same two steps as filter patterns, so annotations
                            // still match items named without the target prefix.
                            if (annotation.ItemName.StartsWith(source.TargetNamespace.Prefix + ':'))
                                annotation.ItemName = annotation.ItemName.Substring(source.TargetNamespace.Prefix.Length + 1);

                            annotation.ItemName = annotation.ItemName.Replace("[type " + source.TargetNamespace.Prefix + ':', "[type ");
                            annotation.ItemName = annotation.ItemName.Replace("[element " + source.TargetNamespace.Prefix + ':', "[element ");
                            annotation.ItemName = annotation.ItemName.Replace("[group " + source.TargetNamespace.Prefix + ':', "[group ");

                            // ParentName is optional, so it is rewritten only when present.
                            if (annotation.ParentName != null) {
                                if (annotation.ParentName.StartsWith(source.TargetNamespace.Prefix + ':'))
                                    annotation.ParentName = annotation.ParentName.Substring(source.TargetNamespace.Prefix.Length + 1);

                                annotation.ParentName = annotation.ParentName.Replace("[type " + source.TargetNamespace.Prefix + ':', "[type ");
                                annotation.ParentName = annotation.ParentName.Replace("[element " + source.TargetNamespace.Prefix + ':', "[element ");
                                annotation.ParentName = annotation.ParentName.Replace("[group " + source.TargetNamespace.Prefix + ':', "[group ");
                            }
                        }
                    }

                    // Every attribute in the DocBook namespace is replaced by an attribute with
                    // the same local name and value but no namespace, on the same element.
                    foreach (Annotation annotation in source.Annotations) {
                        if (annotation.Xml != null) {
                            foreach (XmlNode node in annotation.Xml.Nodes) {
                                // The "//@*" path is absolute, so it selects every attribute in
                                // the owner document, not only those under this node; with several
                                // nodes in one document, the same attributes are visited again,
                                // but moved ones are no longer in the DocBook namespace and are
                                // left alone. The list is copied first, because the loop changes
                                // the document the lazily read list walks.
                                XmlNodeList nodes = node.SelectNodes("//@*");
                                foreach (XmlNode attrNode in nodes.Cast<XmlNode>().ToList()) {
                                    if (attrNode.NamespaceURI == "http://docbook.org/ns/docbook") {
                                        // CreateAttribute with a bare name gives an attribute in
                                        // no namespace; the value is copied before the old
                                        // attribute is removed.
                                        XmlAttribute newNode = node.OwnerDocument.CreateAttribute(attrNode.LocalName);
                                        newNode.Value = attrNode.Value;
                                        // From an attribute node, ".." selects the element that
                                        // owns it, which is where the new attribute must go.
                                        XmlNode parent = attrNode.SelectSingleNode("..");
                                        parent.Attributes.Remove((XmlAttribute) attrNode);
                                        // Appending after the removal puts the new attribute at
                                        // the end of the element's attribute list.
                                        parent.Attributes.Append(newNode);
                                    }
                                }
                            }
                        }
                    }
                }

                // Annotations held by the project itself get the same DocBook attribute rewrite;
                // no prefix stripping applies here, since only sources carry a target namespace.
                foreach (Annotation annotation in Annotations) {
                    if (annotation.Xml != null) {
                        foreach (XmlNode node in annotation.Xml.Nodes) {
                            XmlNodeList nodes = node.SelectNodes("//@*");
                            foreach (XmlNode attrNode in nodes.Cast<XmlNode>().ToList()) {
                                if (attrNode.NamespaceURI == "http://docbook.org/ns/docbook") {
                                    XmlAttribute newNode = node.OwnerDocument.CreateAttribute(attrNode.LocalName);
                                    newNode.Value = attrNode.Value;
                                    XmlNode parent = attrNode.SelectSingleNode("..");
                                    parent.Attributes.Remove((XmlAttribute) attrNode);
                                    parent.Attributes.Append(newNode);
                                }
                            }
                        }
                    }
                }
            }

            // Set after the version check, so even projects that needed no rewrite are marked as
            // upgraded.
            mUpgraded = true;
        }

        ///////////////////////////////////////////////////////////////////////

        public override void Serialize(XmlWriter writer) {
            // Rejects a null writer before any serializer is built.
            if (writer == null)
                throw new ArgumentNullException("writer");

            // Uses the runtime type so members of any subclass are written too, with the same
            // overrides Open uses so the file can be read back.
            XmlSerializer serializer = new XmlSerializer(this.GetType(), GetSerializationOverrides());
            serializer.Serialize(writer, this);
        }

        ///////////////////////////////////////////////////////////////////////

        static XmlAttributeOverrides GetSerializationOverrides() {
            // Builds one Sources array mapping with an item entry per registered source type, each
            // pairing that type's Tag as element name with its ProviderType as the class. If the
            // registry held entries for XsdSource and DtdSource, the Sources array would accept
            // exactly those two tags.
            Dictionary<string, SourceType> types = SchemaSourceFactory.GetSourceTypes();

            XmlAttributeOverrides overrides = new XmlAttributeOverrides();

            XmlAttributes attrs = new XmlAttributes();
            attrs.XmlArray = new XmlArrayAttribute("Sources");

            foreach (SourceType type in types.Values) {
                XmlArrayItemAttribute attr = new XmlArrayItemAttribute(type.Tag, type.ProviderType);
                attrs.XmlArrayItems.Add(attr);
            }

            // The override is keyed to the Sources member of Project, the base type.
            overrides.Add(typeof(Project), "Sources", attrs);
            return overrides;
        }

        ///////////////////////////////////////////////////////////////////////

        public static SchemaProject Open(string path) {
            // The as cast gives null when Project.Open returns something other than a
            // SchemaProject.
            return Project.Open(path, typeof(SchemaProject), GetSerializationOverrides()) as SchemaProject;
        }

        ///////////////////////////////////////////////////////////////////////

        public override bool Build(TechWriterLicense license, string outputName, bool view) {
            // The content object reads this project's switches and sources, and the base Build
            // receives it with the label "Schema".
            SchemaReferenceContent content = new SchemaReferenceContent(this);
            return Build(license, outputName, view, content, "Schema");
        }

        ///////////////////////////////////////////////////////////////////////

        public override IDescribable Clone() {
            // MemberwiseClone is shallow: the clone shares the same Sources and Namespaces lists
            // and copies every switch and the upgrade flag.
            return MemberwiseClone() as IDescribable;
        }

        ///////////////////////////////////////////////////////////////////////

        public override SortedDictionary<string, string> GetLanguageText(string customFile) {
            // The custom file name is passed straight to SchemaSource, so schema projects and
            // schema sources use one set of language text.
            return SchemaSource.GetLanguageText(customFile);
        }
    }
}
