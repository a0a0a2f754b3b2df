/*
 * Turns the schema sources of a project into nested DocBook-style sections. Each source gets a
 * topic with a see-also list, followed by group topics for elements, attributes, complex types and
 * simple types, each with a summary table and one topic per item. The project constructor
 * registers namespaces, resolving prefix clashes, and indexes every source's items into shared
 * name maps and reverse "referenced by" maps. Map then stores the chosen source, the project and
 * the annotation map in fields. The topic writers, the recursive content-model walk and the
 * attribute table read those fields and the shared maps to build links, type names and
 * cross-reference lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using Jaltetor.TechWriter.Common;
using System.IO;

namespace Jaltetor.TechWriter.Schema {
	/// <summary>
	/// Implements content for simulated schema documents.
	/// </summary>
	public class SchemaReferenceContent : Content {
		#region fields

		/// <summary>
		/// Name of the source that Map(List&lt;Source&gt;, XmlWriter) looks up by Source.Name; that
		/// overload throws InvalidOperationException while it is null.
		/// </summary>
		private string mSourceName;

		/// <summary>
		/// Source currently being rendered, assigned by Map(SchemaSource, XmlWriter) and read by
		/// every topic and table writer, so those writers only work after that call has run.
		/// </summary>
		private SchemaSource mSource;

		/// <summary>
		/// Settings cast to SchemaProject, also assigned in Map(SchemaSource, XmlWriter); its
		/// switches decide which sections, columns, prefixes and error markers appear.
		/// </summary>
		private SchemaProject mProject;

		/// <summary>
		/// Annotations of the current source, rebuilt from source.Annotations at the start of each
		/// Map call and passed to ApplyAnnotations wherever titles, descriptions or remarks are
		/// needed.
		/// </summary>
		private Dictionary<string, Annotation> mAnnotationMap;

		/// <summary>
		/// Global elements of all project sources, keyed by the name Requalify returns for their
		/// QualifiedName; when two sources yield the same key, the one mapped first is kept.
		/// </summary>
		private Dictionary<string, SchemaElement> mElementMap;

		/// <summary>
		/// Attributes of all project sources under the same requalified-name keys; MapAttributes
		/// looks local attribute entries up here to find their global counterpart.
		/// </summary>
		private Dictionary<string, SchemaAttribute> mAttributeMap;

		/// <summary>
		/// Simple types of all sources; a type name only becomes a link when it is found here and
		/// its entry is not excluded.
		/// </summary>
		private Dictionary<string, SchemaSimpleType> mSimpleTypeMap;

		/// <summary>
		/// Complex types of all sources, keyed like the other name maps; also used to resolve the
		/// named type of a complex-typed element without its own content model.
		/// </summary>
		private Dictionary<string, SchemaComplexType> mComplexTypeMap;

		/// <summary>
		/// Namespaces keyed by namespace URI. The name formatters index it with an object's
		/// Namespace to get its prefix whenever prefixes are switched on, so a namespace missing
		/// here makes them throw KeyNotFoundException.
		/// </summary>
		private Dictionary<string, SchemaNamespace> mNamespaceMap;

		/// <summary>
		/// Substitution-group members keyed by the head element's Name, not its requalified name;
		/// MapParticles expands a head into a choice of these members. The constructor leaves it
		/// empty, and within this class only the SubstitutionGroupMap property fills it.
		/// </summary>
		private Dictionary<string, List<SchemaParticle>> mSubstitutionGroupMap;

		// These fields are all keyed on the type being looked up - attributes or elements can refer to
		// simple types; simple types can refer to simple types; complex types can refer to simple & complex types, and 
		// complex types can refer to element groups and elements.  Secondary dictionary is keyed on the
		// referring element or type (attribute, simple type, complex type), plus a string describing
		// how the element or type was referenced

		private Dictionary<string, Dictionary<string, string>> mTypesReferencedByAttributes;

		/// <summary>
		/// Simple or complex type name to the elements whose TypeName names it; only non-excluded,
		/// non-abstract elements and non-excluded target types are recorded.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mTypesReferencedByElements;

		/// <summary>
		/// Simple type name to the simple types that use it as their BaseType.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mTypesReferencedBySimpleTypes;

		/// <summary>
		/// Simple or complex type name to the complex types that use it as their BaseType.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mTypesReferencedByComplexTypes;

		/// <summary>
		/// Element name to the complex types whose content model contains it at any nesting depth.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mElementsReferencedByComplexTypes;

		/// <summary>
		/// Element name to the anonymous-typed elements whose inline content model contains it.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mElementsReferencedByElements;

		/// <summary>
		/// Attribute name to the complex types that declare it.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mAttributesReferencedByComplexTypes;

		/// <summary>
		/// Attribute name to the anonymous-typed elements that declare it. In all of these
		/// reference maps the inner values are always added as null, so each inner dictionary works
		/// as a set of referrer names with no duplicates.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> mAttributesReferencedByElements;

		/// <summary>
		/// Language text of labels and format strings under fixed keys. Every lookup uses the
		/// indexer, so a key absent from the chosen language table throws KeyNotFoundException. It
		/// stays null after the parameterless constructor until TextMap or the project constructor
		/// sets it.
		/// </summary>
		private SortedDictionary<string,string> mTextMap;

		#endregion

		#region constructors

		/// <summary>
		/// Create a new instance of SchemaReferenceContent from a schema project.
		/// </summary>
		/// <param name="project">The schema project to use.</param>
		public SchemaReferenceContent(SchemaProject project) 
			:this() {
			// The parameterless constructor has already created all maps through this(), so only
			// project data is added here.
			if (project == null) {
				throw new ArgumentNullException("project");
			}

			// Settings must be set before the namespace loops, because the project namespaces are
			// read back through it below.
			Settings = project;
			// Labels and formats come from the project's language, so every later mTextMap lookup
			// depends on this table.
			mTextMap = SchemaSource.GetLanguageText(project.Language);

			// Need to check for prefix conflicts ahead of time

			Dictionary<string, SchemaNamespace> prefixes = new Dictionary<string, SchemaNamespace>();

			// Preload the project namespaces and schema namespaces so that conflicts in prefixes can be resolved
			// correctly

			foreach (SchemaSource source in project.Sources) {
				// Sources without a target namespace URI take no part in prefix resolution.
				if (source.TargetNamespace != null && source.TargetNamespace.Namespace != null) {
					if (mNamespaceMap.ContainsKey(source.TargetNamespace.Namespace) == false) {               
						// The key is the namespace URI, which Name returns, as the guard tests.
						mNamespaceMap.Add(source.TargetNamespace.Name, source.TargetNamespace);
						// ValidatePrefix may rename ns.Prefix in place, so the prefix stored on
						// the source's namespace object is the one used later in all output.
						ValidatePrefix(prefixes, source.TargetNamespace);
					}
				}
			}

			// Project-level namespaces come after the source target namespaces, so a project
			// namespace whose prefix is already held by a different namespace is the one that gets
			// renamed, for example from a to a2.
			foreach (SchemaNamespace ns in (Settings as SchemaProject).Namespaces) {
				if (mNamespaceMap.ContainsKey(ns.Namespace) == false) {
					mNamespaceMap.Add(ns.Namespace, ns);
					ValidatePrefix(prefixes, ns);
				}
			}

			// Second pass over source target namespaces catches those skipped above because their
			// URI was already mapped; a namespace already registered under its own prefix passes
			// through unchanged and is not added twice.
			foreach (SchemaSource source in project.Sources) {
				if (source.TargetNamespace != null && source.TargetNamespace.Namespace != null) {
					ValidatePrefix(prefixes, source.TargetNamespace);
				}
			}

			// Override the target prefixes for the standard W3C schema

			{
				// The XML Schema namespace is validated last. It keeps "xs" only if no other
				// namespace has claimed that prefix; otherwise it becomes xs2, xs3 and so on. Its
				// namespace-map entry is added only when the URI is not yet present, so an
				// existing entry and its prefix win.
				SchemaNamespace ns = new SchemaNamespace();
				ns.Namespace = "http://www.w3.org/2001/XMLSchema";
				ns.Prefix = "xs";

				ValidatePrefix(prefixes, ns);

				if (mNamespaceMap.ContainsKey(ns.Namespace) == false) {
					mNamespaceMap.Add(ns.Namespace, ns);
				}

				// Sources are filtered and mapped in project order. Type references are recorded
				// only for target types already present in the shared maps, that is types defined
				// in the same source or in an earlier one.
				foreach (SchemaSource source in project.Sources) {
					source.ApplyFilters();
					MapSchemaItems(source);
				}
			}
		}

		/// <summary>
		/// Registers all named items of one source first, then records reverse references. The
		/// registration loops must come first, so that a reference to a type defined later in the
		/// same source is still found in the maps.
		/// </summary>
		private void MapSchemaItems(SchemaSource source) {
			foreach (SchemaElement element in source.Elements) {
				string elementName = source.Requalify(element.QualifiedName);
				if (mElementMap.ContainsKey(elementName) == false) {
					mElementMap.Add(elementName, element);
				}
			}

			foreach (SchemaAttribute attribute in source.Attributes) {
				string attributeName = source.Requalify(attribute.QualifiedName);
				if (mAttributeMap.ContainsKey(attributeName) == false) {
					mAttributeMap.Add(attributeName, attribute);
				}
			}

			foreach (SchemaSimpleType simpleType in source.SimpleTypes) {
				string simpleTypeName = source.Requalify(simpleType.QualifiedName);
				if (mSimpleTypeMap.ContainsKey(simpleTypeName) == false) {
					mSimpleTypeMap.Add(simpleTypeName, simpleType);
				}
			}

			foreach (SchemaComplexType complexType in source.ComplexTypes) {
				string complexTypeName = source.Requalify(complexType.QualifiedName);
				if (mComplexTypeMap.ContainsKey(complexTypeName) == false) {
					mComplexTypeMap.Add(complexTypeName, complexType);
				}
			}

			// Second pass over the elements records the type an element names. For anonymous-typed
			// elements (TypeName null) it also records the elements in their inline content model
			// and the attributes they declare.
			foreach (SchemaElement element in source.Elements) {
				string elementName = source.Requalify(element.QualifiedName);

				if (!element.Exclude && !element.IsAbstract && element.TypeName != null) {
					string typeName = source.Requalify(element.TypeName);
					// Example: an element whose TypeName requalifies to a registered, non-excluded
					// complex type is added under that type's name in mTypesReferencedByElements;
					// a TypeName naming a built-in type that no source defines is not recorded at
					// all.
					if ((mComplexTypeMap.ContainsKey(typeName) == true && mComplexTypeMap[typeName].Exclude == false) 
						|| (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false)) {
						if (mTypesReferencedByElements.ContainsKey(typeName) == false) {
							mTypesReferencedByElements.Add(typeName, new Dictionary<string, string>());
						}

						Dictionary<string, string> referenceList = mTypesReferencedByElements[typeName];
						// The inner dictionary acts as a set, so an element seen twice for the
						// same type is recorded once.
						if (referenceList.ContainsKey(elementName) == false) {
							referenceList.Add(elementName, null);
						}
					}
				}

				if (!element.Exclude && !element.IsAbstract && element.TypeName == null && element.ContentModel != null) {
					FindElementsReferencedByElements(source, elementName, element.ContentModel);
				}

				// Attributes are recorded only for anonymous-typed elements; a named type carries
				// its own attribute declarations.
				if (!element.Exclude && !element.IsAbstract && element.TypeName == null && element.Attributes != null) {
					foreach (SchemaAttribute attribute in element.Attributes) {
						string attributeName = source.Requalify(attribute.QualifiedName);

						if (!attribute.Exclude) {
							if (mAttributesReferencedByElements.ContainsKey(attributeName) == false) {
								mAttributesReferencedByElements.Add(attributeName, new Dictionary<string, string>());
							}

							Dictionary<string, string> referenceList = mAttributesReferencedByElements[attributeName];
							if (referenceList.ContainsKey(elementName) == false) {
								referenceList.Add(elementName, null);
							}
						}
					}
				}

			}

			// Attributes can only refer to simple types, so the complex type map is not consulted
			// here.
			foreach (SchemaAttribute attribute in source.Attributes) {
				if (!attribute.Exclude && attribute.TypeName != null) {
					string attributeName = source.Requalify(attribute.QualifiedName);
					string typeName = source.Requalify(attribute.TypeName);
					if (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false) {
						if (mTypesReferencedByAttributes.ContainsKey(typeName) == false) {
							mTypesReferencedByAttributes.Add(typeName, new Dictionary<string, string>());
						}

						Dictionary<string, string> referenceList = mTypesReferencedByAttributes[typeName];
						if (referenceList.ContainsKey(attributeName) == false) {
							referenceList.Add(attributeName, null);
						}
					}
				}
			}

			// Records simple types derived from other simple types through BaseType, so the base
			// type's topic can list its derived types.
			foreach (SchemaSimpleType simpleType in source.SimpleTypes) {
				if (!simpleType.Exclude && simpleType.BaseType != null) {
					string simpleTypeName = source.Requalify(simpleType.QualifiedName);
					string typeName = source.Requalify(simpleType.BaseType);
					if (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false) {
						if (mTypesReferencedBySimpleTypes.ContainsKey(typeName) == false) {
							mTypesReferencedBySimpleTypes.Add(typeName, new Dictionary<string, string>());
						}

						Dictionary<string, string> referenceList = mTypesReferencedBySimpleTypes[typeName];
						if (referenceList.ContainsKey(simpleTypeName) == false) {
							referenceList.Add(simpleTypeName, null);
						}
					}
				}
			}

			// Complex types are checked against both maps because their base type can be simple or
			// complex.
			foreach (SchemaComplexType complexType in source.ComplexTypes) {
				string complexTypeName = source.Requalify(complexType.QualifiedName);

				if (!complexType.Exclude && complexType.BaseType != null) {
					string typeName = source.Requalify(complexType.BaseType);
					if ((mComplexTypeMap.ContainsKey(typeName) == true && mComplexTypeMap[typeName].Exclude == false) 
						|| (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false)) { 
						if (mTypesReferencedByComplexTypes.ContainsKey(typeName) == false) {
							mTypesReferencedByComplexTypes.Add(typeName, new Dictionary<string, string>());
						}

						Dictionary<string, string> referenceList = mTypesReferencedByComplexTypes[typeName];
						if (referenceList.ContainsKey(complexTypeName) == false) {
							referenceList.Add(complexTypeName, null);
						}
					}
				}

				// Elements nested anywhere in the complex type's content model are recorded by
				// FindElementsReferencedByComplexTypes.
				if (!complexType.Exclude && complexType.ContentModel != null) {
					FindElementsReferencedByComplexTypes(source, complexTypeName, complexType.ContentModel);
				}

				// Excluded attributes are not recorded, so they never show up in a "referenced by"
				// list.
				if (!complexType.Exclude && complexType.Attributes != null) {
					foreach (SchemaAttribute attribute in complexType.Attributes) {
						if (!attribute.Exclude) {
							string attributeName = source.Requalify(attribute.QualifiedName);
							if (mAttributesReferencedByComplexTypes.ContainsKey(attributeName) == false) {
								mAttributesReferencedByComplexTypes.Add(attributeName, new Dictionary<string, string>());
							}

							Dictionary<string, string> referenceList = mAttributesReferencedByComplexTypes[attributeName];
							if (referenceList.ContainsKey(complexTypeName) == false) {
								referenceList.Add(complexTypeName, null);
							}
						}
					}
				}
			}
}

		/// <summary>
		/// Walks a compositor depth first. Element particles that are neither excluded nor abstract
		/// are recorded against name, and nested compositors are entered with the same name, so
		/// elements at every depth point back to the one complex type. Other particle kinds are
		/// ignored.
		/// </summary>
		private void FindElementsReferencedByComplexTypes(SchemaSource source, string name, SchemaCompositor compositor) {
			foreach (SchemaParticle particle in compositor.Particles) {
				SchemaElement element = particle as SchemaElement;
				if (element != null) {
					if (!element.Exclude && !element.IsAbstract) {
						string elementName = source.Requalify(element.QualifiedName);
						if (mElementsReferencedByComplexTypes.ContainsKey(elementName) == false) {
							mElementsReferencedByComplexTypes.Add(elementName, new Dictionary<string, string>());
						}

						Dictionary<string, string> referenceList = mElementsReferencedByComplexTypes[elementName];
						if (referenceList.ContainsKey(name) == false) {
							referenceList.Add(name, null);
						}
					}
				} else {
					SchemaCompositor childCompositor = particle as SchemaCompositor;
					if (childCompositor != null) {
						FindElementsReferencedByComplexTypes(source, name, childCompositor);
					}
				}
			}
		}

		/// <summary>
		/// Same walk as FindElementsReferencedByComplexTypes, but records into
		/// mElementsReferencedByElements for the inline content of an anonymous-typed element.
		/// </summary>
		private void FindElementsReferencedByElements(SchemaSource source, string name, SchemaCompositor compositor) {
			foreach (SchemaParticle particle in compositor.Particles) {
				SchemaElement element = particle as SchemaElement;
				if (element != null) {
					if (!element.Exclude && !element.IsAbstract) {
						string elementName = source.Requalify(element.QualifiedName);
						if (mElementsReferencedByElements.ContainsKey(elementName) == false) {
							mElementsReferencedByElements.Add(elementName, new Dictionary<string, string>());
						}

						Dictionary<string, string> referenceList = mElementsReferencedByElements[elementName];
						if (referenceList.ContainsKey(name) == false) {
							referenceList.Add(name, null);
						}
					}
				} else {
					SchemaCompositor childCompositor = particle as SchemaCompositor;
					if (childCompositor != null) {
						FindElementsReferencedByElements(source, name, childCompositor);
					}
				}
			}
		}

		/// <summary>
		/// Makes ns.Prefix unique among the namespaces seen so far and registers it; the first
		/// namespace to claim a prefix keeps it. Example: with "a" and "a2" already held by other
		/// namespaces, a third namespace asking for "a" ends up as "a3", because the ordinal loop
		/// starts at 2 and counts up to the first free key.
		/// </summary>
		private void ValidatePrefix(Dictionary<string, SchemaNamespace> prefixMap, SchemaNamespace ns) {
			// A null prefix is treated as the empty default prefix, so the string checks below
			// never see null.
			if (ns.Prefix == null) {
				ns.Prefix = string.Empty;
			}

			// Only one namespace may hold the empty prefix; any other is given "uns" instead, and
			// if "uns" is already held by a different namespace the ordinal step below turns it
			// into uns2 and so on.
			if (ns.Prefix.Length == 0 
				&& prefixMap.ContainsKey(ns.Prefix) == true 
				&& prefixMap[ns.Prefix].Namespace != ns.Namespace) {
				ns.Prefix = "uns";
			}

			if (prefixMap.ContainsKey(ns.Prefix) == true 
				&& prefixMap[ns.Prefix].Namespace != ns.Namespace) {
				int ord = 2;
				while (prefixMap.ContainsKey(ns.Prefix + ord.ToString()) == true) {
					ord += 1;
				}
				ns.Prefix = ns.Prefix + ord.ToString();
			}

			// A namespace that is validated again under its own prefix is already registered and
			// is not added twice.
			if (prefixMap.ContainsKey(ns.Prefix) == false) {
				prefixMap.Add(ns.Prefix, ns);
			}
		}
		/// <summary>
		/// Create a new instance of SchemaReferenceContent.
		/// </summary>
		/// <remarks>
		/// A parameterless SchemaReferenceContent instance is created by the
		/// XmlSerializer.Deserialize when a SchemaReferenceContent instance is
		/// being read from a serialized file.
		/// </remarks>
		public SchemaReferenceContent() { 
				// All maps start empty here. Project data, the text map and the current-source
				// fields are filled only by the project constructor, the TextMap property or Map.
				Name = "Schema Reference";
			mElementMap = new Dictionary<string, SchemaElement>();
			mAttributeMap = new Dictionary<string, SchemaAttribute>();
			mSimpleTypeMap = new Dictionary<string, SchemaSimpleType>();
			mComplexTypeMap = new Dictionary<string, SchemaComplexType>();
			mNamespaceMap = new Dictionary<string, SchemaNamespace>();
			mSubstitutionGroupMap = new Dictionary<string, List<SchemaParticle>>();

			mTypesReferencedByAttributes = new Dictionary<string, Dictionary<string, string>>();
			mTypesReferencedByElements = new Dictionary<string, Dictionary<string, string>>();
			mTypesReferencedBySimpleTypes = new Dictionary<string, Dictionary<string, string>>();
			mTypesReferencedByComplexTypes = new Dictionary<string, Dictionary<string, string>>();
			mElementsReferencedByComplexTypes = new Dictionary<string, Dictionary<string, string>>();
			mElementsReferencedByElements = new Dictionary<string, Dictionary<string, string>>();
			mAttributesReferencedByComplexTypes = new Dictionary<string, Dictionary<string, string>>();
			mAttributesReferencedByElements = new Dictionary<string, Dictionary<string, string>>();

            AutonumberTopics = true;
		}

		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the language text used for headings and labels.
		/// </summary>
		public override SortedDictionary<string, string> TextMap {
			get {
				return mTextMap;
			}
			set {
				mTextMap = value;
			}
		}

		/// <summary>
		/// Gets or sets the map for elements in substitution groups.
		/// </summary>
		public Dictionary<string, List<SchemaParticle>> SubstitutionGroupMap {
			get {
				return mSubstitutionGroupMap;
			}
			set {
				mSubstitutionGroupMap = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the source to be generated.
		/// </summary>
		[TypeConverter(typeof(SourceList))]
		public override string Source { 
			get {
				return mSourceName;
			}
			// Must be set before Map(List<Source>, XmlWriter) is called.
			set {
				mSourceName = value;
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// Generate the content for a simulated Xsd.
		/// </summary>
		/// <param name="sources">The sources in the publication.</param>
		/// <param name="writer">The XML writer to write to.</param>
		/// <exception cref="ArgumentNullException">Thrown if either source or Writer is null.</exception>
		public override void Map(List<Source> sources, XmlWriter writer) {
			// Resolves mSourceName against the publication's sources and hands the result to the
			// SchemaSource overload.
			if (sources == null) {
				throw new ArgumentNullException("sources");
			}
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (mSourceName == null) {
				throw new InvalidOperationException("Source property must be set.");
			}
			if (Settings == null) {
				throw new InvalidOperationException("Settings property must be set.");
			}

			// MakeSourceMap throws ArgumentException if two sources share a Name, and the indexer
			// throws KeyNotFoundException if mSourceName is not among them. A source that is not a
			// SchemaSource becomes null through as, which the overload rejects with
			// ArgumentNullException.
			Dictionary<string, Source> sourceMap = MakeSourceMap(sources);
			Map(sourceMap[mSourceName] as SchemaSource, writer);
		}

		private static Dictionary<string, Source> MakeSourceMap(List<Source> sources) {
			Dictionary<string, Source> map = new Dictionary<string, Source>();

			foreach (Source source in sources) {
				map.Add(source.Name, source);
			}

			return map;
		}

		/// <summary>
		/// Generate the content for a schema.
		/// </summary>
		/// <param name="source">The schema.</param>
		/// <param name="writer">The XML writer to write to.</param>
		/// <exception cref="ArgumentNullException">Thrown if either source or Writer is null.</exception>
		public void Map(SchemaSource source, XmlWriter writer) {
			// Writes one topic section for the source and nests the see-also list and all group
			// and item topics inside it; the last WriteEndElement closes it.
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (Settings == null) {
				throw new InvalidOperationException("Settings property must be set.");
			}

			// These three fields are the shared state read by every Map*Topics, MapAttributes and
			// MapParticles call. Each Map call replaces the values left by the previous source.
			mProject = Settings as SchemaProject;
			mSource = source;
			mAnnotationMap = Annotation.ListToDictionary(source.Annotations);
			// The SchemaTitle format receives the source name as {0} and is passed as the title
			// argument; the Title, Description and Remarks used below are taken from the returned
			// annotated copy.
			SchemaSource annotatedSource = source.ApplyAnnotations(source, mAnnotationMap, string.Format(mTextMap["SchemaTitle"], source.Name));

			writer.WriteStartElement("section");
			// The root id is built from the source Name, while the group topic ids below use the
			// target namespace URI when one exists.
			writer.WriteAttributeString("xml:id", GenerateId(source.Name, "Sources"));
			writer.WriteAttributeString("role", "topic");
			writer.WriteElementString("title", annotatedSource.Title);
			writer.WriteStartElement("info");
			writer.WriteStartElement("keywordset");
			writer.WriteElementString("keyword", annotatedSource.Title);
			writer.WriteEndElement();
			writer.WriteEndElement();
			
			// Schema comments

			if (mProject.IncludeSchemaComments) {
				// A description with no nodes counts as missing, so no empty section is written.
				if (annotatedSource.Description != null && annotatedSource.Description.Nodes.Count > 0) {
					writer.WriteStartElement("section");
					writer.WriteAttributeString("role", "inline");
					writer.WriteElementString("title", mTextMap["SchemaDescriptionHeading"]);
					WriteDescription(writer, annotatedSource.Description);
					writer.WriteEndElement();
				}
			}

			// Schema definition
			if (source.TargetNamespace != null) {
				if (mProject.IncludeNamespaceDefinition) {
					if (source.TargetNamespace.Namespace != null && source.TargetNamespace.Namespace.Length > 0) {
						writer.WriteStartElement("section");
						writer.WriteAttributeString("role", "inline");
						writer.WriteElementString("title", mTextMap["SchemaNamespaceHeading"]);
						WriteDescription(writer, source.TargetNamespace.Namespace);
						writer.WriteEndElement();
					}
				}

				if (mProject.IncludeNamespacePrefix) {
					if (source.TargetNamespace.Prefix != null && source.TargetNamespace.Prefix.Length > 0) {
						writer.WriteStartElement("section");
						writer.WriteAttributeString("role", "inline");
						writer.WriteElementString("title", mTextMap["SchemaPrefixHeading"]);
						WriteDescription(writer, source.TargetNamespace.Prefix);
						writer.WriteEndElement();
					}
				}
			}

			// Schema remarks

			if (mProject.IncludeSchemaRemarks) {
				if (annotatedSource.Remarks != null && annotatedSource.Remarks.Nodes.Count > 0) {
					writer.WriteStartElement("section");
					writer.WriteAttributeString("role", "inline");
					writer.WriteElementString("title", mTextMap["SchemaRemarksHeading"]);
					WriteDescription(writer, annotatedSource.Remarks);
					writer.WriteEndElement();
				}
			}

			// See also

			writer.WriteStartElement("section");
			writer.WriteAttributeString("role", "inline");

			writer.WriteElementString("title", mTextMap["SchemaSeeAlsoHeading"]);

			writer.WriteStartElement("simplelist");
			writer.WriteAttributeString("type", "inline");

			// Group topic ids use the target namespace URI if present and the source name
			// otherwise. MapElementTopics and the other group writers compute the id part the same
			// way, so these links resolve to the ids they write.
			string sourceName = mSource.Name;
			if (mSource.TargetNamespace != null && mSource.TargetNamespace.Namespace != null) {
				sourceName = mSource.TargetNamespace.Namespace;
			}

			// Each see-also entry is written under the same condition that later decides whether
			// the matching group topic is written, so no link points at a topic that is never
			// produced.
			if (source.ExcludeAllElements == false && source.Elements.Count > 0) {
				WriteLinkMember(writer, mTextMap["ElementsTopicTitle"], GenerateIdRef(sourceName, "Elements"));
			}
			if (source.ExcludeAllAttributes == false && source.Attributes.Count > 0 && mProject.OmitAttributeTopics == false) {
				WriteLinkMember(writer, mTextMap["AttributesTopicTitle"], GenerateIdRef(sourceName, "Attributes"));
			}
			if (source.ExcludeAllComplexTypes == false && source.ComplexTypes.Count > 0) {
				WriteLinkMember(writer, mTextMap["ComplexTypesTopicTitle"], GenerateIdRef(sourceName, "Complex Types"));
			}
			if (source.ExcludeAllSimpleTypes == false && source.SimpleTypes.Count > 0) {
				WriteLinkMember(writer, mTextMap["SimpleTypesTopicTitle"], GenerateIdRef(sourceName, "Simple Types"));
			}

			writer.WriteEndElement();

			writer.WriteEndElement();

			if (source.ExcludeAllElements == false && source.Elements.Count > 0) {
				MapElementTopics(writer, source.Elements);
			}

			// With OmitAttributeTopics on, no attribute topics exist; attributes then appear only
			// in the tables that MapAttributes writes inside element and complex type topics.
			if (source.ExcludeAllAttributes == false && source.Attributes.Count > 0 && mProject.OmitAttributeTopics == false) {
				MapAttributeTopics(writer, source.Attributes);
			}

			if (source.ExcludeAllComplexTypes == false && source.ComplexTypes.Count > 0) {
				MapComplexTypeTopics(writer, source.ComplexTypes);
			}

			if (source.ExcludeAllSimpleTypes == false && source.SimpleTypes.Count > 0) {
				MapSimpleTypeTopics(writer, source.SimpleTypes);
			}

			writer.WriteEndElement();				
		}

		/// <summary>
		/// Writes the complex types group topic: an optional description, a summary table with one
		/// row per non-excluded type, then one nested topic per non-excluded type. The Summary
		/// placeholder goes through ApplyAnnotations under the group name "Complex Types", which
		/// supplies the group title and description.
		/// </summary>
		private void MapComplexTypeTopics(XmlWriter writer, List<SchemaComplexType> complexTypes) {
				Summary summaryInfo = new Summary(null, null, string.Empty, null);
				IDescribable summary = mSource.ApplyAnnotations(summaryInfo, "Complex Types", mAnnotationMap, string.Format(mTextMap["ComplexTypesTitle"], mSource.Name));

				string complexTypeSource = mSource.Name;
				if (mSource.TargetNamespace != null && mSource.TargetNamespace.Namespace != null) {
					complexTypeSource = mSource.TargetNamespace.Namespace;
				}

				writer.WriteStartElement("section");
				writer.WriteAttributeString("xml:id", GenerateId(complexTypeSource, "Complex Types"));
				writer.WriteAttributeString("role", "topic");
				writer.WriteElementString("title", summary.Title);
				writer.WriteStartElement("info");
				writer.WriteStartElement("keywordset");
				writer.WriteElementString("keyword", mTextMap["ComplexTypesTopicTitle"]);
				writer.WriteEndElement();
				writer.WriteEndElement();

				if (summary.Description != null && summary.Description.Nodes.Count > 0) {
					writer.WriteStartElement("section");
					writer.WriteAttributeString("role", "inline");
					writer.WriteElementString("title", mTextMap["ComplexTypesTopicDescription"]);
					WriteDescription(writer, summary.Description);
					writer.WriteEndElement();
				}


				// Summary table

				writer.WriteStartElement("section");
				writer.WriteAttributeString("role", "inline");
				writer.WriteElementString("title", mTextMap["ComplexTypesTopicTitle"]);				

				writer.WriteStartElement("informaltable");
				writer.WriteAttributeString("class", "reference");

				// The header's column count has to match the cells written per row below: two
				// columns when descriptions are shown, one otherwise.
				if (mProject.IncludeComplexTypeComments) {
					WriteColumnWidthElement(writer, "35%");
					WriteColumnWidthElement(writer, "65%");

					writer.WriteStartElement("thead");
					writer.WriteStartElement("tr");

					WriteColumnHeadingElement(writer, mTextMap["ComplexTypeNameHeading"]);
					WriteColumnHeadingElement(writer, mTextMap["ComplexTypeDescriptionHeading"]);

				}
				else {
					WriteColumnWidthElement(writer, "100%");

					writer.WriteStartElement("thead");
					writer.WriteStartElement("tr");

					WriteColumnHeadingElement(writer, mTextMap["ComplexTypeNameHeading"]);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();

				writer.WriteStartElement("tbody");
				foreach (SchemaComplexType complexType in complexTypes) {
					if (complexType.Exclude == false) {
						IDescribable complexTypeSummary = mSource.ApplyAnnotations(complexType, "Complex Types", mAnnotationMap, complexType.Title);
						writer.WriteStartElement("tr");
						if (mProject.IncludeComplexTypeComments) {
							WriteLinkCell(writer, FormatComplexTypeName(complexType), GenerateIdRef(mSource.Requalify(complexType.QualifiedName), "Complex Types"));
							// When descriptions are shown but this one is missing and not flagged
							// as an error, WriteDescriptionCell is still called, so every row
							// keeps two cells under the two-column header.
							if (complexTypeSummary.Description == null || complexTypeSummary.Description.Nodes.Count == 0) {
								if (mProject.MarkMissingDescriptions) {
									WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
								}
								else {
									WriteDescriptionCell(writer, complexTypeSummary.Description);
								}
							}
							else {
								WriteDescriptionCell(writer, complexTypeSummary.Description);
							}
						}
						else {
							WriteLinkCell(writer, FormatComplexTypeName(complexType), GenerateIdRef(mSource.Requalify(complexType.QualifiedName), "Complex Types"));
						}
						writer.WriteEndElement();
					}
				}

				// These three ends close tbody, informaltable and the summary section, in that
				// order.
				writer.WriteEndElement();
				writer.WriteEndElement();

				writer.WriteEndElement();

				// Second loop over the same list writes one topic per type; ids come from the
				// requalified name, matching the links in the summary table.
				foreach (SchemaComplexType complexType in complexTypes) {
					if (complexType.Exclude == false) {
						SchemaComplexType annotatedComplexType = mSource.ApplyAnnotations(complexType, mAnnotationMap, string.Format(mTextMap["ComplexTypeTitle"], FormatComplexTypeName(complexType)));

						writer.WriteStartElement("section");
						writer.WriteAttributeString("xml:id", GenerateId(mSource.Requalify(complexType.QualifiedName), "Complex Types"));
						writer.WriteAttributeString("role", "topic");
						writer.WriteElementString("title", annotatedComplexType.Title);
						writer.WriteElementString("titleabbrev", FormatComplexTypeName(complexType));
						writer.WriteStartElement("info");
						writer.WriteStartElement("keywordset");
						writer.WriteElementString("keyword", complexType.LocalName);
						writer.WriteEndElement();
						writer.WriteEndElement();

						
						// Description

						if (mProject.IncludeComplexTypeComments) {
							// The description section appears when there is a description, or when
							// missing descriptions are to be flagged; in the flagged case
							// errortext takes the place of the description.
							if ((mProject.MarkMissingDescriptions == true || annotatedComplexType.Description != null && annotatedComplexType.Description.Nodes.Count > 0)) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["ComplexTypeDescriptionHeading"]);
								if (annotatedComplexType.Description == null || annotatedComplexType.Description.Nodes.Count == 0) {
									if (mProject.MarkMissingDescriptions) {
										writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
									}
									else {
										WriteDescription(writer, annotatedComplexType.Description);
									}
								}
								else {
									WriteDescription(writer, annotatedComplexType.Description);
								}
								writer.WriteEndElement();
							}
						}

						// Derivation

						if (mProject.IncludeComplexTypeBaseType && complexType.BaseType != null) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ComplexTypeDerivedByHeading"]);
							
							string format = null;
							string link = null;

							// Format strings are XML-encoded because the composed text is written
							// with WriteRaw; the None case uses "{0}", so only the base type's
							// name or link appears. Any other enum value throws
							// InvalidOperationException.
							switch (complexType.DerivedBy) {
								case SchemaDerivationType.Extension:
									format = XmlEncode(mTextMap["ComplexTypeDerivedByExtending"]);
									break;
								case SchemaDerivationType.Restriction:
									format = XmlEncode(mTextMap["ComplexTypeDerivedByRestricting"]);
									break;
								case SchemaDerivationType.Union:
									format = XmlEncode(mTextMap["ComplexTypeDerivedByUnion"]);
									break;
								case SchemaDerivationType.Substitution:
									format = XmlEncode(mTextMap["ComplexTypeDerivedBySubstitution"]);
									break;
								case SchemaDerivationType.List:
									format = XmlEncode(mTextMap["ComplexTypeDerivedByList"]);
									break;
								case SchemaDerivationType.None:
									format = XmlEncode("{0}");
									break;
								default:
									throw new InvalidOperationException("Unexpected derived by type: " + complexType.DerivedBy);
							}

							string baseTypeName = mSource.Requalify(complexType.BaseType);

							// IsBaseComplex picks the map in which the base type is looked up. A
							// link is made only to a mapped, non-excluded type; otherwise the
							// encoded plain name is used, so a base type that no project source
							// defines appears as text.
							if (complexType.IsBaseComplex) {
								if (mComplexTypeMap.ContainsKey(baseTypeName) == true && mComplexTypeMap[baseTypeName].Exclude == false) {
									link = FormatLinkElement(FormatComplexTypeName(mComplexTypeMap[baseTypeName]), GenerateIdRef(baseTypeName, "Complex Types"));
								}
								else {
									link = XmlEncode(FormatComplexTypeName(complexType.BaseType));
								}
							}
							else {
								if (mSimpleTypeMap.ContainsKey(baseTypeName) == true && mSimpleTypeMap[baseTypeName].Exclude == false) {
									link = FormatLinkElement(FormatSimpleTypeName(mSimpleTypeMap[baseTypeName]), GenerateIdRef(baseTypeName, "Simple Types"));
								}
								else {
									link = XmlEncode(FormatSimpleTypeName(complexType.BaseType));
								}
							}

							writer.WriteStartElement("para");
							// {0} in the format receives either the link markup or the encoded
							// plain name.
							writer.WriteRaw(string.Format(format, link));
							writer.WriteEndElement();
							writer.WriteEndElement();
						}

						// Attributes

						MapAttributes(writer, complexType.Attributes, mAnnotationMap);

						// Contents 

						if (complexType.ContentModel != null) {
							MapContents(writer, complexType.ContentModel, complexType.ContentType, mAnnotationMap);
						}

						// Types referencing this complex types

						string name = mSource.Requalify(complexType.QualifiedName);

						// The section opens if either reference map holds this type; referrers
						// that are excluded, or abstract elements, are then skipped one by one.
						if (mProject.IncludeComplexTypeReferences) {
							if (mTypesReferencedByElements.ContainsKey(name) == true 
								|| mTypesReferencedByComplexTypes.ContainsKey(name) == true) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["ComplexTypeReferencedByHeading"]);
								writer.WriteStartElement("itemizedlist");

								if (mTypesReferencedByElements.ContainsKey(name) == true) {
									Dictionary<string, string> referenceList = mTypesReferencedByElements[name];
									foreach (string key in referenceList.Keys) {
										// Referrer keys were recorded from requalified names of
										// items registered in the same maps, so they are found
										// there.
										SchemaElement element = mElementMap[key];
										if (element.Exclude == false && element.IsAbstract == false) {
											writer.WriteStartElement("listitem");
											string elementLink = FormatLinkElement(FormatElementName(element, false), GenerateIdRef(mSource.Requalify(element.QualifiedName), "Elements"));
											writer.WriteRaw(string.Format(XmlEncode(mTextMap["ComplexTypeReferencedByElement"]), elementLink));
											writer.WriteEndElement();
										}
									}
								}

								if (mTypesReferencedByComplexTypes.ContainsKey(name) == true) {
									Dictionary<string, string> referenceList = mTypesReferencedByComplexTypes[name];
									foreach (string key in referenceList.Keys) {
										SchemaComplexType referrer = mComplexTypeMap[key];
										if (referrer.Exclude == false) {
											writer.WriteStartElement("listitem");
											string complexTypeLink = FormatLinkElement(FormatComplexTypeName(referrer), GenerateIdRef(mSource.Requalify(referrer.QualifiedName), "Complex Types"));
											writer.WriteRaw(string.Format(XmlEncode(mTextMap["ComplexTypeReferencedByComplexType"]), complexTypeLink));
											writer.WriteEndElement();
										}
									}
								}

								writer.WriteEndElement();
								writer.WriteEndElement();
							}
						}

						// Complex type remarks

						if (mProject.IncludeComplexTypeRemarks) {
							if (annotatedComplexType.Remarks != null && annotatedComplexType.Remarks.Nodes.Count > 0) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["ComplexTypeRemarksHeading"]);
								WriteDescription(writer, annotatedComplexType.Remarks);
								writer.WriteEndElement();
							}
						}

						// Complex type definition

						if (mProject.IncludeComplexTypeDefinition) {
							if (complexType.Definition != null) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["ComplexTypeDefinitionHeading"]);
								// Only sources of type "Xsd" go through FormatXml; definitions
								// from other source types are listed verbatim.
								WriteProgramListing(writer, mSource.SourceType == "Xsd" ? FormatXml(complexType.Definition) : complexType.Definition);
								writer.WriteEndElement();
							}
						}
						writer.WriteEndElement();
					}
				}

				writer.WriteEndElement();
			}

		/// <summary>
		/// Re-indents an XML fragment with two spaces and removes the declarations of the XML
		/// Schema namespace under the xsd and xs prefixes. LoadXml throws XmlException on text that
		/// is not well-formed, and the finally block still closes both writers.
		/// </summary>
		private string FormatXml(string xml) {
			StringWriter textWriter = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(textWriter);
			XmlDocument document = new XmlDocument();
			// A null XmlResolver keeps LoadXml from resolving external DTDs or entities.
			document.XmlResolver = null;
			try {
				document.LoadXml(xml);
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 2;
				writer.IndentChar = ' ';
				document.WriteContentTo(writer);
				writer.Flush();
				writer.Close();
				textWriter.Close();
				// The declarations are matched as literal text, so only ones written with a single
				// leading space and double quotes are removed.
				return textWriter.ToString().Replace(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "").Replace(" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"", "");
			}
			finally {
				textWriter.Close();
				writer.Close();
			}
		}

		/// <summary>
		/// Writes the simple types group topic in the same layout as the complex types one, adding
		/// restriction and enumeration sections and four kinds of referrers to each type topic.
		/// </summary>
		private void MapSimpleTypeTopics(XmlWriter writer, List<SchemaSimpleType> simpleTypes) {
				Summary summaryInfo = new Summary(null, null, string.Empty, null);
				IDescribable summary = mSource.ApplyAnnotations(summaryInfo, "Simple Types", mAnnotationMap, string.Format(mTextMap["SimpleTypesTitle"], mSource.Name));

				string simpleTypeSource = mSource.Name;
				if (mSource.TargetNamespace != null && mSource.TargetNamespace.Namespace != null) {
					simpleTypeSource = mSource.TargetNamespace.Namespace;
				}

				writer.WriteStartElement("section");
				writer.WriteAttributeString("xml:id", GenerateId(simpleTypeSource, "Simple Types"));
				writer.WriteAttributeString("role", "topic");
				writer.WriteElementString("title", summary.Title);
				writer.WriteStartElement("info");
				writer.WriteStartElement("keywordset");
				writer.WriteElementString("keyword", mTextMap["SimpleTypesTopicTitle"]);
				writer.WriteEndElement();
				writer.WriteEndElement();

				if (summary.Description != null && summary.Description.Nodes.Count > 0) {
					writer.WriteStartElement("section");
					writer.WriteAttributeString("role", "inline");
					writer.WriteElementString("title", mTextMap["SimpleTypesTopicDescription"]);
					WriteDescription(writer, summary.Description);
					writer.WriteEndElement();
				}

				// Summary Table

				writer.WriteStartElement("section");
				writer.WriteAttributeString("role", "inline");
				writer.WriteElementString("title", mTextMap["SimpleTypesTopicTitle"]);				

				writer.WriteStartElement("informaltable");
				writer.WriteAttributeString("class", "reference");

				// The header's column count must match the cells written per row below.
				if (mProject.IncludeSimpleTypeComments) {

					// Write column element

					WriteColumnWidthElement(writer, "35%");
					WriteColumnWidthElement(writer, "65%");

					writer.WriteStartElement("thead");
					writer.WriteStartElement("tr");

					WriteColumnHeadingElement(writer, mTextMap["SimpleTypeNameHeading"]);
					WriteColumnHeadingElement(writer, mTextMap["SimpleTypeDescriptionHeading"]);

				}
				else {
					WriteColumnWidthElement(writer, "100%");

					writer.WriteStartElement("thead");
					writer.WriteStartElement("tr");

					WriteColumnHeadingElement(writer, mTextMap["SimpleTypeNameHeading"]);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();

				writer.WriteStartElement("tbody");
				foreach (SchemaSimpleType simpleType in simpleTypes) {
					if (simpleType.Exclude == false) {
						IDescribable simpleTypeSummary = mSource.ApplyAnnotations(simpleType, "Simple Types", mAnnotationMap, simpleType.Title);
						writer.WriteStartElement("tr");
						if (mProject.IncludeSimpleTypeComments) {
							WriteLinkCell(writer, FormatSimpleTypeName(simpleType), GenerateIdRef(mSource.Requalify(simpleType.QualifiedName), "Simple Types"));
							// A missing description still gets a description cell unless it is
							// flagged, so each row keeps two cells.
							if (simpleTypeSummary.Description == null || simpleTypeSummary.Description.Nodes.Count == 0) {
								if (mProject.MarkMissingDescriptions) {
									WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
								}
								else {
									WriteDescriptionCell(writer, simpleTypeSummary.Description);
								}
							}
							else {
								WriteDescriptionCell(writer, simpleTypeSummary.Description);
							}
						}
						else {
							WriteLinkCell(writer, FormatSimpleTypeName(simpleType), GenerateIdRef(mSource.Requalify(simpleType.QualifiedName), "Simple Types"));
						}
						writer.WriteEndElement();
					}
				}

				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();

				foreach (SchemaSimpleType simpleType in simpleTypes) {
					if (simpleType.Exclude == false) {
						SchemaSimpleType annotatedSimpleType = mSource.ApplyAnnotations(simpleType,  mAnnotationMap, string.Format(mTextMap["SimpleTypeTitle"], FormatSimpleTypeName(simpleType)));

						writer.WriteStartElement("section");
						writer.WriteAttributeString("xml:id", GenerateId(mSource.Requalify(simpleType.QualifiedName), "Simple Types"));
						writer.WriteAttributeString("role", "topic");
						writer.WriteElementString("title", annotatedSimpleType.Title);
						writer.WriteElementString("titleabbrev", FormatSimpleTypeName(simpleType));
						writer.WriteStartElement("info");
						writer.WriteStartElement("keywordset");
						writer.WriteElementString("keyword", simpleType.LocalName);
						writer.WriteEndElement();
						writer.WriteEndElement();
						
						// Description

						if (mProject.IncludeSimpleTypeComments) {
							if (mProject.MarkMissingDescriptions == true || annotatedSimpleType.Description != null && annotatedSimpleType.Description.Nodes.Count > 0) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["SimpleTypeDescriptionHeading"]);
								if (annotatedSimpleType.Description == null || annotatedSimpleType.Description.Nodes.Count == 0) {
									if (mProject.MarkMissingDescriptions) {
										writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
									}
									else {
										WriteDescription(writer, annotatedSimpleType.Description);
									}
								}
								else {
									WriteDescription(writer, annotatedSimpleType.Description);
								}
								writer.WriteEndElement();
							}
						}

						// Base type

						if (mProject.IncludeSimpleTypeBaseType && simpleType.BaseType != null) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["SimpleTypeDerivedByHeading"]);
							
							string format = null;
							string link = null;

							// Same derivation formats as for complex types, drawn from the simple
							// type keys of the text map.
							switch (simpleType.DerivedBy) {
								case SchemaDerivationType.Extension:
									format = XmlEncode(mTextMap["SimpleTypeDerivedByExtending"]);
									break;
								case SchemaDerivationType.Restriction:
									format = XmlEncode(mTextMap["SimpleTypeDerivedByRestricting"]);
									break;
								case SchemaDerivationType.Union:
									format = XmlEncode(mTextMap["SimpleTypeDerivedByUnion"]);
									break;
								case SchemaDerivationType.Substitution:
									format = XmlEncode(mTextMap["SimpleTypeDerivedBySubstitution"]);
									break;
								case SchemaDerivationType.List:
									format = XmlEncode(mTextMap["SimpleTypeDerivedByList"]);
									break;
								case SchemaDerivationType.None:
									format = XmlEncode("{0}");
									break;
								default:
									throw new InvalidOperationException("Unexpected derived by type: " + simpleType.DerivedBy);
							}

							string baseTypeName = mSource.Requalify(simpleType.BaseType);

							// A base type is linked only when it is a mapped, non-excluded simple
							// type; otherwise its encoded name is shown.
							if (mSimpleTypeMap.ContainsKey(baseTypeName) == true && mSimpleTypeMap[baseTypeName].Exclude == false) {
								link = FormatLinkElement(FormatSimpleTypeName(mSimpleTypeMap[baseTypeName]), GenerateIdRef(baseTypeName, "Simple Types"));
							}
							else {
								link = XmlEncode(FormatSimpleTypeName(simpleType.BaseType));
							}

							writer.WriteStartElement("para");
							writer.WriteRaw(string.Format(format, link));
							writer.WriteEndElement();
							writer.WriteEndElement();
						}

						// Restrictions

						if (mProject.IncludeSimpleTypeRestrictions) {
							if (simpleType.Restrictions.Count > 0) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["SimpleTypeRestrictionsHeading"]);
								writer.WriteStartElement("itemizedlist");

								foreach (string item in simpleType.Restrictions) {
									writer.WriteStartElement("listitem");
									// Each restriction is "Name|value" or a bare name. "Length|5"
									// selects the text key "RestrictionLength" with {0} set to
									// "5", while a bare "Length" passes an empty string. A name
									// with no matching text key throws KeyNotFoundException.
									string[] parts = item.Split(new char[]{'|'});
									writer.WriteElementString("para", string.Format(mTextMap["Restriction" + parts[0]], parts.Length > 1 ? parts[1] : string.Empty));
									writer.WriteEndElement();
								}

								writer.WriteEndElement();
								writer.WriteEndElement();
							}
						}

						// Enumerations

						if (mProject.IncludeSimpleTypeEnumerations) {
							if (simpleType.Enumerations.Count > 0) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["SimpleTypeEnumerationHeading"]);

								writer.WriteStartElement("informaltable");
								writer.WriteAttributeString("class", "reference");

								if (mProject.IncludeSimpleTypeComments) {
									WriteColumnWidthElement(writer, "35%");
									WriteColumnWidthElement(writer, "65%");

									writer.WriteStartElement("thead");
									writer.WriteStartElement("tr");

									WriteColumnHeadingElement(writer, mTextMap["SimpleTypeEnumerationValueHeading"]);
									WriteColumnHeadingElement(writer, mTextMap["SimpleTypeEnumerationDescriptionHeading"]);
								}
								else {
									WriteColumnWidthElement(writer, "100%");

									writer.WriteStartElement("thead");
									writer.WriteStartElement("tr");

									WriteColumnHeadingElement(writer, mTextMap["SimpleTypeEnumerationValueHeading"]);
								}

								writer.WriteEndElement();
								writer.WriteEndElement();

								writer.WriteStartElement("tbody");
								// The count above is taken from the unannotated type, while rows
								// are read from the copy returned by ApplyAnnotations.
								foreach (SchemaEnumeration enumeration in annotatedSimpleType.Enumerations) {
									writer.WriteStartElement("tr");
									if (mProject.IncludeSimpleTypeComments) {
										WritePlainCell(writer, enumeration.Name);
										if (enumeration.Description == null || enumeration.Description.Nodes.Count == 0) {
											if (mProject.MarkMissingDescriptions) {
												WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
											}
											else {
												WriteDescriptionCell(writer, enumeration.Description);
											}
										}
										else {
											WriteDescriptionCell(writer, enumeration.Description);
										}
									}
									else {
										WritePlainCell(writer, enumeration.Name);
									}
									writer.WriteEndElement();
								}
								writer.WriteEndElement();
								writer.WriteEndElement();
								writer.WriteEndElement();
							}
						}

						// Types referencing this simple type

						string name = mSource.Requalify(simpleType.QualifiedName);

						// Lists referrers from all four type-reference maps; any one of them
						// holding the name is enough to open the section.
						if (mProject.IncludeSimpleTypeReferences) {
							if (mTypesReferencedByElements.ContainsKey(name) == true 
								|| mTypesReferencedByAttributes.ContainsKey(name) == true
								|| mTypesReferencedBySimpleTypes.ContainsKey(name) == true
								|| mTypesReferencedByComplexTypes.ContainsKey(name) == true) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["SimpleTypeReferencedByHeading"]);
								writer.WriteStartElement("itemizedlist");

								if (mTypesReferencedByElements.ContainsKey(name) == true) {
									Dictionary<string, string> referenceList = mTypesReferencedByElements[name];
									foreach (string key in referenceList.Keys) {
										SchemaElement element = mElementMap[key];
										if (element.Exclude == false && element.IsAbstract == false) {
											writer.WriteStartElement("listitem");
											string elementLink = FormatLinkElement(FormatElementName(element, false), GenerateIdRef(mSource.Requalify(element.QualifiedName), "Elements"));
											writer.WriteRaw(string.Format(XmlEncode(mTextMap["SimpleTypeReferencedByElement"]), elementLink));
											writer.WriteEndElement();
										}
									}
								}
								if (mTypesReferencedByAttributes.ContainsKey(name) == true) {
									Dictionary<string, string> referenceList = mTypesReferencedByAttributes[name];
									foreach (string key in referenceList.Keys) {
										SchemaAttribute attribute = mAttributeMap[key];
										// Attribute referrers are listed only when attribute
										// topics are written, because each entry links to an
										// attribute topic.
										if (attribute.Exclude == false && mProject.OmitAttributeTopics == false) {
											writer.WriteStartElement("listitem");
											string attributeLink = FormatLinkElement(FormatAttributeName(attribute, false), GenerateIdRef(mSource.Requalify(attribute.QualifiedName), "Attributes"));
											writer.WriteRaw(string.Format(XmlEncode(mTextMap["SimpleTypeReferencedByAttribute"]), attributeLink));
											writer.WriteEndElement();
										}
									}
								}

								if (mTypesReferencedBySimpleTypes.ContainsKey(name) == true) {
									Dictionary<string, string> referenceList = mTypesReferencedBySimpleTypes[name];
									foreach (string key in referenceList.Keys) {
										SchemaSimpleType referrer = mSimpleTypeMap[key];
										if (referrer.Exclude == false) {
											writer.WriteStartElement("listitem");
											string simpleTypeLink = FormatLinkElement(FormatSimpleTypeName(referrer), GenerateIdRef(mSource.Requalify(referrer.QualifiedName), "Simple Types"));
											writer.WriteRaw(string.Format(XmlEncode(mTextMap["SimpleTypeReferencedBySimpleType"]), simpleTypeLink));
											writer.WriteEndElement();
										}
									}
								}

								if (mTypesReferencedByComplexTypes.ContainsKey(name) == true) {
									Dictionary<string, string> referenceList = mTypesReferencedByComplexTypes[name];
									foreach (string key in referenceList.Keys) {
										SchemaComplexType complexType = mComplexTypeMap[key];
										if (complexType.Exclude == false) {
											writer.WriteStartElement("listitem");
											string complexTypeLink = FormatLinkElement(FormatComplexTypeName(complexType), GenerateIdRef(mSource.Requalify(complexType.QualifiedName), "Complex Types"));
											writer.WriteRaw(string.Format(XmlEncode(mTextMap["SimpleTypeReferencedByComplexType"]), complexTypeLink));
											writer.WriteEndElement();
										}
									}
								}

								writer.WriteEndElement();
								writer.WriteEndElement();
							}
						}

						// Simple type remarks

						if (mProject.IncludeSimpleTypeRemarks) {
							if (annotatedSimpleType.Remarks != null && annotatedSimpleType.Remarks.Nodes.Count > 0) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["SimpleTypeRemarksHeading"]);
								WriteDescription(writer, annotatedSimpleType.Remarks);
								writer.WriteEndElement();
							}
						}

						// Simple type Definition
		
						if (mProject.IncludeSimpleTypeDefinition) {
							if (simpleType.Definition != null) {
								writer.WriteStartElement("section");
								writer.WriteAttributeString("role", "inline");
								writer.WriteElementString("title", mTextMap["SimpleTypeDefinitionHeading"]);
								WriteProgramListing(writer, mSource.SourceType == "Xsd" ? FormatXml(simpleType.Definition) : simpleType.Definition);
								writer.WriteEndElement();
							}
						}
						writer.WriteEndElement();

					}
				}

				writer.WriteEndElement();
			}

		/// <summary>
		/// Writes the elements group topic and one topic per element that is neither excluded nor
		/// abstract. Each element topic covers its description, its defining type, its attribute
		/// and content-model tables, restrictions, default, enumerations, referrers, remarks,
		/// example and definition.
		/// </summary>
		private void MapElementTopics(XmlWriter writer, List<SchemaElement> elements) {
			Summary summaryInfo = new Summary(null, null, string.Empty, null);
			IDescribable summary = mSource.ApplyAnnotations(summaryInfo, "Elements", mAnnotationMap, string.Format(mTextMap["ElementsTitle"], mSource.Name));

			string elementSource = mSource.Name;
			if (mSource.TargetNamespace != null && mSource.TargetNamespace.Namespace != null) {
				elementSource = mSource.TargetNamespace.Namespace;
			}

			writer.WriteStartElement("section");
			writer.WriteAttributeString("xml:id", GenerateId(elementSource, "Elements"));
			writer.WriteAttributeString("role", "topic");
			writer.WriteElementString("title", summary.Title);
			writer.WriteStartElement("info");
			writer.WriteStartElement("keywordset");
			writer.WriteElementString("keyword", mTextMap["ElementsTopicTitle"]);
			writer.WriteEndElement();
			writer.WriteEndElement();

			if (summary.Description != null && summary.Description.Nodes.Count > 0) {
				writer.WriteStartElement("section");
				writer.WriteAttributeString("role", "inline");
				writer.WriteElementString("title", mTextMap["ElementsTopicDescription"]);
				WriteDescription(writer, summary.Description);
				writer.WriteEndElement();
			}

			// Summary table

			writer.WriteStartElement("section");
			writer.WriteAttributeString("role", "inline");
			writer.WriteElementString("title", mTextMap["ElementsTopicTitle"]);

			writer.WriteStartElement("informaltable");
			writer.WriteAttributeString("class", "reference");

			if (mProject.IncludeElementComments) {
				WriteColumnWidthElement(writer, "35%");
				WriteColumnWidthElement(writer, "65%");

				writer.WriteStartElement("thead");
				writer.WriteStartElement("tr");

				WriteColumnHeadingElement(writer, mTextMap["ElementNameHeading"]);
				WriteColumnHeadingElement(writer, mTextMap["ElementDescriptionHeading"]);
			}
			else {
				WriteColumnWidthElement(writer, "100%");

				writer.WriteStartElement("thead");
				writer.WriteStartElement("tr");

				WriteColumnHeadingElement(writer, mTextMap["ElementNameHeading"]);
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteStartElement("tbody");
			foreach (SchemaElement element in elements) {
				// Abstract elements get neither a summary row nor a topic of their own.
				if (element.Exclude == false && element.IsAbstract == false) {
					IDescribable elementSummary = mSource.ApplyAnnotations(element, "Elements", mAnnotationMap, element.Title);
					writer.WriteStartElement("tr");
					if (mProject.IncludeElementComments) {
						WriteLinkCell(writer, FormatElementName(element, false), GenerateIdRef(mSource.Requalify(element.QualifiedName), "Elements"));
						if (elementSummary.Description == null || elementSummary.Description.Nodes.Count == 0) {
							if (mProject.MarkMissingDescriptions) {
								WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
							}
							else {
								WriteDescriptionCell(writer, elementSummary.Description);
							}
						}
						else {
							WriteDescriptionCell(writer, elementSummary.Description);
						}
					}
					else {
						WriteLinkCell(writer, FormatElementName(element, false), GenerateIdRef(mSource.Requalify(element.QualifiedName), "Elements"));
					}
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteEndElement();

			foreach (SchemaElement element in elements) {
				if (element.Exclude == false && element.IsAbstract == false) {
					SchemaElement annotatedElement = mSource.ApplyAnnotations(element, mAnnotationMap, string.Format(mTextMap["ElementTitle"], FormatElementName(element, false)));

					writer.WriteStartElement("section");
					writer.WriteAttributeString("xml:id", GenerateId(mSource.Requalify(element.QualifiedName), "Elements"));
					writer.WriteAttributeString("role", "topic");
					writer.WriteElementString("title", annotatedElement.Title);
					writer.WriteElementString("titleabbrev", FormatElementName(element, false));
					writer.WriteStartElement("info");
					writer.WriteStartElement("keywordset");
					writer.WriteElementString("keyword", element.LocalName);
					writer.WriteEndElement();
					writer.WriteEndElement();

					// An element should have a description

					if (mProject.IncludeElementComments) {
						// As for types, errortext replaces a missing description only when missing
						// descriptions are flagged.
						if ((mProject.MarkMissingDescriptions == true || annotatedElement.Description != null && annotatedElement.Description.Nodes.Count > 0)) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementDescriptionHeading"]);
							if (annotatedElement.Description == null || annotatedElement.Description.Nodes.Count == 0) {
								if (mProject.MarkMissingDescriptions) {
									writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
								}
								else {
									WriteDescription(writer, annotatedElement.Description);
								}
							}
							else {
								WriteDescription(writer, annotatedElement.Description);
							}
							writer.WriteEndElement();
						}
					}

					// Element definition

					if (mProject.IncludeElementType) {
						if (element.TypeName != null || element.BaseType != null) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementDefinedByHeading"]);
							
							string name = null;
							string format = null;
							string link = null;

							// A named type takes priority; only when TypeName is null is the
							// element described through BaseType and its derivation.
							if (element.TypeName != null) {
								format = XmlEncode(mTextMap["ElementDefinedByType"]);
								name = element.TypeName;
							}
							else {
								name = element.BaseType;

								switch (element.DerivedBy) {
									case SchemaDerivationType.Extension:
										format = XmlEncode(mTextMap["ElementDefinedByExtending"]);
										break;
									case SchemaDerivationType.Restriction:
										format = XmlEncode(mTextMap["ElementDefinedByRestricting"]);
										break;
									case SchemaDerivationType.Union:
										format = XmlEncode(mTextMap["ElementDefinedByUnion"]);
										break;
									case SchemaDerivationType.Substitution:
										format = XmlEncode(mTextMap["ElementDefinedBySubstitution"]);
										break;
									case SchemaDerivationType.List:
										format = XmlEncode(mTextMap["ElementDefinedByList"]);
										break;
									case SchemaDerivationType.None:
										format = XmlEncode("{0}");
										break;
									default:
										throw new InvalidOperationException("Unexpected derived by type: " + element.DerivedBy);
								}
							}

							string typeName = mSource.Requalify(name);

							// IsComplexType picks the map used for the type link; an unmapped or
							// excluded type is shown as encoded text.
							if (element.IsComplexType) {
								if (mComplexTypeMap.ContainsKey(typeName) == true && mComplexTypeMap[typeName].Exclude == false) {
									link = FormatLinkElement(FormatComplexTypeName(mComplexTypeMap[typeName]), GenerateIdRef(typeName, "Complex Types"));
								}
								else {
									link = XmlEncode(FormatComplexTypeName(name));
								}
							}
							else {
								if (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false) {
									link = FormatLinkElement(FormatSimpleTypeName(mSimpleTypeMap[typeName]), GenerateIdRef(typeName, "Simple Types"));
								}
								else {
									link = XmlEncode(FormatSimpleTypeName (name));
								}
							}

							writer.WriteStartElement("para");
							writer.WriteRaw(string.Format(format, link));
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Content model

					if (element.ContentModel != null) {
						MapAttributes(writer, element.Attributes, mAnnotationMap);
						MapContents(writer, element.ContentModel, element.ContentType, mAnnotationMap);
					}
					else if (element.IsComplexType) {
						SchemaComplexType complexType = null;
						SchemaCompositor compositor = null;
						SchemaContentType contentType = element.ContentType;
						List<SchemaAttribute> attributes = element.Attributes;
						
						// A complex-typed element without inline content borrows the content
						// model, content type and attributes of its named complex type when that
						// type is mapped. If the type is not found, the element's own attributes
						// are used with a null compositor, and MapContents then writes only the
						// content-type paragraph. Simple-typed elements get neither table.
						if (element.TypeName != null && mComplexTypeMap.TryGetValue(mSource.Requalify(element.TypeName), out complexType)) {
							compositor = complexType.ContentModel;
							contentType = complexType.ContentType;
							attributes = complexType.Attributes;
						}

						MapAttributes(writer, attributes, mAnnotationMap);
						MapContents(writer, compositor, contentType, mAnnotationMap);
					}

					// Element restrictions

					if (mProject.IncludeElementRestrictions && element.Restrictions.Count > 0) {
						writer.WriteStartElement("section");
						writer.WriteAttributeString("role", "inline");
						writer.WriteElementString("title", mTextMap["ElementRestrictionsHeading"]);
						writer.WriteStartElement("itemizedlist");

						foreach (string item in element.Restrictions) {
							writer.WriteStartElement("listitem");
							// Same "Name|value" parsing as for simple type restrictions.
							string[] parts = item.Split(new char[]{'|'});
							writer.WriteElementString("para", string.Format(mTextMap["Restriction" + parts[0]], parts.Length > 1 ? parts[1] : string.Empty));
							writer.WriteEndElement();
						}

						writer.WriteEndElement();
						writer.WriteEndElement();
					}

					if (mProject.IncludeElementDefault) {
						// A null or empty default value produces no section.
						if (element.DefaultValue != null && element.DefaultValue.Length > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementDefaultHeading"]);
							writer.WriteElementString("para", element.DefaultValue);
							writer.WriteEndElement();
						}
					}

					// Element enumerations

					if (mProject.IncludeElementEnumerations) {
						if (element.Enumerations.Count > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementEnumerationHeading"]);

							writer.WriteStartElement("informaltable");
							writer.WriteAttributeString("class", "reference");
						
							if (mProject.IncludeElementComments) {
								WriteColumnWidthElement(writer, "35%");
								WriteColumnWidthElement(writer, "65%");

								writer.WriteStartElement("thead");
								writer.WriteStartElement("tr");

								WriteColumnHeadingElement(writer, mTextMap["ElementEnumerationValueHeading"]);
								WriteColumnHeadingElement(writer, mTextMap["ElementEnumerationDescriptionHeading"]);
							}
							else {
								WriteColumnWidthElement(writer, "100%");

								writer.WriteStartElement("thead");
								writer.WriteStartElement("tr");

								WriteColumnHeadingElement(writer, mTextMap["ElementEnumerationValueHeading"]);
							}

							writer.WriteEndElement();
							writer.WriteEndElement();

							writer.WriteStartElement("tbody");
							// Rows come from the annotated element, while the count check above
							// uses the unannotated one.
							foreach (SchemaEnumeration enumeration in annotatedElement.Enumerations) {
								writer.WriteStartElement("tr");
								if (mProject.IncludeElementComments) {
									WritePlainCell(writer, enumeration.Name);
									if (enumeration.Description == null || enumeration.Description.Nodes.Count == 0) {
										if (mProject.MarkMissingDescriptions) {
											WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
										}
										else {
											WriteDescriptionCell(writer, enumeration.Description);
										}
									}
									else {
										WriteDescriptionCell(writer, enumeration.Description);
									}
								}
								else {
									WritePlainCell(writer, enumeration.Name);
								}
								writer.WriteEndElement();
							}
							writer.WriteEndElement();
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Types referencing this element

					string elementName = mSource.Requalify(element.QualifiedName);

					// Element referrers come from inline content models of anonymous-typed
					// elements and from complex type content models.
					if (mProject.IncludeElementReferences) {
						if (mElementsReferencedByElements.ContainsKey(elementName) == true
							|| mElementsReferencedByComplexTypes.ContainsKey(elementName) == true) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementReferencedByHeading"]);
							writer.WriteStartElement("itemizedlist");

							if (mElementsReferencedByElements.ContainsKey(elementName) == true) {
								Dictionary<string, string> referenceList = mElementsReferencedByElements[elementName];
								foreach (string key in referenceList.Keys) {
									SchemaElement referrer = mElementMap[key];
									if (referrer.Exclude == false && referrer.IsAbstract == false) {
										writer.WriteStartElement("listitem");
										string referrerLink = FormatLinkElement(FormatElementName(referrer, false), GenerateIdRef(mSource.Requalify(referrer.QualifiedName), "Elements"));
										writer.WriteRaw(string.Format(XmlEncode(mTextMap["ElementReferencedByElement"]), referrerLink));
										writer.WriteEndElement();
									}
								}
							}
							if (mElementsReferencedByComplexTypes.ContainsKey(elementName) == true) {
								Dictionary<string, string> referenceList = mElementsReferencedByComplexTypes[elementName];
								foreach (string key in referenceList.Keys) {
									SchemaComplexType referrer = mComplexTypeMap[key];
									if (referrer.Exclude == false) {
										writer.WriteStartElement("listitem");
										string referrerLink = FormatLinkElement(FormatComplexTypeName(referrer), GenerateIdRef(mSource.Requalify(referrer.QualifiedName), "Complex Types"));
										writer.WriteRaw(string.Format(XmlEncode(mTextMap["ElementReferencedByComplexType"]), referrerLink));
										writer.WriteEndElement();
									}
								}
							}

							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Element remarks

					if (mProject.IncludeElementRemarks) {
						if (annotatedElement.Remarks != null && annotatedElement.Remarks.Nodes.Count > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementRemarksHeading"]);
							WriteDescription(writer, annotatedElement.Remarks);
							writer.WriteEndElement();
						}
					}

					//element example

					if (mProject.IncludeElementExample) {
						if (annotatedElement.Example != null && annotatedElement.Example.Nodes.Count > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementExampleHeading"]);
							WriteDescription(writer, annotatedElement.Example);
							writer.WriteEndElement();
						}
					}
					
					// Element definition

					if (mProject.IncludeElementDefinition) {
						if (element.Definition != null) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["ElementDefinitionHeading"]);
							WriteProgramListing(writer, mSource.SourceType == "Xsd" ? FormatXml(element.Definition) : element.Definition);
							writer.WriteEndElement();
						}
						else {
							// A local element with no definition of its own links to its parent's
							// topic instead. ParentType doubles as the item category passed to
							// GenerateIdRef, and the parent must be present in the map for that
							// category or the indexer throws KeyNotFoundException. Any other
							// ParentType writes no section.
							string qualifiedParentName = mSource.Requalify(element.ParentName);
							if (element.IsLocal) {
								if ((element.ParentType == "Complex Types" && mComplexTypeMap[qualifiedParentName].Exclude == false) 
									|| (element.ParentType == "Elements" && mElementMap[qualifiedParentName].Exclude == false)) {
									writer.WriteStartElement("section");
									writer.WriteAttributeString("role", "inline");
									writer.WriteElementString("title", mTextMap["ElementDefinitionHeading"]);
									writer.WriteStartElement("para");
									string parentName;
									if (element.ParentType == "Complex Types") {
										parentName = FormatComplexTypeName(element.ParentName);
									}
									else {
										parentName = FormatElementName(mElementMap[qualifiedParentName], false);
									}
									WriteLinkElement(writer, "See " + parentName, GenerateIdRef(qualifiedParentName, element.ParentType));
									writer.WriteEndElement();

									writer.WriteEndElement();
								}
							}
						}
					}

					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Local elements carry their parent in brackets inside Name: for "item[order]", '[' sits
		/// at 4 and ']' at 10, so Substring(5, 5) gives "order", which the local formats receive as
		/// their last argument. omitParent is true in content-model tables, where the row already
		/// sits inside the parent's topic.
		/// </summary>
		private string FormatElementName(SchemaElement element, bool omitParent) {
			if (element.IsLocal && omitParent == false) {
				int bracketIndex = element.Name.IndexOf('[');
				int closeBracketIndex = element.Name.IndexOf(']');
				string parent = element.Name.Substring(bracketIndex + 1, closeBracketIndex - bracketIndex - 1);
				// The unprefixed format is used when prefixes are off, the element has no
				// namespace, or its namespace's mapped prefix is empty; otherwise the namespace
				// must be a key of mNamespaceMap.
				if (mProject.IncludePrefixOnObjects == false || element.Namespace == null || element.Namespace.Length == 0 || mNamespaceMap[element.Namespace].Prefix.Length == 0) {
					return string.Format(mTextMap["ElementLocalNameNoNamespace"], element.LocalName, parent);
				}
				else {
					return string.Format(mTextMap["ElementLocalName"], mNamespaceMap[element.Namespace].Prefix, element.LocalName, parent);
				}
			}
			else {
				if (mProject.IncludePrefixOnObjects == false || element.Namespace == null || element.Namespace.Length == 0 || mNamespaceMap[element.Namespace].Prefix.Length == 0) {
					return string.Format(mTextMap["ElementGlobalNameNoNamespace"], element.LocalName);
				}
				else {
					return string.Format(mTextMap["ElementGlobalName"], mNamespaceMap[element.Namespace].Prefix, element.LocalName);
				}
			}
		}

		/// <summary>
		/// Same bracket parsing and prefix rules as FormatElementName, using the attribute text
		/// keys.
		/// </summary>
		private string FormatAttributeName(SchemaAttribute attribute, bool omitParent) {
			if (attribute.IsLocal && omitParent == false) {
				int bracketIndex = attribute.Name.IndexOf('[');
				int closeBracketIndex = attribute.Name.IndexOf(']');
				string parent = attribute.Name.Substring(bracketIndex + 1, closeBracketIndex - bracketIndex - 1);
				if (mProject.IncludePrefixOnObjects == false || attribute.Namespace == null || attribute.Namespace.Length == 0 || mNamespaceMap[attribute.Namespace].Prefix.Length == 0) {
					return string.Format(mTextMap["AttributeLocalNameNoNamespace"], attribute.LocalName, parent);
				}
				else {
					return string.Format(mTextMap["AttributeLocalName"], mNamespaceMap[attribute.Namespace].Prefix, attribute.LocalName, parent);
				}
			}
			else {
				if (mProject.IncludePrefixOnObjects == false || attribute.Namespace == null || attribute.Namespace.Length == 0 || mNamespaceMap[attribute.Namespace].Prefix.Length == 0) {
					return string.Format(mTextMap["AttributeGlobalNameNoNamespace"], attribute.LocalName);
				}
				else {
					return string.Format(mTextMap["AttributeGlobalName"], mNamespaceMap[attribute.Namespace].Prefix, attribute.LocalName);
				}
			}
		}


		/// <summary>
		/// The prefix is used only when IncludePrefixOnObjects is on, the type has a non-empty
		/// namespace and that namespace's mapped prefix is non-empty.
		/// </summary>
		private string FormatComplexTypeName(SchemaComplexType complexType) {
			if (mProject.IncludePrefixOnObjects == false || complexType.Namespace == null || complexType.Namespace.Length == 0 || mNamespaceMap[complexType.Namespace].Prefix.Length == 0) {
				return string.Format(mTextMap["ComplexTypeNameNoNamespace"], complexType.LocalName);
			}
			else {
				return string.Format(mTextMap["ComplexTypeName"], mNamespaceMap[complexType.Namespace].Prefix, complexType.LocalName);
			}
		}

		/// <summary>
		/// Formats a type given as a name string, which SchemaSource.GetNamespace and GetLocalName
		/// split into namespace and local name. With no namespace the whole string goes into the
		/// unprefixed format; with one, it must be a key of mNamespaceMap whenever prefixes are on.
		/// </summary>
		private string FormatComplexTypeName(string complexType) {

			if (complexType == null) {
				return null;
			}

			string ns = SchemaSource.GetNamespace(complexType);

			if (ns != null) {

				string localName = SchemaSource.GetLocalName(complexType);

				if (mProject.IncludePrefixOnObjects == true && mNamespaceMap[ns].Prefix.Length > 0) {
					return string.Format(mTextMap["ComplexTypeName"], mNamespaceMap[ns].Prefix, localName);
				}
				else {
					return string.Format(mTextMap["ComplexTypeNameNoNamespace"], localName);
				}
			}
			else {
				return string.Format(mTextMap["ComplexTypeNameNoNamespace"], complexType);
			}
		}

		private string FormatSimpleTypeName(SchemaSimpleType simpleType) {
			// A simple type with an empty local name is shown as "anonymous".
			string name = (simpleType.LocalName.Length == 0 ? "anonymous" : simpleType.LocalName);
			if (mProject.IncludePrefixOnObjects == false || simpleType.Namespace == null || simpleType.Namespace.Length == 0 || mNamespaceMap[simpleType.Namespace].Prefix.Length == 0) {
				return string.Format(mTextMap["SimpleTypeNameNoNamespace"], name);
			}
			else {
				return string.Format(mTextMap["SimpleTypeName"], mNamespaceMap[simpleType.Namespace].Prefix, name);
			}
		}

		private string FormatSimpleTypeName(string simpleType) {
			// Null in gives null out; in MapAttributes this leaves only the derivation suffix in
			// the type cell.
			if (simpleType == null) {
				return null;
			}
			string ns = SchemaSource.GetNamespace(simpleType);

			if (ns != null) {
				string localName = SchemaSource.GetLocalName(simpleType);

				// The prefix is used only when prefixes are on and the namespace's mapped prefix
				// is non-empty.
				if (mProject.IncludePrefixOnObjects == true && mNamespaceMap[ns].Prefix.Length > 0) {
					return string.Format(mTextMap["SimpleTypeName"], mNamespaceMap[ns].Prefix, localName);
				}
				else {
					return string.Format(mTextMap["SimpleTypeNameNoNamespace"], localName);
				}
			}
			else {
				return string.Format(mTextMap["SimpleTypeNameNoNamespace"], simpleType);
			}
		}

		/// <summary>
		/// Returns the text appended after a type name in table cells to show how an element or
		/// attribute derives from its base type; None adds nothing and any other value throws.
		/// </summary>
		private string FormatDerivedBySuffix(SchemaDerivationType derivedBy) {
			switch (derivedBy) {
				case SchemaDerivationType.Extension:
					return mTextMap["DerivedBySuffixExtension"];
				case SchemaDerivationType.List:
					return mTextMap["DerivedBySuffixList"];
				case SchemaDerivationType.Restriction:
					return mTextMap["DerivedBySuffixRestriction"];
				case SchemaDerivationType.Substitution:
					return mTextMap["DerivedBySuffixSubstitution"];
				case SchemaDerivationType.Union:
					return mTextMap["DerivedBySuffixUnion"];
				case SchemaDerivationType.None:
					return string.Empty;
				default:
					throw new InvalidOperationException("Unrecognized derived by type: " + derivedBy);
			}
		}

		/// <summary>
		/// Writes the attributes group topic and one topic per non-excluded attribute, in the same
		/// layout as element topics. Map only calls it when attribute topics are not omitted.
		/// </summary>
		private void MapAttributeTopics(XmlWriter writer, List<SchemaAttribute> attributes) {
			Summary summaryInfo = new Summary(null, null, string.Empty, null);
			IDescribable summary = mSource.ApplyAnnotations(summaryInfo, "Attributes", mAnnotationMap, string.Format(mTextMap["AttributesTitle"], mSource.Name));

			string attributeSource = mSource.Name;
			if (mSource.TargetNamespace != null && mSource.TargetNamespace.Namespace != null) {
				attributeSource = mSource.TargetNamespace.Namespace;
			}

			writer.WriteStartElement("section");
			writer.WriteAttributeString("xml:id", GenerateId(attributeSource, "Attributes"));
			writer.WriteAttributeString("role", "topic");
			writer.WriteElementString("title", summary.Title);
			writer.WriteStartElement("info");
			writer.WriteStartElement("keywordset");
			writer.WriteElementString("keyword", mTextMap["AttributesTopicTitle"]);
			writer.WriteEndElement();
			writer.WriteEndElement();

			if (summary.Description != null && summary.Description.Nodes.Count > 0) {
				writer.WriteStartElement("section");
				writer.WriteAttributeString("role", "inline");
				writer.WriteElementString("title", mTextMap["AttributesTopicDescription"]);
				WriteDescription(writer, summary.Description);
				writer.WriteEndElement();
			}

			// Summary table

			writer.WriteStartElement("section");
			writer.WriteAttributeString("role", "inline");
			writer.WriteElementString("title", mTextMap["AttributesTopicTitle"]);				

			writer.WriteStartElement("informaltable");
			writer.WriteAttributeString("class", "reference");

			if (mProject.IncludeAttributeComments) {			
				WriteColumnWidthElement(writer, "35%");
				WriteColumnWidthElement(writer, "65%");

				writer.WriteStartElement("thead");
				writer.WriteStartElement("tr");

				WriteColumnHeadingElement(writer, mTextMap["AttributeNameHeading"]);
				WriteColumnHeadingElement(writer, mTextMap["AttributeDescriptionHeading"]);				
			}
			else {
				WriteColumnWidthElement(writer, "100%");

				writer.WriteStartElement("thead");
				writer.WriteStartElement("tr");

				WriteColumnHeadingElement(writer, mTextMap["AttributeNameHeading"]);
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteStartElement("tbody");
			foreach (SchemaAttribute attribute in attributes) {
				if (attribute.Exclude == false) {
					IDescribable attributeSummary = mSource.ApplyAnnotations(attribute, "Attributes", mAnnotationMap, attribute.Title);
					writer.WriteStartElement("tr");
					if (mProject.IncludeAttributeComments) {
						WriteLinkCell(writer, FormatAttributeName(attribute, false), GenerateIdRef(mSource.Requalify(attribute.QualifiedName), "Attributes"));
						if (attributeSummary.Description == null || attributeSummary.Description.Nodes.Count == 0) {
							if (mProject.MarkMissingDescriptions) {
								WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
							}
							else {
								WriteDescriptionCell(writer, attributeSummary.Description);
							}
						}
						else {
							WriteDescriptionCell(writer, attributeSummary.Description);
						}
					}
					else {
						WriteLinkCell(writer, FormatAttributeName(attribute, false), GenerateIdRef(mSource.Requalify(attribute.QualifiedName), "Attributes"));
					}
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteEndElement();

			foreach (SchemaAttribute attribute in attributes) {
				if (attribute.Exclude == false) {
					SchemaAttribute annotatedAttribute = mSource.ApplyAnnotations(attribute, mAnnotationMap, string.Format(mTextMap["AttributeTitle"], attribute.Name));

					writer.WriteStartElement("section");
					writer.WriteAttributeString("xml:id", GenerateId(mSource.Requalify(attribute.QualifiedName), "Attributes"));
					writer.WriteAttributeString("role", "topic");
					writer.WriteElementString("title", annotatedAttribute.Title);
					writer.WriteElementString("titleabbrev", FormatAttributeName(attribute, false));
					writer.WriteStartElement("info");
					writer.WriteStartElement("keywordset");
					writer.WriteElementString("keyword", attribute.LocalName);
					writer.WriteEndElement();
					writer.WriteEndElement();

					// Description

					if (mProject.IncludeAttributeComments) {
						if ((mProject.MarkMissingDescriptions == true || annotatedAttribute.Description != null && annotatedAttribute.Description.Nodes.Count > 0)) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeDescriptionHeading"]);
							if (annotatedAttribute.Description == null || annotatedAttribute.Description.Nodes.Count == 0) {
								if (mProject.MarkMissingDescriptions) {
									writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
								}
								else {
									WriteDescription(writer, annotatedAttribute.Description);
								}
							}
							else {
								WriteDescription(writer, annotatedAttribute.Description);
							}
							writer.WriteEndElement();
						}
					}

					// Definition

					if (mProject.IncludeAttributeType) {
						if (attribute.TypeName != null || attribute.BaseType != null) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeDefinedByHeading"]);
							
							string name = null;
							string format = null;
							string link = null;

							// A TypeName that is only whitespace counts as missing here, so the
							// attribute falls back to BaseType and its derivation.
							if (attribute.TypeName != null && attribute.TypeName.Trim().Length > 0) {
								format = XmlEncode(mTextMap["AttributeDefinedByType"]);
								name = attribute.TypeName;
							}
							else {
								name = attribute.BaseType;

								switch (attribute.DerivedBy) {
									case SchemaDerivationType.Extension:
										format = XmlEncode(mTextMap["AttributeDefinedByExtending"]);
										break;
									case SchemaDerivationType.Restriction:
										format = XmlEncode(mTextMap["AttributeDefinedByRestricting"]);
										break;
									case SchemaDerivationType.Union:
										format = XmlEncode(mTextMap["AttributeDefinedByUnion"]);
										break;
									case SchemaDerivationType.Substitution:
										format = XmlEncode(mTextMap["AttributeDefinedBySubstitution"]);
										break;
									case SchemaDerivationType.List:
										format = XmlEncode(mTextMap["AttributeDefinedByList"]);
										break;
									case SchemaDerivationType.None:
										format = XmlEncode("{0}");
										break;
									default:
										throw new InvalidOperationException("Unexpected derived by type: " + attribute.DerivedBy);
								}
							}

							string typeName = mSource.Requalify(name);

							// Attributes are only ever linked to simple types.
							if (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false) {
								link = FormatLinkElement(FormatSimpleTypeName(mSimpleTypeMap[typeName]), GenerateIdRef(typeName, "Simple Types"));
							}
							else {
								link = XmlEncode(FormatSimpleTypeName (name));
							}

							writer.WriteStartElement("para");
							writer.WriteRaw(string.Format(format, link));
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Attribute restrictions

					if (mProject.IncludeAttributeRestrictions) {
						if (attribute.Restrictions.Count > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeRestrictionsHeading"]);
							writer.WriteStartElement("itemizedlist");

							foreach (string item in attribute.Restrictions) {
								writer.WriteStartElement("listitem");
								// Same "Name|value" parsing as for simple type restrictions.
								string[] parts = item.Split(new char[]{'|'});
								writer.WriteElementString("para", string.Format(mTextMap["Restriction" + parts[0]], parts.Length > 1 ? parts[1] : string.Empty));
								writer.WriteEndElement();
							}

							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Attribute enumerations

					if (mProject.IncludeAttributeEnumerations) {
						if (attribute.Enumerations.Count > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeEnumerationHeading"]);

							writer.WriteStartElement("informaltable");
							writer.WriteAttributeString("class", "reference");

							if (mProject.IncludeAttributeComments) {
								WriteColumnWidthElement(writer, "35%");
								WriteColumnWidthElement(writer, "65%");

								writer.WriteStartElement("thead");
								writer.WriteStartElement("tr");

								WriteColumnHeadingElement(writer, mTextMap["AttributeEnumerationValueHeading"]);
								WriteColumnHeadingElement(writer, mTextMap["AttributeEnumerationDescriptionHeading"]);
							}
							else {
								WriteColumnWidthElement(writer, "100%");

								writer.WriteStartElement("thead");
								writer.WriteStartElement("tr");

								WriteColumnHeadingElement(writer, mTextMap["AttributeEnumerationValueHeading"]);
							}

							writer.WriteEndElement();
							writer.WriteEndElement();

							writer.WriteStartElement("tbody");
							foreach (SchemaEnumeration enumeration in annotatedAttribute.Enumerations) {
								writer.WriteStartElement("tr");
								if (mProject.IncludeAttributeComments) {
									WritePlainCell(writer, enumeration.Name);
									if (enumeration.Description == null || enumeration.Description.Nodes.Count == 0) {
										if (mProject.MarkMissingDescriptions) {
											WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
										}
										else {
											WriteDescriptionCell(writer, enumeration.Description);
										}
									}
									else {
										WriteDescriptionCell(writer, enumeration.Description);
									}
								}
								else {
									WritePlainCell(writer, enumeration.Name);
								}
								writer.WriteEndElement();
							}
							writer.WriteEndElement();
							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Types referencing this attribute

					string attributeName = mSource.Requalify(attribute.QualifiedName);

					if (mProject.IncludeAttributeReferences) {
						// Attribute referrers come only from declarations inside anonymous-typed
						// elements and complex types.
						if (mAttributesReferencedByElements.ContainsKey(attributeName) == true
							|| mAttributesReferencedByComplexTypes.ContainsKey(attributeName) == true) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeReferencedByHeading"]);
							writer.WriteStartElement("itemizedlist");

							if (mAttributesReferencedByElements.ContainsKey(attributeName) == true) {
								Dictionary<string, string> referenceList = mAttributesReferencedByElements[attributeName];
								foreach (string key in referenceList.Keys) {
									SchemaElement element = mElementMap[key];
									if (element.Exclude == false && element.IsAbstract == false) {
										writer.WriteStartElement("listitem");
										string elementLink = FormatLinkElement(FormatElementName(element, false), GenerateIdRef(mSource.Requalify(element.QualifiedName), "Elements"));
										writer.WriteRaw(string.Format(XmlEncode(mTextMap["AttributeReferencedByElement"]), elementLink));
										writer.WriteEndElement();
									}
								}
							}

							if (mAttributesReferencedByComplexTypes.ContainsKey(attributeName) == true) {
								Dictionary<string, string> referenceList = mAttributesReferencedByComplexTypes[attributeName];
								foreach (string key in referenceList.Keys) {
									SchemaComplexType referrer = mComplexTypeMap[key];
									if (referrer.Exclude == false) {
										writer.WriteStartElement("listitem");
										string complexTypeLink = FormatLinkElement(FormatComplexTypeName(referrer), GenerateIdRef(mSource.Requalify(referrer.QualifiedName), "Complex Types"));
										writer.WriteRaw(string.Format(XmlEncode(mTextMap["AttributeReferencedByComplexType"]), complexTypeLink));
										writer.WriteEndElement();
									}
								}
							}

							writer.WriteEndElement();
							writer.WriteEndElement();
						}
					}

					// Attribute remarks

					if (mProject.IncludeAttributeRemarks) {
						if (annotatedAttribute.Remarks != null && annotatedAttribute.Remarks.Nodes.Count > 0) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeRemarksHeading"]);
							WriteDescription(writer, annotatedAttribute.Remarks);
							writer.WriteEndElement();
						}
					}

					// Attribute definition

					if (mProject.IncludeAttributeDefinition) {
						if (attribute.Definition != null) {
							writer.WriteStartElement("section");
							writer.WriteAttributeString("role", "inline");
							writer.WriteElementString("title", mTextMap["AttributeDefinitionHeading"]);
							WriteProgramListing(writer, mSource.SourceType == "Xsd" ? FormatXml(attribute.Definition) : attribute.Definition);
							writer.WriteEndElement();
						}
						else {
							// A local attribute with no definition of its own links to its
							// parent's topic. The parent must be in the map named by ParentType,
							// otherwise the indexer throws.
							string qualifiedParentName = mSource.Requalify(attribute.ParentName);
							if (attribute.IsLocal) {
								if ((attribute.ParentType == "Complex Types" && mComplexTypeMap[qualifiedParentName].Exclude == false) 
									|| (attribute.ParentType == "Elements" && mElementMap[qualifiedParentName].Exclude == false)) {
									writer.WriteStartElement("section");
									writer.WriteAttributeString("role", "inline");
									writer.WriteElementString("title", mTextMap["ElementDefinitionHeading"]);
									writer.WriteStartElement("para");
									string parentName;
									if (attribute.ParentType == "Complex Types") {
										parentName = FormatComplexTypeName(attribute.ParentName);
									}
									else {
										parentName = FormatElementName(mElementMap[qualifiedParentName], false);
									}
									WriteLinkElement(writer, "See " + parentName, GenerateIdRef(qualifiedParentName, attribute.ParentType));
									writer.WriteEndElement();

									writer.WriteEndElement();
								}
							}
						}
					}
					writer.WriteEndElement();

				}
			}

			writer.WriteEndElement();
		}
		/// <summary>
		/// Writes the content-model section: a paragraph naming the content type, then, if the
		/// compositor has particles, a grouped table whose rows MapParticles writes. Column widths
		/// are relative weights that count only when their switch is on.
		/// </summary>
		private void MapContents(XmlWriter writer, SchemaCompositor contentModel, SchemaContentType contentType, Dictionary<string, Annotation> annotationMap) {

			int nameWidth = 25;
			int typeWidth = 25;
			int descriptionWidth = 50;
 			int nillableWidth = 15;
			int defaultWidth = 35;
			int occursWidth = 15;

			int totalWidth = nameWidth;
			if (mProject.IncludeContentModelType) {
				totalWidth += typeWidth;
			}
			if (mProject.IncludeContentModelOccurs) {
				totalWidth += occursWidth;
			}
			if (mProject.IncludeContentModelComments) {
				totalWidth += descriptionWidth;
			}
			if (mProject.IncludeContentModelDefault) {
				totalWidth += defaultWidth;
			}
			// The nillable column is switched by IncludeElementNillable rather than by a
			// content-model setting.
			if(mProject.IncludeElementNillable)  {
				totalWidth += nillableWidth;
			}
			
			writer.WriteStartElement("section");
			writer.WriteAttributeString("role", "inline");

			writer.WriteElementString("title", mTextMap["ContentModelHeading"]);

			// An unknown content type throws InvalidOperationException before any table is
			// written.
			switch (contentType) {
				case SchemaContentType.TextOnly:
					writer.WriteElementString("para", mTextMap["ContentModelTextOnly"]);
					break;
				case SchemaContentType.Empty:
					writer.WriteElementString("para", mTextMap["ContentModelEmpty"]);
					break;
				case SchemaContentType.ElementOnly:
					writer.WriteElementString("para", mTextMap["ContentModelElementOnly"]);
					break;
				case SchemaContentType.Mixed:
					writer.WriteElementString("para", mTextMap["ContentModelMixed"]);
					break;
				default:
					throw new InvalidOperationException("Unrecognized content type: " + contentType);
			}

			if (contentModel != null && contentModel.Particles.Count > 0) {
				writer.WriteStartElement("informaltable");
				writer.WriteAttributeString("class", "grouped");

				// Each width is its weight's share of the enabled total, with integer division, so
				// the shares can add up to less than 100%. With type, occurs and comments on, the
				// total is 115 and the columns get 21%, 21%, 13% and 43%.
				WriteColumnWidthElement(writer, Convert.ToInt32(nameWidth * 100 / totalWidth) + "%");

				if(mProject.IncludeContentModelType)  {
					WriteColumnWidthElement(writer, Convert.ToInt32(typeWidth * 100 / totalWidth) + "%");
				}

				if(mProject.IncludeContentModelOccurs)  {
					WriteColumnWidthElement(writer, Convert.ToInt32(occursWidth * 100 / totalWidth) + "%");
				}

				if(mProject.IncludeElementNillable)  {
					WriteColumnWidthElement(writer, Convert.ToInt32(nillableWidth * 100 / totalWidth) + "%");
				}

				if(mProject.IncludeContentModelDefault)  {
					WriteColumnWidthElement(writer, Convert.ToInt32(defaultWidth * 100 / totalWidth) + "%");
				}
				
				if(mProject.IncludeContentModelComments)  {
					WriteColumnWidthElement(writer, Convert.ToInt32(descriptionWidth * 100 / totalWidth) + "%");
				}
				
				// Header order (name, type, occurs, nillable, default, description) must match the
				// cell order MapParticles writes in each row.
				writer.WriteStartElement("thead");
				writer.WriteStartElement("tr");

				WriteColumnHeadingElement(writer, mTextMap["ContentModelComponentHeading"]);

				if(mProject.IncludeContentModelType)  {
					WriteColumnHeadingElement(writer, mTextMap["ContentModelTypeHeading"]);
				}

				if(mProject.IncludeContentModelOccurs)  {
					WriteColumnHeadingElement(writer, mTextMap["ContentModelOccursHeading"]);
				}

				if(mProject.IncludeElementNillable)  {
					WriteColumnHeadingElement(writer, mTextMap["ContentModelNillableHeading"]);
				}

				if(mProject.IncludeContentModelDefault)  {
					WriteColumnHeadingElement(writer, mTextMap["ContentModelDefaultHeading"]);
				}
				
				if(mProject.IncludeContentModelComments)  {
					WriteColumnHeadingElement(writer, mTextMap["ContentModelDescriptionHeading"]);				
				}
				
				writer.WriteEndElement();
				writer.WriteEndElement();

				writer.WriteStartElement("tbody");
				// The root compositor is wrapped in a one-item list, so it becomes the first row
				// of the table and its particles nest one level below it.
				List<SchemaParticle> particles = new List<SchemaParticle>();
				particles.Add(contentModel);
				MapParticles(writer, mElementMap, annotationMap, particles, 0, nameWidth, typeWidth, occursWidth, descriptionWidth, totalWidth, false);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one table row per particle and recurses into compositors, including the synthetic
		/// choice built for a substitution-group head. Row classes encode nesting: with compositor
		/// rows on, the root compositor at level 0 gets startGroup0, its elements at level 1 get
		/// group0 and its closing row is endGroup0. A compositor nested at level 1 gives
		/// startGroup1, group1 rows and endGroup1.
		/// </summary>
		private void MapParticles(XmlWriter writer, Dictionary<string, SchemaElement> elementMap, Dictionary<string, Annotation> annotationMap, List<SchemaParticle> particles, int level, int nameWidth, int typeWidth, int occursWidth, int descriptionWidth, int totalWidth, bool isSubstitutionGroup) {
			// With compositor rows off, level is forced to 0 on every call, so every element row
			// gets the class group-1.
			if (mProject.IncludeContentModelCompositor == false) {
				level = 0;
			}
			foreach (SchemaParticle thisParticle in particles) {
				string link = null;
				string typeLink = null;
				string type = null;
				string typeSuffix = null;
				string occurs = null;
				string nillable = null;
				string name = thisParticle.Name;
				string defaultValue = string.Empty;
				DocBookFragment description = thisParticle.Description;
				SchemaCompositor nextCompositor = null;
				SchemaElement nextElement = thisParticle as SchemaElement;

				// MaxOccurs equal to Int32.MaxValue stands for unbounded. The four formats receive
				// MinOccurs as {0} and MaxOccurs as {1}, split by whether the particle is
				// optional.
				if (thisParticle.MinOccurs == 0) { 
					if (thisParticle.MaxOccurs == Int32.MaxValue) {
						occurs = string.Format(mTextMap["ContentModelZeroMinOccursInfiniteMaxOccurs"], thisParticle.MinOccurs, thisParticle.MaxOccurs);
					}
					else {
						occurs = string.Format(mTextMap["ContentModelZeroMinOccursFiniteMaxOccurs"], thisParticle.MinOccurs, thisParticle.MaxOccurs);
					}
				}
				else {
					if (thisParticle.MaxOccurs == Int32.MaxValue) {
						occurs = string.Format(mTextMap["ContentModelNonZeroMinOccursInfiniteMaxOccurs"], thisParticle.MinOccurs, thisParticle.MaxOccurs);
					}
					else {
						occurs = string.Format(mTextMap["ContentModelNonZeroMinOccursFiniteMaxOccurs"], thisParticle.MinOccurs, thisParticle.MaxOccurs);
					}
				}

				if (nextElement != null) {
					string qualifiedName = mSource.Requalify(nextElement.QualifiedName);
					// A substitution-group head, when not already inside an expansion, becomes a
					// 0..1 Choice of its members. Example: head H with members A and B gives a
					// Choice row holding H, A and B, or only A and B when H is abstract in
					// elementMap; if H's requalified name is not in elementMap, H is left out as
					// well.
					if (isSubstitutionGroup == false && mSubstitutionGroupMap.ContainsKey(nextElement.Name)) {
						nextCompositor = new SchemaCompositor();
						nextCompositor.CompositorType = SchemaCompositorType.Choice;
						nextCompositor.MinOccurs = 0;
						nextCompositor.MaxOccurs = 1;
						nextCompositor.Particles = new List<SchemaParticle>(mSubstitutionGroupMap[nextElement.Name].ToArray());
						if (elementMap.ContainsKey(qualifiedName)) {
							if (elementMap[qualifiedName].IsAbstract == false) {
								nextCompositor.Particles.Insert(0, nextElement);
							}
						}
						name = nextCompositor.CompositorType.ToString();
					}
					else {
						// The particle is replaced by the mapped global element with the same
						// requalified name when there is one, so type, default and nillable come
						// from that element.
						if (elementMap.ContainsKey(qualifiedName)) {
							nextElement = elementMap[qualifiedName];
						}
						// Abstract elements get no details, and the row check below writes no row
						// for them.
						if (nextElement.IsAbstract == false) {
							defaultValue = nextElement.DefaultValue;
							// Excluded elements and those flagged IsReference get no link and are
							// shown as plain text.
							if (nextElement.Exclude == false && nextElement.IsReference == false) {
								link = GenerateIdRef(qualifiedName, "Elements");
							}
							IDescribable elementSummary = mSource.ApplyAnnotations(nextElement, "Elements", mAnnotationMap, nextElement.Title);
							description = elementSummary.Description;
							name = FormatElementName(nextElement, true);
							type = nextElement.TypeName;
							nillable = nextElement.IsNillable ? mTextMap["ElementNillableTrue"] : mTextMap["ElementNillableFalse"];
							typeSuffix = "";

							// Without a TypeName the base type is shown with a derivation suffix.
							if (type == null) {
								type = nextElement.BaseType;
								typeSuffix = FormatDerivedBySuffix(nextElement.DerivedBy);
							}

							if (type != null) {
								string typeName = mSource.Requalify(type);
								if (nextElement.IsComplexType) {
									if (mComplexTypeMap.ContainsKey(typeName) == true && mComplexTypeMap[typeName].Exclude == false) {
										typeLink = GenerateIdRef(typeName, "Complex Types");
									}
									type = FormatComplexTypeName(type);
								}
								else {
									if (mSimpleTypeMap.ContainsKey(typeName) == true && mSimpleTypeMap[typeName].Exclude == false) {
										typeLink = GenerateIdRef(typeName, "Simple Types");
									}
									type = FormatSimpleTypeName(type);
								}
							}
						}
					}
				}
				else {
					nextCompositor = thisParticle as SchemaCompositor;
				}			

				// Compositor rows are written only when IncludeContentModelCompositor is on;
				// element rows are written unless the element is abstract.
				if (nextCompositor == null || mProject.IncludeContentModelCompositor) {
					if (nextElement == null || nextElement.IsAbstract == false) {
						writer.WriteStartElement("tr");
						if (nextCompositor != null) {
							// Compositor rows drop their description, so they never show one.
							writer.WriteAttributeString("class", "startGroup" + level);
							description = null;
						}
						else {
							// Element rows take the class of the enclosing group, one level up
							// from their own.
							writer.WriteAttributeString("class", "group" + (level - 1));
						}

						if(link != null)  {
							WriteLinkCell(writer, name, link);
						}
						else if(nextCompositor != null) {
							WriteImageCell(writer, name);
						} else {
							WritePlainCell(writer,name);
						}

						if(mProject.IncludeContentModelType)  {
							if (type == null || typeLink == null) {
								WritePlainCell(writer, type + typeSuffix);
							}
							else {
								WriteLinkCell(writer, type + typeSuffix, typeLink);
							}
						}						

						if(mProject.IncludeContentModelOccurs)  {
							WritePlainCell(writer, occurs);
						}

						if(mProject.IncludeElementNillable)  { 
							WritePlainCell(writer,nillable);
						}

						if(mProject.IncludeContentModelDefault)  {
							WritePlainCell(writer, defaultValue);
						}

						if(mProject.IncludeContentModelComments)  {
							if (description == null || description.Nodes.Count == 0) {
								// Compositor rows never get the missing-description error.
								if (mProject.MarkMissingDescriptions && nextCompositor == null) {										
									WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
								}
								else {
									WriteDescriptionCell(writer, description);
								}
							}
							else {
								WriteDescriptionCell(writer, description);
							}										
						}

						writer.WriteEndElement();
					}
				}

				if (nextCompositor != null) {

					// Particles of non-sequence compositors are sorted with SchemaParticle's
					// default comparison, and the sorted copy replaces the compositor's list, so
					// the model object keeps the new order after this call. Sequence order is left
					// as declared.
					if(mProject.SortNonSequencedContents)  {
						if (nextCompositor.CompositorType != SchemaCompositorType.Sequence) {
							List<SchemaParticle> temp = new List<SchemaParticle>(nextCompositor.Particles);

							temp.Sort();

							nextCompositor.Particles = temp;
						}
					}

					// The flag is true only when this compositor was built from a substitution
					// head, so the group members are not expanded again in the recursion.
					MapParticles(writer, elementMap, annotationMap, nextCompositor.Particles, level + 1, nameWidth, typeWidth, occursWidth, descriptionWidth, totalWidth, nextElement != null);
					// The closing row carries one empty cell per enabled column, so the table
					// stays rectangular.
					if (mProject.IncludeContentModelCompositor) {
						writer.WriteStartElement("tr");
						writer.WriteAttributeString("class", "endGroup" + level);
						WritePlainCell(writer, "");
						if(mProject.IncludeContentModelType)  {
							WritePlainCell(writer, "");
						}

						if(mProject.IncludeContentModelOccurs)  {
							WritePlainCell(writer, "");
						}

						if(mProject.IncludeElementNillable)  {
							WritePlainCell(writer, "");
						}

						if(mProject.IncludeContentModelDefault)  {
							WritePlainCell(writer, "");
						}

						if(mProject.IncludeContentModelComments)  {
							WritePlainCell(writer, "");
						}

						writer.WriteEndElement();
					}
				}
			}
		}

		private void MapAttributes(XmlWriter writer, List<SchemaAttribute> attributes, Dictionary<string, Annotation> annotationMap) {
			// An empty list writes nothing at all, not even the section heading.
			if (attributes.Count == 0) {
				return;
			}

			int nameWidth = 25;
			int typeWidth = 25;
			int descriptionWidth = 50;
			int requiredWidth = 20;
			int defaultWidth = 25;

			// With all columns on the total is 145, giving name 17%, type 17%, required 13%,
			// default 17% and description 34%; each share is truncated, so they add up to 98%.
			int totalWidth = nameWidth;
			if (mProject.IncludeAttributeType) {
				totalWidth += typeWidth;
			}
			if (mProject.IncludeAttributeRequired) {
				totalWidth += requiredWidth;
			}
			if (mProject.IncludeAttributeDefault) {
				totalWidth += defaultWidth;
			}
			if (mProject.IncludeAttributeComments) {
				totalWidth += descriptionWidth;
			}

			writer.WriteStartElement("section");
			writer.WriteAttributeString("role", "inline");
			writer.WriteElementString("title", mTextMap["AttributesTopicTitle"]);				

			writer.WriteStartElement("informaltable");
			writer.WriteAttributeString("class", "reference");

			WriteColumnWidthElement(writer, Convert.ToInt32(nameWidth * 100 / totalWidth) + "%");
			if (mProject.IncludeAttributeType) {
				WriteColumnWidthElement(writer, Convert.ToInt32(typeWidth * 100 / totalWidth) + "%");
			}
			if (mProject.IncludeAttributeRequired) {
				WriteColumnWidthElement(writer, Convert.ToInt32(requiredWidth * 100 / totalWidth) + "%");
			}
			if (mProject.IncludeAttributeDefault) {
				WriteColumnWidthElement(writer, Convert.ToInt32(defaultWidth * 100 / totalWidth) + "%");
			}
			if (mProject.IncludeAttributeComments) {
				WriteColumnWidthElement(writer, Convert.ToInt32(descriptionWidth * 100 / totalWidth) + "%");
			}
				
			writer.WriteStartElement("thead");

			writer.WriteStartElement("tr");

			WriteColumnHeadingElement(writer, mTextMap["AttributeNameHeading"]);

			if (mProject.IncludeAttributeType) {
				WriteColumnHeadingElement(writer, mTextMap["AttributeTypeHeading"]);
			}

			if (mProject.IncludeAttributeRequired) {
				WriteColumnHeadingElement(writer, mTextMap["AttributeRequiredHeading"]);
			}

			if (mProject.IncludeAttributeDefault) {
				WriteColumnHeadingElement(writer, mTextMap["AttributeDefaultHeading"]);
			}

			if (mProject.IncludeAttributeComments) {
				WriteColumnHeadingElement(writer, mTextMap["AttributeDescriptionHeading"]);
			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteStartElement("tbody");
			
			foreach(SchemaAttribute listedAttribute in attributes)  {
				SchemaAttribute attribute;
				// Each listed attribute is looked up as a global attribute by requalified name;
				// attribute stays null when there is none.
				mAttributeMap.TryGetValue(mSource.Requalify(listedAttribute.QualifiedName), out attribute);
				// A mapped, non-excluded global attribute always gets a row; any other gets one
				// only when attribute topics are not omitted. Example: with OmitAttributeTopics
				// on, an attribute with no global counterpart is skipped; with it off, the same
				// attribute gets a plain-text row.
				if ((attribute != null && !attribute.Exclude) || !mProject.OmitAttributeTopics) {
					writer.WriteStartElement("tr");
					// With no global attribute, an excluded one, or attribute topics omitted, the
					// name is written as plain text, using the listed attribute when no global one
					// exists.
					if (attribute == null || attribute.Exclude || mProject.OmitAttributeTopics) {
						if (attribute == null) {
							attribute = listedAttribute;
						}
						WritePlainCell(writer, FormatAttributeName(attribute, true));
					} else {
						WriteLinkCell(writer, FormatAttributeName(attribute, true), GenerateIdRef(mSource.Requalify(attribute.QualifiedName), "Attributes"));
					}

					if (mProject.IncludeAttributeType) {
						string currType = null;
						string currTypeSuffix = null;

						// Same type choice as in attribute topics: a non-blank TypeName, else
						// BaseType with its derivation suffix.
						if (attribute.TypeName != null && attribute.TypeName.Trim().Length > 0) {
							currTypeSuffix = "";
							currType = attribute.TypeName;
						}
						else {
							currType = attribute.BaseType;
							currTypeSuffix = FormatDerivedBySuffix(attribute.DerivedBy);
						}
						
						SchemaSimpleType currSimpleType = null;

						if(currType != null)  {
							mSimpleTypeMap.TryGetValue(mSource.Requalify(currType), out currSimpleType);
						}

						// The type cell links only to a mapped, non-excluded simple type;
						// otherwise it shows the formatted name plus suffix as text.
						string currTypeFinal = FormatSimpleTypeName(currType);

						if (currSimpleType != null && currSimpleType.Exclude == false) {
							WriteLinkCell(writer, currTypeFinal + currTypeSuffix, GenerateIdRef(mSource.Requalify(currType), "Simple Types"));
						}
						else {
							WritePlainCell(writer, currTypeFinal + currTypeSuffix);
						}
					}

					if (mProject.IncludeAttributeRequired) {
						WritePlainCell(writer, attribute.Required ? mTextMap["AttributeRequiredTrue"] : mTextMap["AttributeRequiredFalse"]);
					}

					if (mProject.IncludeAttributeDefault) {
						WritePlainCell(writer, attribute.DefaultValue);
					}

					if (mProject.IncludeAttributeComments) {
						// Descriptions come from annotations applied to the global attribute when
						// one was found, else to the listed one.
						IDescribable attributeSummary = mSource.ApplyAnnotations(attribute, "Attributes", mAnnotationMap, attribute.Title);
						if (attributeSummary.Description == null || attributeSummary.Description.Nodes.Count == 0) {
							if (mProject.MarkMissingDescriptions) {
								WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
							}
							else {
								WriteDescriptionCell(writer, attributeSummary.Description);
							}
						}
						else {
							WriteDescriptionCell(writer, attributeSummary.Description);
						}
					}

					writer.WriteEndElement();
				}

			}

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteEndElement();

		}

		/// <summary>
		/// Generate an XML ID for a content item.
		/// </summary>
		/// <param name="itemName">The name of the item being identified.</param>
		/// <param name="itemType">The type of item being identified (Elements, Attributes, Complex Types, Simple Types or Sources).</param>
		/// <returns>An XML ID based on the qualified name of the item.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="itemName"/> or <paramref name="itemType"/> is null.</exception>
		/// <exception cref="InvalidOperationException"><paramref name="itemType"/> is an unknown category of source item.</exception>
		public override string GenerateItemId(string itemName, string itemType) {
			// The category must be one of the five strings in the switch; its two-letter prefix
			// keeps ids of different categories apart even for equal names.
			if (itemName == null) {
				throw new ArgumentNullException("itemName");
			}
			if (itemType == null) {
				throw new ArgumentNullException("itemType");
			}

			string prefix = null;
			switch (itemType) {
				case "Elements":
					prefix = "EL";
					break;
				case "Attributes":
					prefix = "AT";
					break;
				case "Complex Types":
					prefix = "CT";
					break;
				case "Simple Types":
					prefix = "ST";
					break;
				case "Sources":
					prefix = "XS";
					break;
				default:
					throw new InvalidOperationException("Unknown item type: " + itemType);
			}

			// Example: "a:b [c]" as a complex type gives "CT-a_b__c_". Characters not listed, such
			// as '.' or '#', are kept, and names that differ only in the listed characters produce
			// the same id.
			return prefix + "-" + itemName.Replace('/', '_').Replace('\\', '_').Replace('?', '_').Replace(':', '_').Replace(']', '_').Replace('[', '_').Replace(' ', '_').Replace('&', '_').Replace('"', '_');
		}
		#endregion
	}
}
