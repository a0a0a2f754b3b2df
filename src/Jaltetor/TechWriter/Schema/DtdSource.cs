using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// A DtdSource object represents the source of an XML Document Type Definition. The DTD is
	/// turned into an XML schema with no target namespace, which is then loaded like an XSD.
	/// </summary>

	public class DtdSource : XsdSource
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DtdSource class.
		/// </summary>

		public DtdSource()
		{
		}

		#endregion

		#region Object methods

		/// <summary>
		/// Gets all of the visual views for an object.
		/// </summary>

		/// <returns>An array of Control objects.</returns>

		public override Control[] GetPropertyControls()
		{
			return new Control[] {new DtdSourcePage(this), new VerifySchemaPage(this)};
		}

		#endregion

		#region Source properties

		/// <summary>
		/// Gets the type of the source. Definitions of a source other than "Xsd" are printed as
		/// they are, so the DTD text keeps its own layout.
		/// </summary>

		public override string SourceType
		{
			get
			{
				return "Dtd";
			}
		}

		#endregion

		#region Source methods

		/// <summary>
		/// Reads the metadata for all of the visible object types when
		/// requested.
		/// </summary>

		public override List<IDescribable> Verify(ISettings settings)
		{
			Load(settings);
			return new List<IDescribable>(this.Elements.ToArray());
		}

		/// <summary>
		/// Reads the metadata from the DTD at SchemaPath.
		/// </summary>

		/// <exception cref="System.Data.DataException">
		/// An error occurred while attempting to read the DTD.
		/// </exception>

		public override void Load(ISettings project)
		{
			if (project == null)
			{
				throw new ArgumentNullException("project");
			}

			if (SchemaPath == null)
			{
				throw new InvalidOperationException("SchemaPath property not set.");
			}

			if (project is SchemaProject)
			{
				MapNamespaces((project as SchemaProject).Namespaces);
			}

			Load(SchemaPath);
		}

		/// <summary>
		/// Reads the metadata from a DTD file.
		/// </summary>

		/// <param name="path">
		/// The path of the DTD file.
		/// </param>

		/// <exception cref="System.Data.DataException">
		/// An error occurred while attempting to read the DTD.
		/// </exception>

		public void Load(string path)
		{
			Status = "Offline";

			try
			{
				XmlSchema schema = ConvertToSchema(path);

				// xml:lang and xml:space are declared as references into the xml namespace,
				// which is shown with its usual prefix.
				AddPrefix("http://www.w3.org/XML/1998/namespace", "xml");
				Load(schema, false);

				// The schema built from a DTD has no XSD text to copy, so each item gets the DTD
				// text kept in the appinfo of its declaration. Every element is global and every
				// attribute belongs to the element named by its ParentName.

				foreach (SchemaElement element in Elements)
				{
					element.Definition = GetDefinition(schema.Elements[new XmlQualifiedName(element.LocalName)]);
				}

				foreach (SchemaAttribute attribute in Attributes)
				{
					XmlSchemaElement parent = (XmlSchemaElement) schema.Elements[new XmlQualifiedName(attribute.ParentName)];
					XmlSchemaComplexType type = (XmlSchemaComplexType) parent.ElementSchemaType;
					attribute.Definition = GetDefinition(type.AttributeUses[new XmlQualifiedName(attribute.LocalName)]);
				}

				Status = "Connected";
			}
			catch (IOException e)
			{
				throw new DataException(e.Message);
			}
			catch (UriFormatException e)
			{
				throw new DataException(e.Message);
			}
			catch (XmlException e)
			{
				throw new DataException("Unable to parse DTD:\n\n" + e.Message);
			}
			catch (XmlSchemaException e)
			{
				throw new DataException("Unable to document DTD as a schema:\n\n" + e.Message);
			}
		}

		/// <summary>
		/// Converts a DTD file into a compiled XML schema with no target namespace. Each element
		/// type becomes a global element whose content model refers to the other global
		/// elements, and each attribute a local attribute of its element. The comment just
		/// before a declaration becomes the documentation of what it declares, and the DTD text
		/// of each declaration is kept in its appinfo.
		/// </summary>

		/// <param name="path">
		/// The path of the DTD file. External parameter entities are read relative to it.
		/// </param>

		/// <exception cref="System.Xml.XmlException">
		/// The DTD could not be parsed.
		/// </exception>

		/// <exception cref="System.Xml.Schema.XmlSchemaException">
		/// The declarations do not make a valid schema.
		/// </exception>

		private static XmlSchema ConvertToSchema(string path)
		{
			DtdParser parser = new DtdParser();
			parser.ParseFile(path);
			return parser.CreateSchema();
		}

		private static string GetDefinition(XmlSchemaObject item)
		{
			XmlSchemaAnnotation annotation = ((XmlSchemaAnnotated) item).Annotation;

			if (annotation != null)
			{
				foreach (XmlSchemaObject annotationItem in annotation.Items)
				{
					XmlSchemaAppInfo info = annotationItem as XmlSchemaAppInfo;

					if (info != null)
					{
						return info.Markup[0].Value;
					}
				}
			}

			// An element that is only referred to has no declaration of its own.
			return null;
		}

		#endregion

		#region DtdParser

		/// <summary>
		/// Reads the declarations of a DTD into XML schema objects.
		/// </summary>

		private class DtdParser
		{
			private const string XsdNamespace = "http://www.w3.org/2001/XMLSchema";
			private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";

			// Parameter entities: the replacement text, or null for an external entity that has
			// not been read yet, whose file is then in mEntityFiles.
			private Dictionary<string, string> mEntities = new Dictionary<string, string>();
			private Dictionary<string, string> mEntityFiles = new Dictionary<string, string>();
			private List<string> mOpenEntities = new List<string>();

			// Elements in the order they are first named, by a declaration or a content model.
			private List<string> mNames = new List<string>();
			private Dictionary<string, XmlSchemaElement> mElements = new Dictionary<string, XmlSchemaElement>();
			private Dictionary<string, List<XmlSchemaAttribute>> mAttributes = new Dictionary<string, List<XmlSchemaAttribute>>();
			private HashSet<string> mAttributeNames = new HashSet<string>();
			private bool mUsesXmlNamespace;

			private XmlDocument mDocument = new XmlDocument();
			private string mFile;
			private string mContext;
			private List<string> mTokens;
			private int mIndex;

			public void ParseFile(string path)
			{
				string saved = mFile;
				mFile = path;
				ParseSubset(ReadFile(path));
				mFile = saved;
			}

			public XmlSchema CreateSchema()
			{
				XmlSchema schema = new XmlSchema();

				if (mUsesXmlNamespace)
				{
					XmlSchemaImport import = new XmlSchemaImport();
					import.Namespace = XmlNamespace;
					schema.Includes.Add(import);
				}

				foreach (string name in mNames)
				{
					XmlSchemaElement element = mElements[name];

					// An element that is only referred to, or only given attributes, may hold anything.
					if (element.SchemaType == null && element.SchemaTypeName.IsEmpty)
					{
						element.SchemaType = CreateAnyType();
					}

					if (mAttributes.ContainsKey(name))
					{
						XmlSchemaComplexType type = element.SchemaType as XmlSchemaComplexType;

						if (type == null)
						{
							// Text with attributes is a string extended by the attributes.
							XmlSchemaSimpleContentExtension extension = new XmlSchemaSimpleContentExtension();
							extension.BaseTypeName = element.SchemaTypeName;
							type = new XmlSchemaComplexType();
							type.ContentModel = new XmlSchemaSimpleContent();
							type.ContentModel.Content = extension;
							element.SchemaTypeName = XmlQualifiedName.Empty;
							element.SchemaType = type;

							foreach (XmlSchemaAttribute attribute in mAttributes[name])
							{
								extension.Attributes.Add(attribute);
							}
						}
						else
						{
							foreach (XmlSchemaAttribute attribute in mAttributes[name])
							{
								type.Attributes.Add(attribute);
							}
						}
					}

					schema.Items.Add(element);
				}

				XmlSchemaSet schemaSet = new XmlSchemaSet();
				// DTDs need not be deterministic for documentation either, as in XsdSource.
				schemaSet.CompilationSettings.EnableUpaCheck = false;
				schemaSet.Add(schema);
				schemaSet.Compile();

				return schema;
			}

			private string ReadFile(string path)
			{
				using (StreamReader reader = new StreamReader(path))
				{
					// Line ends are normalized as an XML processor does.
					return reader.ReadToEnd().Replace("\r\n", "\n").Replace('\r', '\n');
				}
			}

			/// <summary>
			/// Parses a run of markup declarations, comments, processing instructions,
			/// conditional sections and parameter entity references.
			/// </summary>

			private void ParseSubset(string text)
			{
				int pos = 0;
				string comment = null;

				while (true)
				{
					while (pos < text.Length && char.IsWhiteSpace(text[pos]))
					{
						pos++;
					}

					if (pos == text.Length)
					{
						return;
					}

					int start = pos;
					mContext = text.Substring(start, Math.Min(60, text.Length - start));

					if (string.CompareOrdinal(text, pos, "<!--", 0, 4) == 0)
					{
						pos = IndexOf(text, "-->", pos + 4);
						comment = text.Substring(start + 4, pos - start - 4).Trim();
						pos += 3;
						continue;
					}

					if (string.CompareOrdinal(text, pos, "<?", 0, 2) == 0)
					{
						pos = IndexOf(text, "?>", pos + 2) + 2;
					}
					else if (string.CompareOrdinal(text, pos, "<![", 0, 3) == 0)
					{
						pos = ParseConditionalSection(text, pos);
					}
					else if (string.CompareOrdinal(text, pos, "<!", 0, 2) == 0)
					{
						// A declaration ends at the first '>' outside a quoted literal.
						char quote = '\0';

						for (pos += 2; pos < text.Length && (quote != '\0' || text[pos] != '>'); pos++)
						{
							if (quote == '\0' && (text[pos] == '"' || text[pos] == '\''))
							{
								quote = text[pos];
							}
							else if (text[pos] == quote)
							{
								quote = '\0';
							}
						}

						if (pos == text.Length)
						{
							throw Error("Unterminated declaration");
						}

						pos++;
						ParseDeclaration(text.Substring(start, pos - start), comment);
					}
					else if (text[pos] == '%')
					{
						pos = IndexOf(text, ";", pos);
						string name = text.Substring(start + 1, pos - start - 1);
						pos++;

						Open(name);

						if (mEntityFiles.ContainsKey(name))
						{
							ParseFile(mEntityFiles[name]);
						}
						else
						{
							ParseSubset(GetEntity(name));
						}

						mOpenEntities.Remove(name);
					}
					else
					{
						throw Error("Unexpected text");
					}

					comment = null;
				}
			}

			/// <summary>
			/// Parses &lt;![INCLUDE[ ... ]]&gt; or &lt;![IGNORE[ ... ]]&gt; at pos and returns the
			/// position after it.
			/// </summary>

			private int ParseConditionalSection(string text, int pos)
			{
				int open = IndexOf(text, "[", pos + 3);
				string keyword = Expand(text.Substring(pos + 3, open - pos - 3), false).Trim();
				int end = open + 1;

				// Finds the "]]>" that closes this section, stepping over nested sections.
				for (int depth = 1; depth > 0; )
				{
					int next = text.IndexOf("<![", end, StringComparison.Ordinal);
					end = IndexOf(text, "]]>", end);

					if (next != -1 && next < end)
					{
						depth++;
						end = next + 3;
					}
					else if (--depth > 0)
					{
						end += 3;
					}
				}

				if (keyword == "INCLUDE")
				{
					ParseSubset(text.Substring(open + 1, end - open - 1));
				}
				else if (keyword != "IGNORE")
				{
					throw Error("Unknown conditional section keyword '" + keyword + "'");
				}

				return end + 3;
			}

			private void ParseDeclaration(string declaration, string comment)
			{
				mContext = declaration;
				mTokens = Tokenize(Expand(declaration.Substring(2, declaration.Length - 3), true));
				mIndex = 0;

				switch (Next())
				{
					case "ELEMENT":
					{
						ParseElement(declaration, comment);
						break;
					}

					case "ATTLIST":
					{
						ParseAttributeList(comment);
						break;
					}

					case "ENTITY":
					{
						ParseEntity();
						break;
					}

					case "NOTATION":
					{
						// Notations are not documented.
						mIndex = mTokens.Count;
						break;
					}

					default:
					{
						throw Error("Unknown declaration");
					}
				}

				if (mIndex < mTokens.Count)
				{
					throw Error("Unexpected '" + mTokens[mIndex] + "'");
				}
			}

			private void ParseElement(string declaration, string comment)
			{
				string name = Name();
				XmlSchemaElement element = GetElement(name);

				if (element.Annotation != null)
				{
					throw Error("Element type '" + name + "' is declared twice");
				}

				Annotate(element, comment, declaration);

				if (Peek() == "EMPTY")
				{
					Next();
					element.SchemaType = new XmlSchemaComplexType();
				}
				else if (Peek() == "ANY")
				{
					Next();
					element.SchemaType = CreateAnyType();
				}
				else if (Peek() == "(" && mIndex + 1 < mTokens.Count && mTokens[mIndex + 1] == "#PCDATA")
				{
					mIndex += 2;

					XmlSchemaChoice choice = new XmlSchemaChoice();

					while (Peek() == "|")
					{
						Next();
						choice.Items.Add(CreateReference(Name()));
					}

					Expect(")");

					if (choice.Items.Count == 0)
					{
						if (Peek() == "*")
						{
							Next();
						}

						element.SchemaTypeName = new XmlQualifiedName("string", XsdNamespace);
					}
					else
					{
						Expect("*");
						choice.MinOccurs = 0;
						choice.MaxOccursString = "unbounded";

						XmlSchemaComplexType type = new XmlSchemaComplexType();
						type.IsMixed = true;
						type.Particle = choice;
						element.SchemaType = type;
					}
				}
				else if (Peek() == "(")
				{
					XmlSchemaComplexType type = new XmlSchemaComplexType();
					type.Particle = ParseParticle();
					element.SchemaType = type;
				}
				else
				{
					throw Error("Unknown content specification");
				}
			}

			/// <summary>
			/// Parses a name or a parenthesized group with its occurrence indicator.
			/// </summary>

			private XmlSchemaParticle ParseParticle()
			{
				XmlSchemaParticle particle;

				if (Peek() == "(")
				{
					Next();

					XmlSchemaParticle first = ParseParticle();
					string separator = Peek();
					XmlSchemaGroupBase group;

					if (separator == "|")
					{
						group = new XmlSchemaChoice();
					}
					else
					{
						group = new XmlSchemaSequence();
					}

					group.Items.Add(first);

					while (Peek() == separator && (separator == "|" || separator == ","))
					{
						Next();
						group.Items.Add(ParseParticle());
					}

					Expect(")");
					particle = group;
				}
				else
				{
					particle = CreateReference(Name());
				}

				switch (Peek())
				{
					case "?":
					{
						particle.MinOccurs = 0;
						Next();
						break;
					}

					case "*":
					{
						particle.MinOccurs = 0;
						particle.MaxOccursString = "unbounded";
						Next();
						break;
					}

					case "+":
					{
						particle.MaxOccursString = "unbounded";
						Next();
						break;
					}
				}

				return particle;
			}

			private void ParseAttributeList(string comment)
			{
				string elementName = Name();
				GetElement(elementName);

				if (!mAttributes.ContainsKey(elementName))
				{
					mAttributes.Add(elementName, new List<XmlSchemaAttribute>());
				}

				List<XmlSchemaAttribute> attributes = mAttributes[elementName];

				while (mIndex < mTokens.Count)
				{
					string name = Name();
					string type = Next();
					XmlSchemaAttribute attribute = new XmlSchemaAttribute();

					if (type == "NOTATION")
					{
						Expect("(");
						type = "NOTATION (";
					}

					if (type == "(" || type == "NOTATION (")
					{
						// Enumerated values, and notation names, are kept as enumerations.
						List<string> values = new List<string>();
						values.Add(Next());

						while (Peek() == "|")
						{
							Next();
							values.Add(Next());
						}

						Expect(")");
						type += string.Join(" | ", values.ToArray()) + ")";

						XmlSchemaSimpleTypeRestriction restriction = new XmlSchemaSimpleTypeRestriction();
						restriction.BaseTypeName = new XmlQualifiedName("NMTOKEN", XsdNamespace);

						foreach (string value in values)
						{
							XmlSchemaEnumerationFacet facet = new XmlSchemaEnumerationFacet();
							facet.Value = value;
							restriction.Facets.Add(facet);
						}

						attribute.SchemaType = new XmlSchemaSimpleType();
						attribute.SchemaType.Content = restriction;
					}
					else if (type == "CDATA")
					{
						attribute.SchemaTypeName = new XmlQualifiedName("string", XsdNamespace);
					}
					else if (type == "ID" || type == "IDREF" || type == "IDREFS" || type == "ENTITY" ||
						type == "ENTITIES" || type == "NMTOKEN" || type == "NMTOKENS")
					{
						attribute.SchemaTypeName = new XmlQualifiedName(type, XsdNamespace);
					}
					else
					{
						throw Error("Unknown attribute type '" + type + "'");
					}

					string defaultDeclaration = Next();

					if (defaultDeclaration == "#REQUIRED")
					{
						attribute.Use = XmlSchemaUse.Required;
					}
					else if (defaultDeclaration == "#FIXED")
					{
						string value = Next();
						attribute.FixedValue = GetLiteral(value);
						defaultDeclaration += " " + value;
					}
					else if (defaultDeclaration != "#IMPLIED")
					{
						attribute.DefaultValue = GetLiteral(defaultDeclaration);
					}

					// The first declaration of an attribute is binding; later ones are ignored.
					// Namespace declarations are not attributes in a schema, and xml:lang or
					// xml:space refer to the attributes of the xml namespace.
					if (!mAttributeNames.Add(elementName + " " + name) || name == "xmlns" || name.StartsWith("xmlns:"))
					{
						continue;
					}

					if (name.StartsWith("xml:"))
					{
						attribute.RefName = new XmlQualifiedName(name.Substring(4), XmlNamespace);
						attribute.SchemaTypeName = XmlQualifiedName.Empty;
						attribute.SchemaType = null;
						mUsesXmlNamespace = true;
					}
					else
					{
						attribute.Name = name;
					}

					Annotate(attribute, comment,
						"<!ATTLIST " + elementName + " " + name + " " + type + " " + defaultDeclaration + ">");
					attributes.Add(attribute);
				}
			}

			private void ParseEntity()
			{
				if (Peek() != "%")
				{
					// General entities are not part of the document structure.
					mIndex = mTokens.Count;
					return;
				}

				Next();
				string name = Name();
				string value = Next();

				if (value == "SYSTEM" || value == "PUBLIC")
				{
					if (value == "PUBLIC")
					{
						GetLiteral(Next());
					}

					// A system identifier is relative to the file that declares it.
					Uri uri = new Uri(new Uri(Path.GetFullPath(mFile)), GetLiteral(Next()));

					if (!uri.IsFile)
					{
						throw Error("Only local files can be read");
					}

					if (!mEntities.ContainsKey(name))
					{
						mEntities.Add(name, null);
						mEntityFiles.Add(name, uri.LocalPath);
					}
				}
				else if (!mEntities.ContainsKey(name))
				{
					mEntities.Add(name, GetLiteral(value));
				}
			}

			/// <summary>
			/// Replaces parameter entity references. In a declaration, references inside quoted
			/// literals are left alone and each replacement is padded with spaces; inside an
			/// entity's replacement text every reference is replaced as it is.
			/// </summary>

			private string Expand(string text, bool inDeclaration)
			{
				StringBuilder result = new StringBuilder();
				char quote = '\0';

				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];

					if (quote != '\0')
					{
						if (c == quote)
						{
							quote = '\0';
						}
					}
					else if (inDeclaration && (c == '"' || c == '\''))
					{
						quote = c;
					}
					else if (c == '%' && i + 1 < text.Length && XmlConvert.IsStartNCNameChar(text[i + 1]))
					{
						int end = IndexOf(text, ";", i);
						string name = text.Substring(i + 1, end - i - 1);

						Open(name);
						string value = Expand(GetEntity(name), false);
						mOpenEntities.Remove(name);

						result.Append(inDeclaration ? " " + value + " " : value);
						i = end;
						continue;
					}

					result.Append(c);
				}

				return result.ToString();
			}

			private string GetEntity(string name)
			{
				if (!mEntities.ContainsKey(name))
				{
					throw Error("Parameter entity '%" + name + ";' is not declared");
				}

				if (mEntities[name] == null)
				{
					mEntities[name] = ReadFile(mEntityFiles[name]);
				}

				return mEntities[name];
			}

			private void Open(string name)
			{
				if (mOpenEntities.Contains(name))
				{
					throw Error("Parameter entity '%" + name + ";' refers to itself");
				}

				mOpenEntities.Add(name);
			}

			private XmlSchemaElement GetElement(string name)
			{
				if (!mElements.ContainsKey(name))
				{
					XmlSchemaElement element = new XmlSchemaElement();
					element.Name = name;
					mElements.Add(name, element);
					mNames.Add(name);
				}

				return mElements[name];
			}

			private XmlSchemaElement CreateReference(string name)
			{
				GetElement(name);

				XmlSchemaElement reference = new XmlSchemaElement();
				reference.RefName = new XmlQualifiedName(name);
				return reference;
			}

			private static XmlSchemaComplexType CreateAnyType()
			{
				XmlSchemaAny any = new XmlSchemaAny();
				any.MinOccurs = 0;
				any.MaxOccursString = "unbounded";
				any.ProcessContents = XmlSchemaContentProcessing.Lax;

				XmlSchemaSequence sequence = new XmlSchemaSequence();
				sequence.Items.Add(any);

				XmlSchemaComplexType type = new XmlSchemaComplexType();
				type.IsMixed = true;
				type.Particle = sequence;
				return type;
			}

			/// <summary>
			/// Keeps the comment as documentation and the DTD text as appinfo.
			/// </summary>

			private void Annotate(XmlSchemaAnnotated item, string comment, string definition)
			{
				XmlSchemaAnnotation annotation = new XmlSchemaAnnotation();

				if (comment != null)
				{
					XmlSchemaDocumentation documentation = new XmlSchemaDocumentation();
					documentation.Markup = new XmlNode[] {mDocument.CreateTextNode(comment)};
					annotation.Items.Add(documentation);
				}

				XmlSchemaAppInfo info = new XmlSchemaAppInfo();
				info.Markup = new XmlNode[] {mDocument.CreateTextNode(definition)};
				annotation.Items.Add(info);

				item.Annotation = annotation;
			}

			/// <summary>
			/// Splits a declaration into names, quoted literals (with their quotes) and single
			/// punctuation characters.
			/// </summary>

			private List<string> Tokenize(string text)
			{
				List<string> tokens = new List<string>();
				int i = 0;

				while (i < text.Length)
				{
					char c = text[i];
					int start = i;

					if (char.IsWhiteSpace(c))
					{
						i++;
						continue;
					}

					if (c == '"' || c == '\'')
					{
						i = IndexOf(text, c.ToString(), i + 1) + 1;
					}
					else if (c == '#' || IsNameChar(c))
					{
						for (i++; i < text.Length && IsNameChar(text[i]); i++)
						{
						}
					}
					else
					{
						i++;
					}

					tokens.Add(text.Substring(start, i - start));
				}

				return tokens;
			}

			private static bool IsNameChar(char c)
			{
				return XmlConvert.IsNCNameChar(c) || c == ':';
			}

			private string Peek()
			{
				return mIndex < mTokens.Count ? mTokens[mIndex] : "";
			}

			private string Next()
			{
				if (mIndex == mTokens.Count)
				{
					throw Error("Unexpected end of declaration");
				}

				return mTokens[mIndex++];
			}

			private string Name()
			{
				string name = Next();

				if (!XmlConvert.IsStartNCNameChar(name[0]) && name[0] != ':')
				{
					throw Error("Expected a name but found '" + name + "'");
				}

				return name;
			}

			private void Expect(string token)
			{
				if (Next() != token)
				{
					throw Error("Expected '" + token + "' but found '" + mTokens[mIndex - 1] + "'");
				}
			}

			private string GetLiteral(string token)
			{
				if (token[0] != '"' && token[0] != '\'')
				{
					throw Error("Expected a quoted value but found '" + token + "'");
				}

				return token.Substring(1, token.Length - 2);
			}

			private int IndexOf(string text, string value, int start)
			{
				int index = text.IndexOf(value, start, StringComparison.Ordinal);

				if (index == -1)
				{
					throw Error("Missing '" + value + "'");
				}

				return index;
			}

			private XmlException Error(string message)
			{
				return new XmlException(message + " in " + mFile + " at:\n\n" + mContext);
			}
		}

		#endregion
	}
}
