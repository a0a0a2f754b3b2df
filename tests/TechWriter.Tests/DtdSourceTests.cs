/*
 * Tests for loading a DTD as a schema source. Each small case writes its DTD text to a scratch
 * file and verifies it against a fresh project through LoadDtd, then checks the elements and
 * attributes read from it. The first test takes a DTD through the project path instead: it adds
 * the source, saves the project, reopens it, upgrades and loads it, builds DocBook output, and
 * then checks the written XML.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	public class DtdSourceTests
	{
		/// <summary>
		/// Writes the text to "test.dtd" in a new scratch folder and verifies it against a new,
		/// empty project. The returned source's Elements and Attributes are what the other tests
		/// read.
		/// </summary>
		private static SchemaSource LoadDtd(string text)
		{
			string file = Path.Combine(Fixtures.NewFolder(), "test.dtd");
			File.WriteAllText(file, text);
			DtdSource source = new DtdSource();
			source.SchemaPath = file;
			source.Name = "test";
			source.Verify(new SchemaProject());
			return source;
		}

		/// <summary>
		/// Matches on LocalName only, and List.Find gives null when no element has that name.
		/// </summary>
		private static SchemaElement Element(SchemaSource source, string name)
		{
			return source.Elements.Find(e => e.LocalName == name);
		}

		[Fact]
		public void DtdSourceLoadsSavesOpensAndBuildsDocBook()
		{
			// The project is saved and reopened before the build, so the DtdSource has to survive
			// the project file.
			string folder = Fixtures.NewFolder();
			SchemaProject project = new SchemaProject();
			project.Path = Path.Combine(folder, "library.twp");
			Fixtures.AddSource(project, typeof(DtdSource), "sample.dtd");
			project.Save(project.Path);

			SchemaProject opened = SchemaProject.Open(project.Path);
			opened.Upgrade();
			opened.Load();
			DtdSource source = Assert.IsType<DtdSource>(opened.Sources[0]);
			source.Load(opened);
			opened.OutputPath = folder;
			opened.Outputs.Add(new DocBookOutput("DocBook", "library"));
			opened.Build(Fixtures.Trial(), false);

			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "library.xml"));
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("d", "http://docbook.org/ns/docbook");
			XmlNode book = doc.SelectSingleNode("//d:section[d:title='book Element']", ns);
			Assert.Contains("A book in the library.", book.InnerText);
			// The generated section carries the element's declaration as a program listing, with
			// the content model written back in DTD syntax.
			Assert.Contains("<!ELEMENT book (title, author*, (isbn | issn)?, chapter+)>", book.SelectSingleNode(".//d:programlisting", ns).InnerText);
			Assert.NotNull(book.SelectSingleNode(".//d:informaltable[@class='grouped']", ns));
			// Attribute sections are titled with the attribute name followed by its owning element
			// in brackets.
			Assert.NotNull(doc.SelectSingleNode("//d:section[d:title='status [element book] Attribute']", ns));
		}

		[Fact]
		public void ContentModelsKeepSequencesChoicesAndOccurrences()
		{
			SchemaSource source = LoadDtd("<!ELEMENT a (b, (c | d)+, e?)><!ELEMENT b (#PCDATA)><!ELEMENT c EMPTY><!ELEMENT d ANY><!ELEMENT e (#PCDATA | b)*>");
			SchemaCompositor sequence = Element(source, "a").ContentModel;
			Assert.Equal(SchemaCompositorType.Sequence, sequence.CompositorType);
			// Particle 1 is the "(c | d)+" group. Its "+" is held as MaxOccurs int.MaxValue, and
			// "e?" becomes MinOccurs 0.
			SchemaCompositor choice = (SchemaCompositor)sequence.Particles[1];
			Assert.Equal(SchemaCompositorType.Choice, choice.CompositorType);
			Assert.Equal(int.MaxValue, choice.MaxOccurs);
			Assert.Equal(0, sequence.Particles[2].MinOccurs);
			// The three content kinds differ: EMPTY is Empty, "(#PCDATA | b)*" is Mixed and
			// "(#PCDATA)" alone is TextOnly.
			Assert.Equal(SchemaContentType.Empty, Element(source, "c").ContentType);
			Assert.Equal(SchemaContentType.Mixed, Element(source, "e").ContentType);
			Assert.Equal(SchemaContentType.TextOnly, Element(source, "b").ContentType);
		}

		[Fact]
		public void AttributeListsGiveTypesDefaultsAndEnumerations()
		{
			// The "id" attribute comes only through the "%common;" parameter entity. The comment
			// before the ATTLIST is checked as the description of "shelf".
			SchemaSource source = LoadDtd("<!ENTITY % common 'id ID #IMPLIED'>\n<!ELEMENT a EMPTY>\n<!-- Where it is. -->\n<!ATTLIST a %common; status (on | off) 'on' shelf NMTOKEN #REQUIRED>");
			Dictionary<string, SchemaAttribute> attributes = new Dictionary<string, SchemaAttribute>();
			foreach (SchemaAttribute attribute in source.Attributes)
			{
				// The attributes are keyed by local name, so a later attribute with the same name
				// would replace an earlier one.
				attributes[attribute.LocalName] = attribute;
			}
			Assert.Contains("id", attributes.Keys);
			Assert.Equal("on", attributes["status"].DefaultValue);
			Assert.Equal(new[] { "on", "off" }, attributes["status"].Enumerations.ConvertAll(e => e.Name).ToArray());
			Assert.True(attributes["shelf"].Required);
			Assert.False(attributes["status"].Required);
			Assert.Equal("Where it is.", attributes["shelf"].Description.InnerText.Trim());
		}

		[Fact]
		public void DtdThatDoesNotParseGivesTheReason()
		{
			// The content model stops after "b,", and the test expects the exception message to
			// mention DTD.
			DataException error = Assert.Throws<DataException>(() => LoadDtd("<!ELEMENT a (b,>"));
			Assert.Contains("DTD", error.Message);
		}
	}
}
