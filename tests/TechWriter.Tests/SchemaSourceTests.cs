/*
 * Loads each kind of schema source and checks the items found in it: an XSD, an XSD whose include
 * is missing, an XML instance and a JSON instance. A last test checks the error when a file does
 * not match its source type. For the instance files, elements and attributes are inferred from the
 * data.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	public class SchemaSourceTests
	{
		[Fact]
		public void XsdSourceLoadsElementsAttributesTypesAndDocumentation()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaSource source = (SchemaSource)project.Sources[0];

			// Keyed by local name, so a later element with the same local name replaces an earlier
			// one in the dictionary.
			Dictionary<string, SchemaElement> elements = new Dictionary<string, SchemaElement>();
			foreach (SchemaElement element in source.Elements)
			{
				elements[element.LocalName] = element;
			}
			Assert.Contains("order", elements.Keys);
			Assert.Contains("customer", elements.Keys);
			Assert.Equal("An order of one customer.", elements["order"].Description.InnerText.Trim());
			// The order content model is a sequence that has a choice among its particles.
			SchemaCompositor sequence = elements["order"].ContentModel;
			Assert.Equal(SchemaCompositorType.Sequence, sequence.CompositorType);
			Assert.Contains(sequence.Particles, p => p is SchemaCompositor && ((SchemaCompositor)p).CompositorType == SchemaCompositorType.Choice);

			Assert.Contains(source.Attributes, a => a.LocalName == "status");
			Assert.Contains(source.ComplexTypes, t => t.LocalName == "addressType");
			SchemaSimpleType status = source.SimpleTypes.Find(t => t.LocalName == "statusType");
			// The enumeration names are expected in the order the schema lists them.
			Assert.Equal(new[] { "open", "shipped", "closed" }, status.Enumerations.ConvertAll(e => e.Name).ToArray());
			Assert.Equal("Orders placed in the shop.", source.Description.InnerText.Trim());
		}

		[Fact]
		public void XsdSourceWithAnIncludeThatIsNotFoundStillLoads()
		{
			// A bare new project is enough. The include that cannot be found does not stop the
			// elements of note.xsd from loading.
			SchemaSource source = Fixtures.AddSource(new SchemaProject(), typeof(XsdSource), "note.xsd");
			Assert.Contains(source.Elements, e => e.LocalName == "note");
		}

		[Fact]
		public void XmlInstanceSourceInfersItsSchema()
		{
			SchemaProject project = new SchemaProject();
			SchemaSource source = Fixtures.AddSource(project, typeof(XmlSource), "library.xml");
			List<string> names = source.Elements.ConvertAll(e => e.LocalName);
			Assert.Contains("library", names);
			Assert.Contains("book", names);
			Assert.Contains("author", names);
			Assert.Contains(source.Attributes, a => a.LocalName == "isbn");
		}

		[Fact]
		public void JsonInstanceSourceInfersItsSchema()
		{
			SchemaProject project = new SchemaProject();
			SchemaSource source = Fixtures.AddSource(project, typeof(JsonSource), "people.json");
			List<string> names = source.Elements.ConvertAll(e => e.LocalName);
			Assert.Contains("person", names);
			Assert.Contains("name", names);
			Assert.Contains("email", names);
		}

		[Fact]
		public void SourceThatDoesNotLoadGivesTheReason()
		{
			SchemaProject project = new SchemaProject();
			XsdSource source = new XsdSource();
			// A JSON file is given as an XSD path, so Verify throws a DataException instead of
			// loading it.
			source.SchemaPath = Fixtures.Data("people.json");
			Assert.Throws<DataException>(() => source.Verify(project));
		}
	}
}
