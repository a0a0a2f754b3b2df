/*
 * Exercises a documentation project end to end: saving and reopening, exporting and importing
 * annotations as CSV and XML, renaming a source, building an object cache, and a DocBook build.
 * Each test starts from Fixtures.ShopProject, which returns a project whose first source is named
 * shop, together with the folder its files live in. The test then changes that project with
 * Describe or with annotations added by hand. Reopen repeats the calls a saved project needs to
 * come back. Texts are compared through InnerText, so markup inside an annotation is ignored.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using Ionic.Zip;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	public class ProjectTests
	{
		/// <summary>
		/// Adds a description to the global element (IsLocal false) with the given local name and
		/// returns it. The text is wrapped in a DocBook para with the d prefix bound, so callers
		/// can put d: markup inside it. The annotation is keyed by the element's Name, not its
		/// LocalName. If no global element matches, Find returns null and reading element.Name
		/// throws.
		/// </summary>
		private static Annotation Describe(SchemaSource source, string localName, string text)
		{
			SchemaElement element = source.Elements.Find(e => e.LocalName == localName && !e.IsLocal);
			Annotation annotation = new Annotation(SchemaSource.ElementItems, element.Name, AnnotationType.Description);
			annotation.Xml = DocBookFragment.ParseXml("<d:para xmlns:d='http://docbook.org/ns/docbook'>" + text + "</d:para>");
			source.Annotations.Add(annotation);
			return annotation;
		}

		/// <summary>
		/// The project is opened, upgraded and loaded before any source, and each source's Load is
		/// given the project it belongs to.
		/// </summary>
		private static SchemaProject Reopen(string path)
		{
			SchemaProject project = SchemaProject.Open(path);
			project.Upgrade();
			project.Load();
			foreach (Source source in project.Sources)
			{
				source.Load(project);
			}
			return project;
		}

		/// <summary>
		/// With no images, the project is saved as plain XML. After the image cache gets an image,
		/// saving to the same path writes a zip, and the option, source, annotation and image all
		/// come back on reopen.
		/// </summary>
		[Fact]
		public void ProjectSavesAsXmlThenAsZipWithAnImageAndOpensAgain()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			project.IncludeElementNillable = true;
			Describe((SchemaSource)project.Sources[0], "order", "Edited description.");
			string path = project.Path;

			project.Save(path);
			Assert.False(ZipFile.IsZipFile(path));
			// Load throws if the first save did not write well-formed XML, so this line is itself
			// the check.
			new XmlDocument().Load(path);

			string key;
			// The bitmap is 4 wide and 3 high and is disposed right after PutImage. Its height of
			// 3 is still expected after reopening, and the returned key is what GetImageFile and
			// GetImagePath take.
			using (Bitmap image = new Bitmap(4, 3))
			{
				key = project.ImageCache.PutImage(image, "diagram.png", "Imported Images");
			}
			project.Save(path);
			Assert.True(ZipFile.IsZipFile(path));
			project.Close();

			SchemaProject opened = Reopen(path);
			Assert.True(opened.IncludeElementNillable);
			SchemaSource source = (SchemaSource)opened.Sources[0];
			Assert.Equal("shop", source.Name);
			Assert.Contains(source.Elements, e => e.LocalName == "order");
			Assert.Equal("Edited description.", source.Annotations[0].Xml.InnerText);
			Assert.Equal(3, opened.ImageCache.GetImageFile(key).Height);
			Assert.True(File.Exists(opened.ImageCache.GetImagePath(key)));
			opened.Close();
		}

		/// <summary>
		/// Three annotations are exported: a description, a two-paragraph remarks block and an
		/// Elements title with an empty item name. Two spreadsheet-style rows are then appended, so
		/// the import is expected to yield 3 + 2 = 5 annotations.
		/// </summary>
		[Fact]
		public void AnnotationsSurviveCsvExportAndImport()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaSource source = (SchemaSource)project.Sources[0];
			Describe(source, "order", "Exported text.");
			Annotation remarks = new Annotation(SchemaSource.ElementItems, source.Annotations[0].ItemName, AnnotationType.Remarks);
			// Only the block's Remarks becomes the annotation's Xml; both remark paragraphs are
			// looked for after import.
			remarks.Xml = CommentBlock.FromPlainText("x\r\n\r\nFirst remark.\r\n\r\nSecond remark.").Remarks;
			source.Annotations.Add(remarks);
			Annotation title = new Annotation(SchemaSource.ElementItems, string.Empty, AnnotationType.Title);
			title.Text = "Shop elements";
			source.Annotations.Add(title);
			string file = Path.Combine(folder, "annotations.csv");

			Annotation.Export(project, file);
			// Rows as a spreadsheet writes them: empty cells unquoted, an empty last cell included.
			File.AppendAllText(file, "shop,Elements,item,,,Description,Typed in a sheet.\nshop,Attributes,,,,Title,\n");
			// Clearing first means every annotation counted below came from the file.
			source.Annotations.Clear();
			Annotation.Import(project, file);

			// Indexes 0 to 3 follow the file order, with the appended description at 3. The
			// appended Attributes title with an empty last cell is counted but not checked.
			Assert.Equal(5, source.Annotations.Count);
			Assert.Equal("Exported text.", source.Annotations[0].Xml.InnerText.Trim());
			Assert.Contains("First remark.", source.Annotations[1].Xml.InnerText);
			Assert.Contains("Second remark.", source.Annotations[1].Xml.InnerText);
			Assert.Equal("Shop elements", source.Annotations[2].Text);
			Assert.Equal("Typed in a sheet.", source.Annotations[3].Xml.InnerText);
		}

		[Fact]
		public void AnnotationsSurviveXmlExportAndImport()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaSource source = (SchemaSource)project.Sources[0];
			Describe(source, "order", "Exported <d:emphasis>text</d:emphasis>.");
			string file = Path.Combine(folder, "annotations.xml");
			// The root element and its model attribute are written here; WriteAnnotationsToXml
			// writes only the source's annotations inside them, using the Html model.
			using (XmlWriter writer = XmlWriter.Create(file))
			{
				writer.WriteStartElement("Annotations");
				writer.WriteAttributeString("model", CommentModel.Html.ToString());
				source.WriteAnnotationsToXml(project, writer, CommentModel.Html);
				writer.WriteEndElement();
			}
			source.Annotations.Clear();

			Annotation.ImportXml(project, file);

			// The match uses StartsWith rather than equality, so any text after 'order' in the
			// item name does not matter. The emphasis markup must be gone from InnerText.
			Annotation imported = source.Annotations.Find(a => a.ItemType == SchemaSource.ElementItems && a.AnnotationType == AnnotationType.Description && a.ItemName.StartsWith("order"));
			Assert.Equal("Exported text.", imported.Xml.InnerText.Trim());
		}

		[Fact]
		public void RenameSourceKeepsAnnotationsAndMovesTheirLinks()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaSource source = (SchemaSource)project.Sources[0];
			// Two link forms are renamed: category.source and category.source#item.
			Annotation annotation = Describe(source, "order", "See <d:link linkend='Elements.shop'>the elements</d:link> and <d:link linkend='Elements.shop#item'>item</d:link>.");
			Annotation typed = new Annotation(SchemaSource.ElementItems, annotation.ItemName, AnnotationType.Remarks);
			typed.Xml = CommentBlock.FromPlainText("Typed\r\ntext.").Summary;
			source.Annotations.Add(typed);

			// The source's own Name changes first, and RenameSource then gets the old and new
			// names to update the links.
			source.Name = "store";
			project.RenameSource("shop", "store");

			Assert.Equal("See the elements and item.", annotation.Xml.InnerText);
			// The line break in the typed text becomes a processing instruction starting with lb,
			// which adds nothing to InnerText, hence 'Typedtext.'.
			Assert.Equal("Typedtext.", typed.Xml.InnerText);
			Assert.Contains("<?lb", typed.Xml.InnerXml);
			// Quotes are changed to double so the check holds whichever quote is serialised. The
			// closing quote makes sure the value ends right after the new name.
			Assert.Contains("Elements.store\"", annotation.Xml.InnerXml.Replace("'", "\""));
			Assert.Contains("Elements.store#item\"", annotation.Xml.InnerXml.Replace("'", "\""));
		}

		[Fact]
		public void GlobalSourcesWithTheSameItemsBuildOneObjectCache()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			// The same shop.xsd is loaded again under another name. The cache built for the copy
			// must return the copy's own element object, not the equal one in the first source.
			SchemaSource copy = Fixtures.AddSource(project, typeof(XsdSource), "shop.xsd");
			copy.Name = "copy";
			SchemaElement order = copy.Elements.Find(e => e.LocalName == "order" && !e.IsLocal);

			ObjectCache cache = project.BuildObjectCache(copy);

			Assert.Same(order, cache.GetObject(order.Name, "Elements", copy));
		}

		[Fact]
		public void DocBookBuildWritesTheSchemaTopicsAndOptionsShapeIt()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			Describe((SchemaSource)project.Sources[0], "order", "Annotated order.");
			project.OutputPath = folder;
			project.Outputs.Add(new DocBookOutput("DocBook", "shop"));

			// The output goes to the project folder as shop.xml, named after the DocBook output's
			// second argument.
			project.Build(Fixtures.Trial(), false);

			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(folder, "shop.xml"));
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("d", "http://docbook.org/ns/docbook");
			XmlNode order = doc.SelectSingleNode("//d:section[d:title='order Element']", ns);
			Assert.NotNull(order);
			Assert.Contains("Annotated order.", order.InnerText);
			// Every linkend in the output must match some element's xml:id, so a dangling link
			// fails here.
			foreach (XmlAttribute linkend in doc.SelectNodes("//d:link/@linkend", ns))
			{
				Assert.NotNull(doc.SelectSingleNode("//*[@xml:id='" + linkend.Value + "']", ns));
			}
			Assert.NotNull(doc.SelectSingleNode("//d:section[starts-with(@xml:id, 'ST-')]", ns));
			Assert.NotNull(doc.SelectSingleNode("//d:table|//d:informaltable", ns));

			Assert.NotNull(doc.SelectSingleNode("//d:section[starts-with(@xml:id, 'AT-')]", ns));
			// Only this option changes between the two builds, so the AT- sections that disappear
			// are the ones it controls.
			project.OmitAttributeTopics = true;
			project.Build(Fixtures.Trial(), false);
			doc.Load(Path.Combine(folder, "shop.xml"));
			Assert.Null(doc.SelectSingleNode("//d:section[starts-with(@xml:id, 'AT-')]", ns));
		}
	}
}
