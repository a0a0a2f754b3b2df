/*
 * Builds the schema model of a SchemaSource from an XSD file: global and local elements,
 * attributes, complex types and simple types, each with its description, example, restrictions and
 * the raw XML of its declaration. The public Load parses the file twice. The first pass produces
 * an XmlDocument kept for definition lookups, and the second goes through XmlSchema.Read. The
 * schema is then recompiled in an XmlSchemaSet, and imports, includes and redefines are walked to
 * gather prefixes and dependent schemas. Each schema object is then converted by a family of Load
 * methods that share per-load lookup dictionaries. Those dictionaries exist only during a load,
 * while mDependencies stays afterwards for GetDependencies, which needs a completed Load.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Net;
using System.Net.Cache;
using System.Drawing.Design;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Xml.Schema;
using XmlTextReader = System.Xml.XmlTextReader;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// Schema source whose content comes from the .xsd file named by SchemaPath; its Elements,
	/// Attributes, ComplexTypes and SimpleTypes lists are refilled on every Load.
	/// </summary>
	public class XsdSource : SchemaSource
	{
		/// <summary>
		/// Parsed schema documents keyed by path. Load(ISettings) holds the root file here only
		/// while it loads, so LoadDefinition can copy declaration XML; at any other time the
		/// dictionary is empty and definitions come back null.
		/// </summary>
		private Dictionary<string, XmlNode> mSchemaDocs; 
		/// <summary>
		/// Binds the prefix "xs" to the XML Schema namespace for the XPath queries in
		/// LoadDefinition; recreated by Load(XmlTextReader, XmlSchema).
		/// </summary>
		private XmlNamespaceManager mNsMgr;
		/// <summary>
		/// Schemas keyed by normalized location. LoadImports and LoadSchemas check it before
		/// recursing so that a schema reached twice, or through a cycle, is walked once; Load
		/// clears it between phases.
		/// </summary>
		private Dictionary<string, System.Xml.Schema.XmlSchema> mVisitedSchema; 
		private Dictionary<string, string> mSimpleAnonymous;
		/// <summary>
		/// Lookups keyed by name that hand back the object already built for a declaration met
		/// again; created at the start of Load(XmlSchema, bool) and set to null at its end.
		/// </summary>
		private Dictionary<string, SchemaElement> mElementLookup;
		private Dictionary<string, SchemaAttribute> mAttributeLookup;
		private Dictionary<string, SchemaComplexType> mComplexLookup;
		private Dictionary<string, SchemaSimpleType> mSimpleLookup;
		/// <summary>
		/// Attribute groups keyed by qualified name, filled from every visited schema so that
		/// LoadAttributes can expand an attributeGroup reference whatever schema declared the
		/// group.
		/// </summary>
		private Dictionary<string, XmlSchemaAttributeGroup> mAttributeGroups;
		/// <summary>
		/// Map from each visited schema location to its namespace and prefix; null until a Load
		/// completes, which is what GetDependencies checks.
		/// </summary>
		private Dictionary<string, SchemaNamespace> mDependencies;
		/// <summary>
		/// Namespace URI to prefix; LoadImports checks it by URI so that an imported file only adds
		/// a prefix for a namespace not already known.
		/// </summary>
		private Dictionary<string, string> mPrefixes;
		private XmlSchemaSet mSchemaSet;

		/// <summary>
		/// Only these two collections exist before the first load; the lookups are created fresh by
		/// each Load(XmlSchema, bool).
		/// </summary>
		public XsdSource()
		{
			mSchemaDocs = new Dictionary<string, XmlNode>();
			mPrefixes = new Dictionary<string, string>();
		}

		/// <summary>
		/// Property pages shown for this source, each bound to this instance.
		/// </summary>
		public override Control[] GetPropertyControls()
		{
			return new Control[] {new XsdSourcePage(this), new VerifySchemaPage(this)};
		} //	GetPropertyControls

		public override string SourceType { get { return "Xsd"; } }
		
		/// <summary>
		/// True only when a target namespace with a non-empty URI is set, so a schema without a
		/// target namespace is never global.
		/// </summary>
		public override bool IsGlobal 
		{
			get { return TargetNamespace != null && !string.IsNullOrEmpty(TargetNamespace.Namespace); }
		} //	IsGlobal

		/// <summary>
		/// Runs a full Load with the given settings and returns the loaded elements as a new list
		/// of describable items.
		/// </summary>
		public override List<IDescribable> Verify(ISettings settings)
		{
			this.Load(settings);
			return new List<IDescribable>(Elements.ToArray());
		} //	Verify

		/// <summary>
		/// Entry point for loading from SchemaPath; needs non-null settings and a set SchemaPath,
		/// and turns argument, URI, I/O, web, XML and schema failures into DataException so callers
		/// handle one exception type.
		/// </summary>
		public override void Load(ISettings project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			if (this.SchemaPath == null)
				throw new InvalidOperationException("SchemaPath property not set.");

			// Namespace mappings are taken only from a SchemaProject; any other ISettings loads
			// without them.
			if (project is SchemaProject)
				MapNamespaces((project as SchemaProject).Namespaces);

			XmlReader xmlReader = null;
			XmlTextReader reader = null;
			try
			{
				// DTDs are allowed, but with a null XmlResolver external resources named in the
				// file are not fetched.
				XmlDocument document = new XmlDocument();
				XmlReaderSettings readerPrefs = new XmlReaderSettings();
				readerPrefs.ProhibitDtd = false;
				readerPrefs.XmlResolver = null;
				xmlReader = XmlReader.Create(this.SchemaPath, readerPrefs);
				document.Load(xmlReader);
				xmlReader.Close();
				xmlReader = null;

				// Second reader over the same file; Load(reader, null) reads namespace
				// declarations from it and builds the XmlSchema from it.
				reader = new XmlTextReader(this.SchemaPath);
				reader.XmlResolver = null;
				// The root document is stored under SchemaPath, the key form LoadDefinition
				// produces from file URIs, and removed again once loading ends so no document is
				// held between loads.
				mSchemaDocs.Clear();
				mSchemaDocs.Add(this.SchemaPath, document);
				Load(reader, null);
				reader.Close();
				reader = null;
				mSchemaDocs.Clear();

				// Keeps only items with no namespace or with the target namespace; for example an
				// element that came from an imported namespace is dropped here, while one declared
				// without a namespace stays. The same filter is repeated for each of the four
				// lists.
				List<SchemaElement> loadedElements = Elements;
				Elements = new List<SchemaElement>();
				foreach (SchemaElement element in loadedElements)
				{
					if ((element.Namespace == null || element.Namespace.Length == 0) || 
						(TargetNamespace != null && element.Namespace == TargetNamespace.Namespace))
						Elements.Add(element);
				} // foreach

				List<SchemaAttribute> loadedAttributes = Attributes;
				Attributes = new List<SchemaAttribute>();
				foreach (SchemaAttribute attribute in loadedAttributes)
				{
					if ((attribute.Namespace == null || attribute.Namespace.Length == 0) || 
						(TargetNamespace != null && attribute.Namespace == TargetNamespace.Namespace))
						Attributes.Add(attribute);
				} // foreach

				List<SchemaComplexType> loadedComplexTypes = ComplexTypes;
				ComplexTypes = new List<SchemaComplexType>();
				foreach (SchemaComplexType complex in loadedComplexTypes)
				{
					if ((complex.Namespace == null || complex.Namespace.Length == 0) || 
						(TargetNamespace != null && complex.Namespace == TargetNamespace.Namespace))
						ComplexTypes.Add(complex);
				} // foreach

				List<SchemaSimpleType> loadedSimpleTypes = SimpleTypes;
				SimpleTypes = new List<SchemaSimpleType>();
				foreach (SchemaSimpleType simple in loadedSimpleTypes)
				{
					if ((simple.Namespace == null || simple.Namespace.Length == 0) || 
						(TargetNamespace != null && simple.Namespace == TargetNamespace.Namespace))
						SimpleTypes.Add(simple);
				} // foreach
				base.Title = null;
			} // try
			catch (System.ArgumentException e)
			{
				throw new DataException(e.Message);
			} // catch
			catch (UriFormatException e)
			{
				throw new DataException(e.Message);
			} // catch
			catch (System.IO.IOException e)
			{
				throw new DataException(e.Message);
			} // catch
			catch (WebException e)
			{
				throw new DataException(e.Message, e);
			} // catch
			catch (XmlException e) 
			{ 
				throw new DataException(e.Message, e); 
			} // catch
			catch (XmlSchemaException e)
			{
				throw new DataException(e.Message, e);
			} // catch
			finally
			{
				// Each reader is set to null after its normal Close, so this block only closes a
				// reader left open by an exception.
				if (xmlReader != null)
					xmlReader.Close();
				if (reader != null)
					reader.Close();
			} // finally
		} //	Load

		public void Load(XmlTextReader reader, XmlSchema schema)
		{
			// Status stays "Offline" until Load(XmlSchema, bool) reaches its end and sets
			// "Connected"; any failure on the way leaves it offline.
			this.Status = "Offline";
			try
			{
				mNsMgr = new XmlNamespaceManager(new NameTable());
				mNsMgr.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");

				// Advances to the root element so that its local namespace declarations can be
				// read and registered as prefixes before the schema is parsed.
				while (reader.NodeType != XmlNodeType.Element)
					reader.Read();
				IDictionary<string, string> namespaces = reader.GetNamespacesInScope(XmlNamespaceScope.Local);
				foreach (string prefix in namespaces.Keys)
				{
					this.AddPrefix(namespaces[prefix], prefix);
				} // foreach

				if (schema != null && schema.Namespaces != null)
				{
					foreach (XmlQualifiedName name in schema.Namespaces.ToArray())
					{
						AddPrefix(name.Namespace, name.Name);
					} // foreach
				}
				// The xml prefix is always bound, since it is predeclared in XML and never appears
				// in the file's declarations.
				AddPrefix("http://www.w3.org/XML/1998/namespace", "xml");

				// With no schema supplied, the schema is parsed from the reader, now positioned on
				// the root element; validation errors throw through xss_ValidationEventHandler.
				if (schema == null)
				{
					schema = System.Xml.Schema.XmlSchema.Read(reader, 
						new System.Xml.Schema.ValidationEventHandler(this.xss_ValidationEventHandler));
				}
				// Passing true makes the next step recompile the schema from SchemaPath so that
				// post-compilation information is available.
				Load(schema, true);
			} // try
			catch (System.IO.IOException e)
			{
				throw new DataException(e.Message);
			} // catch
			catch (XmlException e)
			{
				throw new DataException(e.Message);
			} // catch
			catch (WebException e)
			{
				throw new DataException(e.Message);
			} // catch
			catch (XmlSchemaException e)
			{
				throw new DataException(e.Message);
			} // catch
		} //	Load

		/// <summary>
		/// Converts a schema into this source's lists; every per-load lookup is recreated here, so
		/// a reload never reuses objects from a previous one.
		/// </summary>
		public void Load(XmlSchema schema, bool reloadSchema)
		{
			this.Status = "Offline";
			XmlReader xmlReader = null;
			this.mAttributeGroups = new Dictionary<string, XmlSchemaAttributeGroup>();
			this.mSimpleAnonymous = new Dictionary<string, string>();
			this.mElementLookup = new Dictionary<string, SchemaElement>();
			this.mAttributeLookup = new Dictionary<string, SchemaAttribute>();
			this.mSimpleLookup = new Dictionary<string, SchemaSimpleType>();
			this.mComplexLookup = new Dictionary<string, SchemaComplexType>();
			this.mVisitedSchema = new Dictionary<string, System.Xml.Schema.XmlSchema>();

			try 
			{
				// Recompiling through an XmlSchemaSet fills post-compilation data used below, such
				// as ElementSchemaType, AttributeUses and ContentTypeParticle. UPA checking is
				// turned off so that schemas with ambiguous content models still compile.
				if (reloadSchema && SchemaPath != null && SchemaPath.Length > 0)
				{
					XmlReaderSettings readerPrefs = new XmlReaderSettings();
					readerPrefs.ProhibitDtd = false;
					readerPrefs.XmlResolver = null;
					xmlReader = XmlReader.Create(this.SchemaPath, readerPrefs);
					System.Xml.Schema.XmlSchemaSet schemaSet = new System.Xml.Schema.XmlSchemaSet();
					schemaSet.ValidationEventHandler += 
						new System.Xml.Schema.ValidationEventHandler(this.xss_ValidationEventHandler);
					schemaSet.Add(schema.TargetNamespace, xmlReader);
					schemaSet.CompilationSettings.EnableUpaCheck = false;
					schemaSet.Compile();
					xmlReader.Close();
					// The compiled schema with the same target namespace replaces the one passed
					// in; if none matches, the original object is kept.
					foreach (XmlSchema compiledSchema in schemaSet.Schemas())
						if (compiledSchema.TargetNamespace == schema.TargetNamespace)
						{
							schema = compiledSchema;
							break;
						}
					// Records the root and every imported or redefined schema in mVisitedSchema
					// and adds prefixes found in their files.
					LoadImports(schema, SchemaPath);
				}

				// The lists are emptied so that a reload replaces, not appends to, the earlier
				// model.
				Attributes.Clear();
				Elements.Clear();
				ComplexTypes.Clear();
				SimpleTypes.Clear();

				// All top-level annotations are joined with newlines into the description of the
				// source itself.
				StringBuilder globalDescription = new StringBuilder();
				foreach (System.Xml.Schema.XmlSchemaObject item in schema.Items)
				{
					XmlSchemaAnnotation annotation = item as XmlSchemaAnnotation;
					if (annotation != null)
					{
						if (globalDescription.Length > 0)
							globalDescription.Append("\n");
						globalDescription.Append(this.LoadDescription(annotation));
					} // if
				} // foreach
				this.ParseComments(globalDescription.ToString(), this);
				// LoadSchemas adds to mVisitedSchema with Dictionary.Add, which throws on a key
				// already present, so the entries left by LoadImports must be removed first.
				this.mVisitedSchema.Clear();
				// The target namespace and its prefix are set before conversion starts.
				TargetNamespace = new SchemaNamespace();
				TargetNamespace.Namespace = schema.TargetNamespace;
				TargetNamespace.Prefix = FindPrefix(schema.TargetNamespace);
				LoadSchemas(schema, SchemaPath, false);
				// Groups from every visited schema are registered before any conversion, so that a
				// reference in the root schema to a group declared in an imported schema resolves;
				// when two schemas share a group name, the first one seen is kept.
				foreach (XmlSchema childSchema in this.mVisitedSchema.Values)
				{
					foreach (XmlSchemaAttributeGroup group in childSchema.AttributeGroups.Values)
					{
						string name = this.GetQualifiedName(group.QualifiedName);
						if (!this.mAttributeGroups.ContainsKey(name))
							this.mAttributeGroups.Add(name, group);
					} // foreach
				} // foreach
				LoadSchema(schema);
				if (SchemaPath == null)
				{
					foreach (XmlSchema childSchema in this.mVisitedSchema.Values)
					{
						LoadSchema(childSchema);
					} // foreach
				}
				// One dependency is recorded per visited schema, the root included; a schema
				// without a target namespace gets an empty namespace. GetDependencies later leaves
				// out the entry for SchemaPath.
				this.mDependencies = new Dictionary<string, SchemaNamespace>();
				foreach (string visitedPath in this.mVisitedSchema.Keys)
				{
					System.Xml.Schema.XmlSchema visited = this.mVisitedSchema[visitedPath];
					SchemaNamespace ns = new SchemaNamespace();
					if (visited.TargetNamespace != null)
						ns.Namespace = visited.TargetNamespace;
					else
						ns.Namespace = string.Empty;

					ns.Prefix = this.FindPrefix(ns.Namespace);
					this.mDependencies.Add(visitedPath, ns);
				} // foreach
				this.mVisitedSchema.Clear();
				// After sorting, the lookups are released; the Load helpers read them, so they can
				// only be used within a Load.
				this.Elements.Sort();
				this.Attributes.Sort();
				this.ComplexTypes.Sort();
				this.SimpleTypes.Sort();
				this.mElementLookup.Clear();
				this.mElementLookup = null;
				this.mAttributeLookup.Clear();
				this.mAttributeLookup = null;
				this.mSimpleLookup.Clear();
				this.mSimpleLookup = null;
				this.mComplexLookup.Clear();
				this.mComplexLookup = null;
				this.mSimpleAnonymous.Clear();
				this.mSimpleAnonymous = null;
				this.mAttributeGroups.Clear();
				this.mAttributeGroups = null;
				this.Status = "Connected";
			} // try
			finally
			{
				if (xmlReader != null)
					xmlReader.Close();
			} // finally
		} //	Load

		/// <summary>
		/// Only Error severity stops loading; warnings are ignored. The thrown DataException aborts
		/// the current Read or Compile and carries the position, line and source URI when the event
		/// has an exception.
		/// </summary>
		private void xss_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == System.Xml.Schema.XmlSeverityType.Error)
			{
				if (e.Exception != null)
				{
					throw new DataException(string.Format("The XML schema contains the following error " + 
					                                      "that prevents it from being loaded:\n\n" + 
					                                      "{0}\n\nThe error occurred at position {1} on line {2} " + 
					                                      "in the following schema file:\n\n{3}:", e.Message,
					                                      e.Exception.LinePosition, e.Exception.LineNumber, 
					                                      e.Exception.SourceUri));
				}
				else
				{
					throw new DataException(string.Format("The XML schema contains the following error " +
					                                      "that prevents it from being loaded:\n\n{0}", 
					                                      e.Message));
				} // else
			} // if
		} //	xss_ValidationEventHandler

		private void LoadSchema(XmlSchema schema)
		{
			// Only the first top-level annotation is used here, and only when the source has no
			// description yet, so the root description built in Load, which joins all of them,
			// is kept.
			foreach (System.Xml.Schema.XmlSchemaObject item in schema.Items)
			{
				XmlSchemaAnnotation annotation = item as XmlSchemaAnnotation;
				if (annotation != null && (this.Description == null || this.Description.Nodes.Count == 0))
				{
					this.ParseComments(this.LoadDescription(annotation), this);
					break;
				}
			} // foreach
			// Registers this schema's groups under qualified names, keeping an entry already
			// present.
			foreach (XmlSchemaAttributeGroup attributeGroup in schema.AttributeGroups.Values)
			{
				string name = this.GetQualifiedName(attributeGroup.QualifiedName);
				if (!this.mAttributeGroups.ContainsKey(name))
					this.mAttributeGroups.Add(name, attributeGroup);
			} // foreach
			// A global attribute already converted under the same qualified name, or a prohibited
			// one, is skipped. No parent is passed, so the attribute takes no namespace from an
			// owner.
			foreach (System.Xml.Schema.XmlSchemaAttribute attribute in schema.Attributes.Values)
			{
				if (this.mAttributeLookup.ContainsKey(this.GetQualifiedName(attribute.QualifiedName)) ||
				    attribute.Use == System.Xml.Schema.XmlSchemaUse.Prohibited)
					continue;
				SchemaAttribute attr = this.LoadAttribute(attribute, null, null, null, "");
				Attributes.Add(attr);
			} // foreach

			// Each named type is converted once; the lookup check keeps a type already converted
			// from being added twice. The new type is then registered under its Name.
			foreach (System.Xml.Schema.XmlSchemaObject type in schema.SchemaTypes.Values)
			{
				XmlSchemaComplexType complex = type as XmlSchemaComplexType;
				if (complex != null && !this.mComplexLookup.ContainsKey(this.GetQualifiedName(complex.QualifiedName)))
				{
					SchemaComplexType complexType = this.LoadComplexType(complex);
					ComplexTypes.Add(complexType);
					this.mComplexLookup.Add(complexType.Name, complexType);
				} // if
				XmlSchemaSimpleType simple = type as XmlSchemaSimpleType;
				if (simple != null && !this.mSimpleLookup.ContainsKey(this.GetQualifiedName(simple.QualifiedName)))
				{
					SchemaSimpleType simpleType = this.LoadSimpleType(simple);
					SimpleTypes.Add(simpleType);
					this.mSimpleLookup.Add(simpleType.Name, simpleType);
				} // if
			} // foreach
			// Global elements already present in the lookup, for example after being reached
			// through a content model, are not converted a second time.
			foreach (System.Xml.Schema.XmlSchemaElement element in schema.Elements.Values)
			{
				if (this.mElementLookup.ContainsKey(this.GetQualifiedName(element.QualifiedName)))
					continue;
				SchemaElement schemaElement = this.LoadElement(element, null, null, "");
				Elements.Add(schemaElement);
			} // foreach
		} //	LoadSchema

		/// <summary>
		/// Returns one unloaded XsdSource per schema reached from this one, named by its prefix and
		/// set to its location and namespace; this source's own path is left out. Throws if no Load
		/// has completed.
		/// </summary>
		public override List<Source> GetDependencies()
		{
			if (this.mDependencies == null)
				throw new InvalidOperationException("Load not yet called.");
			List<Source> sources = new List<Source>();
			foreach (string name in this.mDependencies.Keys)
			{
				if (name != this.SchemaPath)
				{
					SchemaSource source = new XsdSource();
					source.Name = this.mDependencies[name].Prefix;
					source.SchemaPath = name;
					source.TargetNamespace = this.mDependencies[name];
					sources.Add(source);
				}
			} // foreach
			return sources;
		} //	GetDependencies

		//
		// Look at the namespace directly, and then any namespaces that are connected indirectly.
		//
		private void LoadSchemas(XmlSchema schema, string schemaPath, bool included)
		{
			if (schemaPath == null)
				return;

			if (!included)
			{
				this.mVisitedSchema.Add(schemaPath, schema);
				if (schema.Namespaces != null)
				{
					foreach (XmlQualifiedName name in schema.Namespaces.ToArray())
					{
						AddPrefix(name.Namespace, name.Name);
					} // foreach
				}
			}

			foreach (System.Xml.Schema.XmlSchemaObject include in schema.Includes) 
			{
				string schemaLocation = null;
				XmlSchemaImport import = include as XmlSchemaImport;
				if (import != null) 
				{
					// Unresolved imports and the import of the xml namespace add no dependency.
					if (import.Schema == null || import.Schema.TargetNamespace == "http://www.w3.org/XML/1998/namespace")
						continue;
					schemaLocation = this.NormalizeSchemaLocation(schemaPath, import.SchemaLocation);
					if (this.mVisitedSchema.ContainsKey(schemaLocation))
						schemaLocation = null;
					else
						this.LoadSchemas(import.Schema, schemaLocation, false);
				}
				// An include whose schema did not resolve is skipped, like such an import.
				XmlSchemaInclude schemaInclude = include as XmlSchemaInclude;
				if (schemaInclude != null && schemaInclude.Schema != null) 
				{
					schemaLocation = this.NormalizeSchemaLocation(schemaPath, schemaInclude.SchemaLocation);
					if (this.mVisitedSchema.ContainsKey(schemaLocation))
						schemaLocation = null;
					else
						this.LoadSchemas(schemaInclude.Schema, schemaLocation, true);
				}
				System.Xml.Schema.XmlSchemaRedefine redefine = include as System.Xml.Schema.XmlSchemaRedefine;
				if (redefine != null && redefine.Schema != null && 
				    redefine.Schema.TargetNamespace != "http://www.w3.org/XML/1998/namespace")
				{
					schemaLocation = this.NormalizeSchemaLocation(schemaPath, redefine.SchemaLocation);
					if (this.mVisitedSchema.ContainsKey(schemaLocation))
						schemaLocation = null;
					else
						this.LoadSchemas(redefine.Schema, schemaLocation, false);
				}
			} // foreach
		} //	LoadSchemas

		/// <summary>
		/// Turns a schema location into the key form used by mVisitedSchema. An absolute URI is
		/// taken as is, and a relative one is resolved against the base path. File URIs come back
		/// as local paths: base C:\s\main.xsd with location types/common.xsd gives
		/// C:\s\types\common.xsd.
		/// </summary>
		private string NormalizeSchemaLocation(string baseSchemaPath, string schemaLocation)
		{
			Uri uri;
			if (baseSchemaPath == null || Uri.IsWellFormedUriString(schemaLocation, UriKind.Absolute))
				uri = new Uri(schemaLocation);
			else
			{
				Uri baseUri = new Uri(baseSchemaPath);
				uri = new Uri(baseUri, schemaLocation);
			}

			if (uri.Scheme == "file")
				return uri.LocalPath;
			return uri.AbsoluteUri;
		} //	NormalizeSchemaLocation

		/// <summary>
		/// First walk over the compiled schema. It records the root and every imported or redefined
		/// schema, skipping unresolved ones and the xml namespace. Then it opens each newly reached
		/// file just long enough to read the namespace declarations on its root element. Includes
		/// are not followed here.
		/// </summary>
		private void LoadImports(XmlSchema schema, string schemaPath)
		{			
			XmlTextReader reader = null;
			try
			{
				this.mVisitedSchema.Add(schemaPath, schema);
				foreach (System.Xml.Schema.XmlSchemaObject include in schema.Includes) 
				{
					string schemaLocation = null;
					XmlSchemaImport import = include as System.Xml.Schema.XmlSchemaImport;
					if (import != null) 
					{
						if (import.Schema == null || import.Schema.TargetNamespace == "http://www.w3.org/XML/1998/namespace")
							continue;
						schemaLocation = this.NormalizeSchemaLocation(schemaPath, import.SchemaLocation);
						if (this.mVisitedSchema.ContainsKey(schemaLocation))
							schemaLocation = null;
						else
							this.LoadImports(import.Schema, schemaLocation);
					}
					XmlSchemaRedefine redefine = include as System.Xml.Schema.XmlSchemaRedefine;
					if (redefine != null)
					{
						if (redefine.Schema == null || 
							redefine.Schema.TargetNamespace == "http://www.w3.org/XML/1998/namespace")
							continue;
						schemaLocation = this.NormalizeSchemaLocation(schemaPath, redefine.SchemaLocation);
						if (this.mVisitedSchema.ContainsKey(schemaLocation))
							schemaLocation = null;
						else
							this.LoadImports(redefine.Schema, schemaLocation);
					}

					// A location is non-null here only when the import or redefine led to a schema
					// not seen before, so each file is opened once.
					if (schemaLocation != null)
					{
						reader = new XmlTextReader(schemaLocation);
						reader.ProhibitDtd = false;
						reader.XmlResolver = null;
						while (reader.NodeType != XmlNodeType.Element)
							reader.Read();
						IDictionary<string, string> namespaces = reader.GetNamespacesInScope(XmlNamespaceScope.Local);
						reader.Close();
						reader = null;
						foreach (string prefix in namespaces.Keys)
						{
							string ns = namespaces[prefix];
							if (!this.mPrefixes.ContainsKey(ns))
								this.AddPrefix(ns, prefix);
						} // foreach
					}
				} // foreach
			} // try
			finally
			{
				if (reader != null)
					reader.Close();
			} // finally
		} //	LoadImports

		/// <summary>
		/// Converts a sequence, choice or all particle into a SchemaCompositor tree. Each element
		/// particle is converted with the owner found from its place in the schema. Particles of
		/// xs:any and nested compositors are added in order.
		/// </summary>
		private SchemaCompositor LoadCompositor(System.Xml.Schema.XmlSchemaParticle contentModel, string parentName, 
			string parentType, string elementPath)
		{
			System.Xml.Schema.XmlSchemaObjectCollection items = null;

			SchemaCompositor current = new SchemaCompositor();

			// Decimal.MaxValue is how the library reports maxOccurs="unbounded", mapped to
			// int.MaxValue; maxOccurs="3" gives 3. A finite count above int.MaxValue makes
			// Convert.ToInt32 throw OverflowException.
			current.MinOccurs = System.Convert.ToInt32(contentModel.MinOccurs);
			current.MaxOccurs = contentModel.MaxOccurs == Decimal.MaxValue ? int.MaxValue : 
					System.Convert.ToInt32(contentModel.MaxOccurs);

			System.Xml.Schema.XmlSchemaSequence sequence = contentModel as System.Xml.Schema.XmlSchemaSequence;
			if (sequence != null) 
			{
				current.CompositorType = SchemaCompositorType.Sequence;
				items = sequence.Items;
			}

			System.Xml.Schema.XmlSchemaChoice choice = contentModel as System.Xml.Schema.XmlSchemaChoice;
			if (choice != null) 
			{
				current.CompositorType = SchemaCompositorType.Choice;
				items = choice.Items;
			}

			XmlSchemaAll all = contentModel as XmlSchemaAll;
			if (all != null) 
			{
				current.CompositorType = SchemaCompositorType.All;
				items = all.Items;
			}

			// When a sequence, choice or all matched, each of its items is cast to a particle and
			// handled in turn.
			if (items != null) 
			{
				foreach (System.Xml.Schema.XmlSchemaObject particle in items) 
				{
					System.Xml.Schema.XmlSchemaParticle schemaParticle = (System.Xml.Schema.XmlSchemaParticle) particle;

					System.Xml.Schema.XmlSchemaElement element = particle as System.Xml.Schema.XmlSchemaElement;
					if (element != null)
					{
						SchemaElement schemaElement = null;
						// Climbs the Parent chain to the nearest complex type, element or group to
						// find which declaration owns this particle.
						XmlSchemaObject path = schemaParticle.Parent;
						while (path != null && 
							!(path is System.Xml.Schema.XmlSchemaComplexType || 
							  path is System.Xml.Schema.XmlSchemaElement ||
							  path is XmlSchemaGroup))
							path = path.Parent;
						// Elements inside a named model group are owned by the group, marked
						// "Element Group", and have no path.
						XmlSchemaGroup group = path as XmlSchemaGroup;
						if (group != null)
							schemaElement = this.LoadElement(element, 
								this.GetQualifiedName(group.QualifiedName), "Element Group", null);
						else
						{
							System.Xml.Schema.XmlSchemaComplexType complex = path as System.Xml.Schema.XmlSchemaComplexType;
							if (complex != null)
							{
								string complexName = this.GetQualifiedName(complex.QualifiedName);
								// An anonymous complex type, or the named type the caller is
								// already loading, keeps the caller's owner and path. Any other
								// named type becomes the owner with an empty path: an element
								// reached through type Address while loading element Order is
								// recorded under Address.
								if (complexName.Length == 0 || (parentName == complexName && 
									parentType == ComplexTypeItems))
									schemaElement = this.LoadElement(element, parentName, parentType, elementPath);
								else
									schemaElement = this.LoadElement(element, complexName, ComplexTypeItems, string.Empty);
							}
							else
								schemaElement = this.LoadElement(element, parentName, parentType, elementPath); 
						} // else
						// Occurrences are set after ToReference, so they describe this particle's
						// use rather than the declaration loaded above.
						schemaElement = schemaElement.ToReference();
						schemaElement.MaxOccurs = element.MaxOccurs == Decimal.MaxValue ? int.MaxValue :
								System.Convert.ToInt32(element.MaxOccurs);
						schemaElement.MinOccurs = System.Convert.ToInt32(element.MinOccurs);
						current.Particles.Add(schemaElement);
					}
					else
					{
						// A wildcard keeps only its namespace constraint and its occurrence
						// counts.
						System.Xml.Schema.XmlSchemaAny any = schemaParticle as System.Xml.Schema.XmlSchemaAny;
						if (any != null)
						{
							SchemaAny a = new SchemaAny();
							a.Namespace = any.Namespace;
							a.MaxOccurs = any.MaxOccurs == Decimal.MaxValue ? int.MaxValue :
									System.Convert.ToInt32(any.MaxOccurs);
							a.MinOccurs = System.Convert.ToInt32(any.MinOccurs);
							current.Particles.Add(a);
							continue;
						}

						// Any other particle is treated as a nested compositor and converted
						// recursively under the same owner and path.
						SchemaCompositor inner = this.LoadCompositor(schemaParticle, parentName,
							parentType, elementPath);
						current.Particles.Add(inner);
					}
				} // foreach
			} 
			else 
			{
				// With no items the result is null. Only the library's empty particle, recognized
				// by its type name, is accepted; any other unknown particle throws.
				current = null;
				if (contentModel.ToString() != "System.Xml.Schema.XmlSchemaParticle+EmptyParticle") 
					throw new InvalidOperationException("Unknown compositor: " + contentModel.ToString());
			}

			return current;
		} //	LoadCompositor

		/// <summary>
		/// Appends attributes from a collection of attributes and group references. Each attribute
		/// is assigned an owner, an attribute group, a named complex type or the caller's parent,
		/// following the rule used for elements. Prohibited attributes are dropped.
		/// </summary>
		private void LoadAttributes(List<SchemaAttribute> attributes, ICollection schemaObjects, string defaultNamespace,
			string parentName, string parentType, string elementPath)
		{
			foreach (System.Xml.Schema.XmlSchemaObject attributeObject in schemaObjects)
			{
				XmlSchemaAttribute attribute = attributeObject as System.Xml.Schema.XmlSchemaAttribute;
				if (attribute != null)
				{
					if (attribute.Use == System.Xml.Schema.XmlSchemaUse.Prohibited)
						continue;
					XmlSchemaObject path = attribute.Parent;
					while (path != null && 
						!(path is System.Xml.Schema.XmlSchemaAttributeGroup || 
						  path is System.Xml.Schema.XmlSchemaElement ||
						  path is System.Xml.Schema.XmlSchemaComplexType))
						path = path.Parent;
					XmlSchemaAttributeGroup attributeGroup = attribute.Parent as System.Xml.Schema.XmlSchemaAttributeGroup;
					// Attributes declared directly in an attribute group take the group's
					// namespace and name and are marked "Attribute Group".
					if (attributeGroup != null)
						attributes.Add(this.LoadAttribute(attribute, 
							attributeGroup.QualifiedName.Namespace,
							this.GetQualifiedName(attributeGroup.QualifiedName), "Attribute Group",
							elementPath).ToReference());
					else 
					{
						
						System.Xml.Schema.XmlSchemaComplexType complex = path as System.Xml.Schema.XmlSchemaComplexType;
						if (complex != null)
						{
							string complexName = this.GetQualifiedName(complex.QualifiedName);
							// Same owner rule as for elements: an anonymous type, or the type
							// already being loaded, keeps the caller's owner, and another named
							// type becomes the owner.
							if (complexName.Length == 0 || (parentName == complexName && 
								parentType == ComplexTypeItems))
								attributes.Add(this.LoadAttribute(attribute, defaultNamespace, parentName, parentType, 
									elementPath).ToReference());
							else
								attributes.Add(this.LoadAttribute(attribute, defaultNamespace, complexName, 
									ComplexTypeItems, elementPath).ToReference());
						}
						else
							attributes.Add(this.LoadAttribute(attribute, defaultNamespace, parentName, parentType,
								elementPath).ToReference());
					} // else
				}
				else
				{
					// A group reference is expanded in place by recursing over the group's
					// attributes with the group as owner and an empty path. The dictionary indexer
					// throws KeyNotFoundException if the group was never registered.
					XmlSchemaAttributeGroupRef attributeGroupRef = 
						attributeObject as System.Xml.Schema.XmlSchemaAttributeGroupRef;
					if (attributeGroupRef != null)
					{
						System.Xml.Schema.XmlSchemaAttributeGroup groupRef = 
							this.mAttributeGroups[this.GetQualifiedName(attributeGroupRef.RefName)];
						this.LoadAttributes(attributes, groupRef.Attributes, defaultNamespace,
							this.GetQualifiedName(attributeGroupRef.RefName), "Attribute Group", "");
					}
					else
						throw new InvalidOperationException("Unknown attribute type:" + attributeObject.ToString());
				} // else
			} // foreach
		} //	LoadAttributes

		/// <summary>
		/// Builds an element's example from the first documentation whose source is "~Example". It
		/// normalizes line endings and strips the indentation of the first non-blank line from the
		/// text, then converts it through CommentBlock into a fragment. With no such documentation
		/// an empty fragment is returned.
		/// </summary>
		private DocBookFragment LoadExample(SchemaElement element, XmlSchemaAnnotation annotation)
		{
			if (annotation != null)
			{
				StringBuilder description = new StringBuilder();
				foreach (object item in annotation.Items)
				{
					XmlSchemaDocumentation documentation = item as XmlSchemaDocumentation;
					if (documentation != null && documentation.Source == "~Example")
					{
						foreach (XmlNode node in documentation.Markup)
						{
							int indent = 0;
							string[] lines = node.InnerText.Replace("\r\n", "\n").Replace("\r", "\n").Split('\n');
							foreach (string line in lines)
							{
								string segment = line.TrimEnd('\r', '\t', ' ');
								string trimmed = segment.Trim();
								if (trimmed.Length > 0)
								{
									// The first non-blank line sets the base indent. Lines "
									// <a>", "      <b/>" and "    </a>" become "<a>", "  <b/>" and
									// "</a>" joined by CRLF, since the base indent is 4 and 6 - 4
									// = 2.
									if (description.Length == 0)
									{
										description.Append(trimmed);
										indent = segment.Length - trimmed.Length;
									}
									else
									{
										// Lines indented less than the first line get no leading
										// spaces, since a negative extra indent is ignored.
										int extraIndent = segment.Length - trimmed.Length - indent;
										description.Append("\r\n");
										if (extraIndent > 0)
											description.Append(new string(' ', extraIndent));
										description.Append(trimmed);
									}
								}
								else if (description.Length > 0)
									description.Append("\r\n");
							} // foreach
						} // foreach
						// Trimming removes the line breaks that blank lines after the last content
						// line added.
						CommentBlock block = CommentBlock.FromPlainText(description.ToString().Trim(), false);
						return block.Summary;
					}
				} // foreach
			}
			return new DocBookFragment();
		} //	LoadExample

		/// <summary>
		/// Converts one element declaration. A reference returns at once with only name and
		/// occurrences. Otherwise the element is registered by Name and returned from the lookup on
		/// a later call, so each declaration becomes one object. Its type, content, attributes,
		/// restrictions and definition XML are then filled in.
		/// </summary>
		private SchemaElement LoadElement(System.Xml.Schema.XmlSchemaElement element, 
			string parentName, string parentType, string elementPath)
		{
			SchemaElement current = new SchemaElement();

			current.Namespace = element.QualifiedName.Namespace;
			AddNamespace(current.Namespace);
			current.LocalName = element.QualifiedName.Name;
			
			current.MaxOccurs = element.MaxOccurs == Decimal.MaxValue ? int.MaxValue :
				System.Convert.ToInt32(element.MaxOccurs);
			current.MinOccurs = System.Convert.ToInt32(element.MinOccurs);

			if (element.RefName == null || element.RefName.IsEmpty)
			{
				current.ParentName = parentName;
				current.ParentType = parentType;
				current.Path = elementPath;
				// A local element without a namespace takes the namespace taken from its parent's
				// qualified name by GetNamespace.
				if ((current.Namespace == null || current.Namespace.Length == 0)   && parentName != null)
					current.Namespace = SchemaSource.GetNamespace(parentName);
			}
			else
				return current;
			
			// Registration happens before the type is walked, so a recursive content model that
			// reaches this element again gets this same object and does not recurse without end.
			if (this.mElementLookup.ContainsKey(current.Name))
				return this.mElementLookup[current.Name];
			this.mElementLookup.Add(current.Name, current);
			// Local elements are listed here; global ones are added to Elements by LoadSchema from
			// the returned value.
			if (current.IsLocal)
				Elements.Add(current);

			current.IsAbstract = element.IsAbstract;
			current.IsNillable = element.IsNillable;

			ParseComments(LoadDescription(element.Annotation), current);
			current.Example = LoadExample(current, element.Annotation);
			if (element.SubstitutionGroup != null && !element.SubstitutionGroup.IsEmpty)
				current.Head = GetQualifiedName(element.SubstitutionGroup);

			// A global element becomes the owner of its children with an empty path, and a local
			// one extends the path: under global Order, local Item gets "/Item" and its child
			// Price gets "/Item/Price".
			if (!current.IsLocal)
			{
				parentName = current.QualifiedName;
				parentType = ElementItems;
				elementPath = "";
			}
			else
				elementPath = elementPath + "/" + current.LocalName;

			XmlSchemaComplexType complex = element.ElementSchemaType as XmlSchemaComplexType;
			if (complex != null)
			{
				current.IsComplexType = true;
				// Only an anonymous complex type is expanded inline; a named one is referred to by
				// TypeName and described by its own SchemaComplexType.
				if (complex.QualifiedName == null || complex.QualifiedName.IsEmpty)
				{
					XmlSchemaSimpleContentExtension simpleContentExtension = null;
					XmlSchemaSimpleContentRestriction simpleContentRestriction = null;
					if (complex.ContentModel != null)
					{
						simpleContentExtension = complex.ContentModel.Content as XmlSchemaSimpleContentExtension;
						simpleContentRestriction =
							complex.ContentModel.Content as XmlSchemaSimpleContentRestriction;
					}

					// The attributes declared in the content or type are used when there are any;
					// otherwise the compiled AttributeUses, which include inherited and group
					// attributes, are used.
					if (simpleContentExtension != null)
						this.LoadAttributes(current.Attributes,
							simpleContentExtension.Attributes.Count > 0 ?
							simpleContentExtension.Attributes :
							complex.AttributeUses.Values, current.Namespace, parentName, parentType, elementPath);
					else if (simpleContentRestriction != null)
					{
						this.LoadAttributes(current.Attributes,
							simpleContentRestriction.Attributes.Count > 0 ?
							simpleContentRestriction.Attributes :
							complex.AttributeUses.Values, current.Namespace, parentName, parentType, elementPath);
						this.LoadRestrictions(current.Restrictions, 
							simpleContentRestriction.Facets);
					}
					else
						this.LoadAttributes(current.Attributes,
							complex.Attributes.Count > 0 ?
							complex.Attributes :
							complex.AttributeUses.Values, current.Namespace, parentName, parentType, elementPath);
					// The content type is parsed by enum member name, so SchemaContentType must
					// keep the same names as the library enumeration. Mixed with no particles
					// becomes TextOnly, and element-only with no particles becomes Empty.
					current.ContentModel = this.LoadCompositor(complex.ContentTypeParticle, parentName, parentType, elementPath);
					current.ContentType = (SchemaContentType)Enum.Parse(typeof(SchemaContentType), complex.ContentType.ToString());
					if (current.ContentType == SchemaContentType.Mixed)
						if (current.ContentModel == null || current.ContentModel.Particles.Count == 0)
							current.ContentType = SchemaContentType.TextOnly;
					if (current.ContentType == SchemaContentType.ElementOnly)
						if (current.ContentModel == null || current.ContentModel.Particles.Count == 0)
							current.ContentType = SchemaContentType.Empty;
					// Base type and derivation are recorded only when the base has a name.
					if (complex.BaseXmlSchemaType != null && !complex.BaseXmlSchemaType.QualifiedName.IsEmpty)
					{
						current.BaseType = this.GetQualifiedName(complex.BaseXmlSchemaType.QualifiedName);
						current.DerivedBy = (SchemaDerivationType)Enum.Parse(typeof(SchemaDerivationType),
							complex.DerivedBy.ToString());
					}
				}
				else
					current.TypeName = this.GetQualifiedName(complex.QualifiedName);
			}
			else
			{
				XmlSchemaSimpleType simple = element.ElementSchemaType as System.Xml.Schema.XmlSchemaSimpleType;
				if (simple != null)
				{
					// Enumerations and facets come from the restriction whether the simple type is
					// named or anonymous.
					XmlSchemaSimpleTypeRestriction simpleRestriction = 
						simple.Content as System.Xml.Schema.XmlSchemaSimpleTypeRestriction;
					if (simpleRestriction != null)
					{
						this.LoadEnumerations(current.Enumerations, simpleRestriction.Facets);
						this.LoadRestrictions(current.Restrictions, simpleRestriction.Facets);
					}

					// An anonymous simple type is converted only to copy its base, derivation and,
					// when the element has none, its description; a named one is referred to by
					// TypeName.
					if (simple.QualifiedName == null || simple.QualifiedName.IsEmpty)
					{
						SchemaSimpleType type = this.LoadSimpleType(simple);
						current.DerivedBy = type.DerivedBy;
						current.BaseType = type.BaseType;
						if (current.Description == null || current.Description.Nodes.Count == 0)
							current.Description = type.Description;
					}
					else
						current.TypeName = GetQualifiedName(simple.QualifiedName);
				}
				else
					throw new InvalidOperationException("Unknown element schema type: " + element.ElementSchemaType.ToString());
			} // else

			// Copies the TypeName of an already loaded element whose local name and namespace
			// match this element's RefName.
			if (element.ElementSchemaType.Name == null && element.RefName != null)
			{
				foreach (SchemaElement refElement in Elements)
				{
					if (refElement.LocalName == element.RefName.Name && refElement.Namespace == element.RefName.Namespace)
					{
						current.TypeName = refElement.TypeName;
						break;
					}
				} // foreach
			}

			current.DefaultValue = element.DefaultValue;
			current.Definition = this.LoadDefinition(element.SourceUri, current.Name, "element");
			return current;
		} //	LoadElement

		private string LoadDefinition(string sourceUri, string name, string type)
		{
			if (sourceUri == null)
				return null;
			if (sourceUri.StartsWith("file:///"))
				sourceUri = sourceUri.Substring(8).Replace('/', '\\');
			if (this.mSchemaDocs.ContainsKey(sourceUri))
			{
				XmlNode document = this.mSchemaDocs[sourceUri];
				XmlNode node = document.SelectSingleNode("/xs:schema/xs:" + type + "[@name = '" + name + "']", this.mNsMgr);
				// A qualified name such as urn:a:Order is not a declared name, so the search is
				// repeated with the part after the last colon, Order.
				if (node == null && name.IndexOf(':') != -1)
				{
					if (name.StartsWith("http:"))
						name = name.Substring(5);
					name = name.Substring(name.LastIndexOf(':') + 1);
					node = document.SelectSingleNode("/xs:schema/xs:" + type + "[@name = '" + name + "']", this.mNsMgr);
				}
				if (node != null)
					return node.OuterXml;
			}
			else
			{
				// A source not in mSchemaDocs is searched in every stored document under the full
				// name; with no documents stored the result is null.
				foreach (XmlDocument doc in this.mSchemaDocs.Values)
				{
					XmlNode found = doc.SelectSingleNode("/xs:schema/xs:" + type + "[@name = '" + name + "']", this.mNsMgr);
					if (found != null)
						return found.OuterXml;
				} // foreach
			}
			return null;
		} //	LoadDefinition

		/// <summary>
		/// Joins namespace and local name with a colon, urn:a and Order giving urn:a:Order, or
		/// returns the bare name when there is no namespace. Namespaces may contain colons, so the
		/// local part is whatever follows the last colon.
		/// </summary>
		private string GetQualifiedName(XmlQualifiedName name)
		{
			string theNamespace = name.Namespace;
			if (theNamespace != null && theNamespace.Length > 0)
				return theNamespace + ":" + name.Name;
			return name.Name;
		} //	GetQualifiedName

		/// <summary>
		/// Converts a named complex type. It is its own owner for the attributes and particles it
		/// contains, with an empty path, and its content type is adjusted by the same empty-content
		/// rules as for anonymous types.
		/// </summary>
		private SchemaComplexType LoadComplexType(System.Xml.Schema.XmlSchemaComplexType complexType)
		{
			SchemaComplexType current = new SchemaComplexType();
			current.Namespace = complexType.QualifiedName.Namespace;
			AddNamespace(current.Namespace);

			current.LocalName = complexType.QualifiedName.Name;

			this.ParseComments(this.LoadDescription(complexType.Annotation), current);

			XmlSchemaSimpleContentExtension simpleContent = null;
			if (complexType.ContentModel != null)
				simpleContent = complexType.ContentModel.Content as XmlSchemaSimpleContentExtension;

			// A simple-content extension contributes only its declared attributes; otherwise the
			// declared attributes are used when present, falling back to the compiled
			// AttributeUses.
			if (simpleContent != null)
				LoadAttributes(current.Attributes, 
					simpleContent.Attributes,
					current.Namespace, current.Name, ComplexTypeItems, "");
			else
				this.LoadAttributes(current.Attributes,
					complexType.Attributes.Count > 0 ?
					complexType.Attributes :
					complexType.AttributeUses.Values, current.Namespace, current.Name, ComplexTypeItems, "");
			current.ContentModel = this.LoadCompositor(complexType.ContentTypeParticle, current.QualifiedName, ComplexTypeItems, "");
			current.ContentType = (SchemaContentType)Enum.Parse(typeof(SchemaContentType), complexType.ContentType.ToString());
			if (current.ContentType == SchemaContentType.Mixed)
				if (current.ContentModel == null || current.ContentModel.Particles.Count == 0)
					current.ContentType = SchemaContentType.TextOnly;
			if (current.ContentType == SchemaContentType.ElementOnly)
				if (current.ContentModel == null || current.ContentModel.Particles.Count == 0)
					current.ContentType = SchemaContentType.Empty;
			if (complexType.BaseXmlSchemaType != null && !complexType.BaseXmlSchemaType.QualifiedName.IsEmpty)
			{
				current.BaseType = this.GetQualifiedName(complexType.BaseXmlSchemaType.QualifiedName);
				XmlSchemaComplexType 
					baseComplex = complexType.BaseXmlSchemaType as XmlSchemaComplexType;
				if (baseComplex != null)
					current.IsBaseComplex = true;
				// A type whose base has its own name, as in a redefinition, gets no base type and
				// no derivation.
				if (current.Name == current.BaseType)
					current.BaseType = null;
				else
					current.DerivedBy = (SchemaDerivationType)Enum.Parse(typeof(SchemaDerivationType),
						complexType.DerivedBy.ToString());
			}
			current.Definition = this.LoadDefinition(complexType.SourceUri, current.Name, "complexType");
			return current;
		} //	LoadComplexType

		/// <summary>
		/// Converts a named simple type: description, base type and derivation, unless the base has
		/// the same name, and the enumerations and facets of a restriction.
		/// </summary>
		private SchemaSimpleType LoadSimpleType(System.Xml.Schema.XmlSchemaSimpleType simpleType)
		{
			SchemaSimpleType current = new SchemaSimpleType();
			current.Namespace = simpleType.QualifiedName.Namespace;
			AddNamespace(current.Namespace);

			current.LocalName = simpleType.QualifiedName.Name;

			this.ParseComments(this.LoadDescription(simpleType.Annotation), current);
			if (simpleType.BaseXmlSchemaType != null && !simpleType.BaseXmlSchemaType.QualifiedName.IsEmpty)
			{
				current.BaseType = this.GetQualifiedName(simpleType.BaseXmlSchemaType.QualifiedName);
				if (current.Name == current.BaseType)
					current.BaseType = null;
				else
					current.DerivedBy = (SchemaDerivationType)Enum.Parse(typeof(SchemaDerivationType),
						simpleType.DerivedBy.ToString());
			}
			XmlSchemaSimpleTypeRestriction simpleRestriction = 
				simpleType.Content as System.Xml.Schema.XmlSchemaSimpleTypeRestriction;
			if (simpleRestriction != null)
			{
				this.LoadEnumerations(current.Enumerations, simpleRestriction.Facets);
				this.LoadRestrictions(current.Restrictions, simpleRestriction.Facets);
			}

			current.Definition = LoadDefinition(simpleType.SourceUri, current.Name, "simpleType");
			return current;
		} //	LoadSimpleType

		/// <summary>
		/// Adds one SchemaEnumeration per distinct facet value, in facet order; for values a, b, a
		/// only two entries are made, and the first a keeps its description.
		/// </summary>
		private void LoadEnumerations(List<SchemaEnumeration> enumerations, XmlSchemaObjectCollection facets)
		{
			Dictionary<string, string> lookup = new Dictionary<string, string>();

			foreach (object facet in facets)
			{
				XmlSchemaEnumerationFacet enumerationFacet = facet as System.Xml.Schema.XmlSchemaEnumerationFacet;
				if (enumerationFacet != null)
				{
					SchemaEnumeration enumeration = new SchemaEnumeration();
					enumeration.Name = enumerationFacet.Value;
					if (!lookup.ContainsKey(enumeration.Name))
					{
						ParseComments(LoadDescription(enumerationFacet.Annotation), enumeration);
						enumerations.Add(enumeration);
						lookup.Add(enumeration.Name, null);
					}
				}
			}
		} //	LoadEnumerations

		/// <summary>
		/// Encodes each supported facet as a "Kind|value" string, so maxLength 10 gives
		/// "MaxLength|10". Whitespace collapse and replace become flags without a value, while
		/// preserve and facets of other kinds, enumerations among them, add nothing.
		/// </summary>
		private void LoadRestrictions(List<string> restrictions, XmlSchemaObjectCollection facets)
		{
			foreach (object facet in facets)
			{
				string restriction = null;
				XmlSchemaPatternFacet patternFacet = facet as System.Xml.Schema.XmlSchemaPatternFacet;
				if (patternFacet != null)
				{
					restriction = string.Format("Pattern|{0}", patternFacet.Value);
					restrictions.Add(restriction);
				}
				else
				{
					XmlSchemaLengthFacet lengthFacet = facet as System.Xml.Schema.XmlSchemaLengthFacet;
					if (lengthFacet != null)
					{
						restriction = string.Format("Length|{0}", lengthFacet.Value);
						restrictions.Add(restriction);
					}
					else
					{
						XmlSchemaMaxLengthFacet maxLengthFacet = facet as System.Xml.Schema.XmlSchemaMaxLengthFacet;
						if (maxLengthFacet != null)
						{
							restriction = string.Format("MaxLength|{0}", maxLengthFacet.Value);
							restrictions.Add(restriction);
						}
						else
						{
							XmlSchemaMinLengthFacet minLengthFacet = facet as System.Xml.Schema.XmlSchemaMinLengthFacet;
							if (minLengthFacet != null)
							{
								restriction = string.Format("MinLength|{0}", minLengthFacet.Value);
								restrictions.Add(restriction);
							}
							else
							{
								XmlSchemaWhiteSpaceFacet whiteSpaceFacet = facet as System.Xml.Schema.XmlSchemaWhiteSpaceFacet;
								if (whiteSpaceFacet != null)
								{
									switch (whiteSpaceFacet.Value)
									{
										case "collapse":
											restriction = "CollapseWhiteSpace";
											restrictions.Add(restriction);
											break;
										case "replace":
											restriction = "ReplaceWhiteSpace";
											restrictions.Add(restriction);
											break;
									}
								}
								else
								{
									XmlSchemaMaxExclusiveFacet maxExclusiveFacet =
										facet as System.Xml.Schema.XmlSchemaMaxExclusiveFacet;
									if (maxExclusiveFacet != null)
									{
										restriction = string.Format("MaxExclusive|{0}", maxExclusiveFacet.Value);
										restrictions.Add(restriction);
									}
									else
									{
										XmlSchemaMinExclusiveFacet minExclusiveFacet =
											facet as System.Xml.Schema.XmlSchemaMinExclusiveFacet;
										if (minExclusiveFacet != null)
										{
											restriction = string.Format("MinExclusive|{0}", minExclusiveFacet.Value);
											restrictions.Add(restriction);
										}
										else
										{
											XmlSchemaMaxInclusiveFacet maxInclusiveFacet =
												facet as System.Xml.Schema.XmlSchemaMaxInclusiveFacet;
											if (maxInclusiveFacet != null)
											{
												restriction = string.Format("MaxInclusive|{0}", maxInclusiveFacet.Value);
												restrictions.Add(restriction);
											}
											else
											{
												XmlSchemaMinInclusiveFacet minInclusiveFacet =
													facet as System.Xml.Schema.XmlSchemaMinInclusiveFacet;
												if (minInclusiveFacet != null)
												{
													restriction = string.Format("MinInclusive|{0}", minInclusiveFacet.Value);
													restrictions.Add(restriction);
												}
												else
												{
													XmlSchemaTotalDigitsFacet totalDigitsFacet =
														facet as System.Xml.Schema.XmlSchemaTotalDigitsFacet;
													if (totalDigitsFacet != null)
													{
														restriction = string.Format("TotalDigits|{0}", totalDigitsFacet.Value);
														restrictions.Add(restriction);
													}
													else
													{
														XmlSchemaFractionDigitsFacet fractionDigitsFacet =
															facet as System.Xml.Schema.XmlSchemaFractionDigitsFacet;
														if (fractionDigitsFacet != null)
														{
															restriction = string.Format("FractionDigits|{0}", fractionDigitsFacet.Value);
															restrictions.Add(restriction);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		} //	LoadRestrictions

		/// <summary>
		/// Converts one attribute declaration; it follows LoadElement's pattern of returning
		/// references early and registering by Name before filling in type, restrictions, required
		/// flag and definition XML.
		/// </summary>
		private SchemaAttribute LoadAttribute(System.Xml.Schema.XmlSchemaAttribute attribute, string defaultNamespace,
			string parentName, string parentType, string elementPath)
		{
			SchemaAttribute current = new SchemaAttribute();
			current.Namespace = attribute.QualifiedName.Namespace;
			AddNamespace(current.Namespace);

			// An attribute without its own namespace takes the default namespace supplied by the
			// caller, usually that of the owning element or type.
			if (current.Namespace.Length == 0)
				current.Namespace = defaultNamespace;

			current.LocalName = attribute.QualifiedName.Name;
			current.DefaultValue = attribute.DefaultValue;
			// A WSDL arrayType attribute on the declaration, used for SOAP-encoded arrays,
			// replaces the default value.
			if (attribute.UnhandledAttributes != null)
			{
				foreach (XmlAttribute unhandledAttribute in attribute.UnhandledAttributes)
				{
					if (unhandledAttribute.NamespaceURI == "http://schemas.xmlsoap.org/wsdl/"
						&& unhandledAttribute.LocalName == "arrayType")
					{
						current.DefaultValue = unhandledAttribute.Value;
						break;
					}
				}
			}

			if (attribute.RefName == null || attribute.RefName.IsEmpty)
			{
				current.ParentName = parentName;
				current.ParentType = parentType;
				current.Path = elementPath;
				if ((current.Namespace == null || current.Namespace.Length == 0) && parentName != null)
					current.Namespace = SchemaSource.GetNamespace(parentName);
			}
			else
			{
				current.TypeName = GetQualifiedName(attribute.AttributeSchemaType.QualifiedName);
				return current;
			}

			// A declaration converted earlier under the same Name is returned from the lookup and
			// not built again.
			if (this.mAttributeLookup.ContainsKey(current.Name))
				return this.mAttributeLookup[current.Name];
			this.mAttributeLookup.Add(current.Name, current);
			if (current.IsLocal)
				Attributes.Add(current);

			ParseComments(LoadDescription(attribute.Annotation), current);

			{
				System.Xml.Schema.XmlSchemaSimpleType
					simpleType = attribute.AttributeSchemaType;
				if (simpleType != null)
				{
					System.Xml.Schema.XmlSchemaSimpleTypeRestriction simpleRestriction =
						simpleType.Content as System.Xml.Schema.XmlSchemaSimpleTypeRestriction;
					if (simpleRestriction != null)
					{
						this.LoadEnumerations(current.Enumerations, simpleRestriction.Facets);
						this.LoadRestrictions(current.Restrictions, simpleRestriction.Facets);
					}
				}

				// For an anonymous type the base and derivation are taken from the simple type,
				// and TypeName comes from the declared type name, which is empty in that case.
				if (attribute.AttributeSchemaType == null ||
					attribute.AttributeSchemaType.QualifiedName == null ||
					attribute.AttributeSchemaType.QualifiedName.IsEmpty)
				{
					if (simpleType != null && simpleType.BaseXmlSchemaType != null &&
						!simpleType.BaseXmlSchemaType.QualifiedName.IsEmpty)
					{
						current.DerivedBy = (SchemaDerivationType)Enum.Parse(typeof(SchemaDerivationType),
							simpleType.DerivedBy.ToString());
						current.BaseType = GetQualifiedName(simpleType.BaseXmlSchemaType.QualifiedName);
					}

					current.TypeName = GetQualifiedName(attribute.SchemaTypeName);
				}
				else
					current.TypeName = GetQualifiedName(attribute.AttributeSchemaType.QualifiedName);
				current.Required = attribute.Use == System.Xml.Schema.XmlSchemaUse.Required;
				current.Definition = LoadDefinition(attribute.SourceUri, current.Name, "attribute");
				return current;
			}
		} //	LoadAttribute

		/// <summary>
		/// Collects documentation text from an annotation, leaving out items whose source starts
		/// with "~", such as the "~Example" text read by LoadExample. Each markup node is separated
		/// by a blank line: CDATA contributes its text and other nodes their XML. The result is
		/// normalized, and a missing annotation gives null.
		/// </summary>
		private string LoadDescription(XmlSchemaAnnotation annotation)
		{
			if (annotation != null)
			{
				StringBuilder description = new StringBuilder();
				foreach (object item in annotation.Items)
				{
					XmlSchemaDocumentation documentation = item as XmlSchemaDocumentation;
					if (documentation != null && documentation.Markup != null &&
						(documentation.Source == null || !documentation.Source.StartsWith("~")))
					{
						foreach (XmlNode node in documentation.Markup)
						{
							if (description.Length > 0)
								description.Append("\n\n");
							if (node.NodeType == XmlNodeType.CDATA)
								description.Append(node.InnerText);
							else
								description.Append(node.OuterXml);
						} // foreach
					}
				} // foreach
				return Content.NormalizeDescription(description.ToString().Trim());
			}
			return null;
		} //	LoadDescription
	} //	XsdSource
} //	Jaltetor.TechWriter.Schema
