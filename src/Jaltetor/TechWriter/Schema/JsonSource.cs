using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Net;

using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// A JsonSource object represents the source of a JSON DataType.
	/// </summary>

	public class JsonSource : XsdSource
	{

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the JsonSource class.
		/// </summary>

		public JsonSource()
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
			return new Control[] {new JsonSourcePage(this), new VerifySchemaPage(this)};
		}

		#endregion

		#region Source properties

		/// <summary>
		/// Gets the type of the source.
		/// </summary>

		public override string SourceType
		{
			get
			{
				return "Json";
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
			// Returns the elements loaded by Load as a new list, so later changes to that list do
			// not alter Elements.
			return new List<IDescribable>(this.Elements.ToArray());
		}

		/// <summary>
		/// Reads the metadata from an XSD when requested.
		/// </summary>

		/// <exception cref="System.Data.DataException">
		/// An error occurred while attempting to read the XSD.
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

			// If the settings is a SchemaProject then map namespaces

			if (project is SchemaProject)
			{
				MapNamespaces((project as SchemaProject).Namespaces);
			}

			// Namespaces are mapped before the document is read, so the inferred elements are
			// built with those mappings in place.
			Load(SchemaPath);
		}

		private TextReader GetJsonStream(string path)
		{
			// Only paths starting with "http:" or "https:" go through WebRequest. Any other
			// string, including a URI with another scheme, is opened as a file path.
			if (path.StartsWith("http:") || path.StartsWith("https:"))
			{
				// Get from HTTP/TCP

				WebRequest request = WebRequest.Create(path);
				WebResponse response = request.GetResponse();
				// The reader owns the response stream and is closed by the caller's finally block.
				return new StreamReader(response.GetResponseStream());
			}

			// Get from disk

			return new StreamReader(path);
		}

		/// <summary>
		/// Reads the metadata from an XSD when requested.
		/// </summary>

		/// <param name="path">
		/// The path of the Json document.
		/// </param>

		/// <exception cref="System.Data.DataException">
		/// An error occurred while attempting to read the XSD.
		/// </exception>

		public void Load(string path)
		{
			// Initialize

			Status = "Offline";

			// Status stays "Offline" if anything below throws and only becomes "Connected" once
			// the document has been read in full.
			TextReader tr = null;

			try
			{
				tr = GetJsonStream(path);

				Load(tr);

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
			finally
			{
				if (tr != null)
				{
					tr.Close();
				}
			}
		}

		/// <summary>
		/// Reads the metadata from an XSD when requested.
		/// </summary>

		/// <param name="tr">
		/// The text reader to deserialize from.
		/// </param>

		/// <exception cref="System.Data.DataException">
		/// An error occurred while attempting to read the XSD.
		/// </exception>

		public void Load(TextReader tr)
		{
			XmlReader xr = null;
			JsonReader jr = null;

			try
			{
				// The whole text is buffered so that it can be parsed a second time inside a
				// wrapper object if the first attempt fails.
				string source = tr.ReadToEnd();

				StringReader stringReader = new StringReader(source);
				MemoryStream stringStream = new MemoryStream();

				jr = new JsonTextReader(stringReader);
				// Moves the reader onto the first token, where XmlNodeConverter expects to start.
				jr.Read();

				XmlNodeConverter converter = new XmlNodeConverter();
				XmlDocument document = null;

				// Add additional wrapper if we can't read a document from JSON text

				bool skipFirst = false;

				try
				{
					document = converter.ReadJson(jr, typeof (XmlDocument), null, new JsonSerializer()) as XmlDocument;
				}
				catch (JsonSerializationException)
				{
					// A document that XmlNodeConverter cannot turn into XmlDocument is wrapped as
					// a single "json" property, giving it one root. For example, [1,2] becomes
					// {"json": [1,2]}.
					stringReader = new StringReader("{\"json\": " + source + "}");
					jr = new JsonTextReader(stringReader);
					jr.Read();
					converter = new XmlNodeConverter();
					document = converter.ReadJson(jr, typeof (XmlDocument), null, new JsonSerializer()) as XmlDocument;
					// Records the wrapper so that the "json" element and its path segment can be
					// stripped after inference.
					skipFirst = true;
				}

				jr.Close();
				jr = null;

				XmlWriter writer = XmlWriter.Create(stringStream);
				document.WriteContentTo(writer);
				writer.Close();

				// Then read and discover all XSD elements

				XmlReaderSettings settings = new XmlReaderSettings();
				// No resolver is set, so schema inference never fetches external entities or DTDs.
				settings.ProhibitDtd = false;
				settings.XmlResolver = null;
				// The stream is rewound because the writer left it positioned at the end.
				stringStream.Position = 0;

				xr = XmlReader.Create(stringStream, settings);

				XmlSchemaInference inference = new XmlSchemaInference();
				XmlSchemaSet schemaSet = inference.InferSchema(xr);

				foreach (XmlSchema schema in schemaSet.Schemas())
				{
					Load(schema, false);
					// Only the first inferred schema is loaded, and any other schemas in the set
					// are ignored.
					break;
				}

				// Unwrap the temporary Json element we wrapped

				if (skipFirst == true)
				{
					// The loop runs backwards so that RemoveAt does not shift elements that have
					// not been visited yet.
					for (int n = Elements.Count - 1; n >= 0; n--)
					{
						SchemaElement element = Elements[n];

						if (element.Name != "json")
						{
							// Every element other than "json" loses the wrapper from its parent
							// and path.
							UnwrapElement(element);
						}
						else
						{
							// The top-level "json" element exists only because of the wrapper, so
							// it is dropped.
							Elements.RemoveAt(n);
						}
					}
				}

				// Remap all of the DataTypes to Json types

				foreach (SchemaElement element in Elements)
				{
					// Remapping runs after unwrapping, so it sees the final element set.
					RemapElement(element);
				}

				xr.Close();
				xr = null;
			}
			catch (JsonReaderException e)
			{
				throw new DataException("Unable to parse JSON instance:\n\n" + e.Message);
			}
			catch (JsonSerializationException e)
			{
				throw new DataException("Unable to parse JSON instance:\n\n" + e.Message);
			}
			catch (XmlSchemaInferenceException e)
			{
				throw new DataException(e.Message);
			}
			catch (XmlException e)
			{
				throw new DataException(e.Message);
			}
			catch (IOException e)
			{
				throw new DataException(e.Message);
			}
			finally
			{
				if (jr != null)
				{
					jr.Close();
				}
				if (xr != null)
				{
					xr.Close();
				}
			}
		}

		/// <summary>
		/// Remaps an XSD element type to a Json DataType.
		/// </summary>

		/// <param name="element">The element to map.</param>

		private static void RemapElement(SchemaElement element)
		{
			string type = null;

			if (element.TypeName != null)
			{
				// This drops a fixed 33-character prefix from the inferred type name before
				// matching the bare type name below.
				type = element.TypeName.Substring(33);
			}

			switch (type)
			{
				// Integer

				case "int":
				case "positiveInteger":
				case "nonNegativeInteger":
				case "long":
				case "short":
				case "byte":
				case "nonPositiveInteger":
				case "unsignedShort":
				case "unsignedLong":
				case "unsignedInt":
				case "unsignedByte":

				{
					element.TypeName = "integer";
					break;
				}

				// Object

				case "anyType":
				// An element with no type name is treated as a JSON object.
				case null:
				{
					element.TypeName = "object";
					break;
				}

				// Decimal

				case "double":
				case "decimal":
				{
					element.TypeName = "float";
					break;
				}

				// Default

				default:
				{
					// Types that are not listed, such as string or boolean, keep their stripped
					// XSD name.
					element.TypeName = type;
					break;
				}
			}

			// Do the same with complex DataTypes

			if (element.ContentModel != null)
			{
				// Child elements nested in compositors are remapped recursively.
				RemapCompositor(element.ContentModel);
			}
		}

		/// <summary>
		/// Remaps an XSD compositor type to a Json DataType.
		/// </summary>

		/// <param name="compositor">The element to map.</param>

		private static void RemapCompositor(SchemaCompositor compositor)
		{
			foreach (SchemaParticle particle in compositor.Particles)
			{
				SchemaElement element = particle as SchemaElement;

				if (element != null)
				{
					RemapElement(element);
				}
				else
				{
					SchemaCompositor childCompositor = particle as SchemaCompositor;

					if (childCompositor != null)
					{
						RemapCompositor(childCompositor);
					}
				}
			}
		}

		private static void UnwrapElement(SchemaElement element)
		{
			// Root element has no parents

			if (element.Path.Length == 0)
			{
				// An element with an empty path sat directly under the wrapper, so it becomes a
				// root element.
				element.ParentName = null;
				element.Path = String.Empty;
			}
			else
			{
				// The leading character of the path is dropped, and the first remaining segment
				// becomes the parent. For example, "/a/b" gives parent "a" and path "/b".
				element.ParentName = element.Path.Substring(1);
				element.Path = String.Empty;

				int index = element.ParentName.IndexOf('/');

				if (index != -1)
				{
					element.Path = element.ParentName.Substring(index);
					element.ParentName = element.ParentName.Substring(0, index);
				}
			}

			if (element.ContentModel != null)
			{
				// Nested elements have their paths shifted in the same way.
				UnwrapCompositor(element.ContentModel);
			}
		}

		private static void UnwrapCompositor(SchemaCompositor compositor)
		{
			foreach (SchemaParticle particle in compositor.Particles)
			{
				SchemaElement element = particle as SchemaElement;

				if (element != null)
				{
					UnwrapElement(element);
				}
				else
				{
					SchemaCompositor childCompositor = particle as SchemaCompositor;

					if (childCompositor != null)
					{
						UnwrapCompositor(childCompositor);
					}
				}
			}
		}

		#endregion
	}
}
