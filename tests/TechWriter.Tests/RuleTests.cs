/*
 * Checks single rules in isolation. It covers how each comment model is parsed into a summary, how
 * JavaDoc parameter tags are split, how include and exclude filters resolve, which annotations
 * minimizing removes, how output style sheets are validated, and how topic ids and links are made
 * and verified. The theories pass differently encoded inputs that must give one expected result,
 * so a failing row points at one parsing path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	/// <summary>
	/// The rules the jobs rest on: comment models, filters, style sheets and topic links.
	/// </summary>
	public class RuleTests
	{
		/// <summary>
		/// Every row spells the same summary, 'Sum one.', in another model. The HtmlEncoded row
		/// carries the markup as entities, and the second XmlComments row puts a default namespace
		/// on summary, which must not stop it being found.
		/// </summary>
		[Theory]
		[InlineData(CommentModel.Html, "<p>Sum <b>one</b>.</p>")]
		[InlineData(CommentModel.HtmlEncoded, "&lt;p&gt;Sum &lt;b&gt;one&lt;/b&gt;.&lt;/p&gt;")]
		[InlineData(CommentModel.JavaDoc, "Sum <b>one</b>.\n@param x The x.")]
		[InlineData(CommentModel.XmlComments, "<summary>Sum <b>one</b>.</summary><param name=\"x\">The x.</param>")]
		[InlineData(CommentModel.XmlComments, "<summary xmlns=\"urn:example:shop\">Sum <b>one</b>.</summary>")]
		[InlineData(CommentModel.PlainText, "Sum one.")]
		public void EveryCommentModelGivesTheSummary(CommentModel model, string comment)
		{
			CommentBlock block = CommentBlock.Parse(comment, model);
			Assert.Equal("Sum one.", block.Summary.InnerText.Trim());
		}

		[Theory]
		[InlineData("Sum one.\n@param [x] The x.", "Sum one.")]
		[InlineData("Sum one.\n@param \"x\" The x.", "Sum one.")]
		[InlineData("Sum one.\n@param x The {@link Elements.shop x}.", "Sum one.")]
		[InlineData("Sum one, ask a@b.org.\n@param x The x.", "Sum one, ask a@b.org.")]
		public void JavaDocTagsKeepTheirNamesAndText(string comment, string summary)
		{
			CommentBlock block = CommentBlock.Parse(comment, CommentModel.JavaDoc);
			Assert.Equal(summary, block.Summary.InnerText.Trim());
			Assert.Equal("The x.", block.Parameters["x"].InnerText.Trim());
		}

		[Fact]
		public void FiltersExcludeMatchingItemsAndTheLastMatchDecides()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaSource source = (SchemaSource)project.Sources[0];
			// Exclude * marks every element, then Include ORD* clears the mark for order. The
			// later filter decides, and ORD* matches 'order' despite the case difference, while
			// item stays excluded.
			source.Filters.Add(new Filter { FilterType = FilterType.Exclude, ItemType = SchemaSource.ElementItems, Pattern = "*" });
			source.Filters.Add(new Filter { FilterType = FilterType.Include, ItemType = SchemaSource.ElementItems, Pattern = "ORD*" });
			source.ApplyFilters();
			Assert.False(source.Elements.Find(e => e.LocalName == "order").Exclude);
			Assert.True(source.Elements.Find(e => e.LocalName == "item").Exclude);
		}

		[Fact]
		public void MinimizingDropsAnnotationsThatRepeatTheItemAndKeepsCategoryTitles()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaSource source = (SchemaSource)project.Sources[0];
			SchemaElement order = source.Elements.Find(e => e.LocalName == "order");
			Annotation repeat = new Annotation(SchemaSource.ElementItems, order.Name, AnnotationType.Description);
			// This Xml is the element's own description object, so the annotation repeats the item
			// and is removed. The title with an empty item name stays as the only annotation left.
			repeat.Xml = order.Description;
			Annotation title = new Annotation(SchemaSource.ElementItems, string.Empty, AnnotationType.Title);
			title.Text = "Shop elements";
			source.Annotations.Add(repeat);
			source.Annotations.Add(title);

			source.MinimizeAnnotations();

			Assert.Equal(new[] { title }, source.Annotations.ToArray());
		}

		[Fact]
		public void StyleSheetsAreCheckedBeforeTheyAreUsed()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			XmlDocument styles = project.GetOutputStyles();
			// The default style sheet has 19 children under its root.
			Assert.Equal(19, styles.SelectNodes("/*/*").Count);

			string custom = Path.Combine(folder, "styles.xsl");
			// 'bluish' is not a colour the sheet accepts, unlike Navy below, and the error names
			// the style Heading1.
			styles.SelectSingleNode("//*[@name='Heading1']/*[@name='color']").InnerText = "bluish";
			styles.Save(custom);
			project.OutputStyles = custom;
			Assert.Contains("Heading1", Assert.Throws<ApplicationException>(() => project.GetOutputStyles()).Message);

			styles.SelectSingleNode("//*[@name='Heading1']/*[@name='color']").InnerText = "Navy";
			// Once the colour is valid, a sheet missing the Footer style is rejected, and the
			// error names Footer.
			styles.DocumentElement.RemoveChild(styles.SelectSingleNode("//*[@name='Footer']"));
			styles.Save(custom);
			Assert.Contains("Footer", Assert.Throws<ApplicationException>(() => project.GetOutputStyles()).Message);
		}

		[Fact]
		public void LinksMustReachWrittenTopicsAndAnnotationLinksAreMapped()
		{
			string folder;
			SchemaProject project = Fixtures.ShopProject(out folder);
			SchemaReferenceContent content = new SchemaReferenceContent(project);
			// An id generated for shop in Sources satisfies the reference made to it, so the first
			// VerifyReferences passes.
			content.GenerateId("shop", "Sources");
			content.GenerateIdRef("shop", "Sources");
			content.VerifyReferences();
			// A reference with no matching id makes VerifyReferences throw, naming the missing id:
			// Elements plus gone gives EL-gone.
			content.GenerateIdRef("gone", "Elements");
			Assert.Contains("EL-gone", Assert.Throws<ApplicationException>(() => content.VerifyReferences()).Message);

			StringWriter text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
			{
				// WriteDescription maps annotation links to topic ids: linkend Elements.shop#order
				// becomes EL-shop-order.
				content.WriteDescription(writer, DocBookFragment.ParseXml("<d:para xmlns:d='http://docbook.org/ns/docbook'><d:link linkend='Elements.shop#order'>order</d:link></d:para>"));
			}
			Assert.Contains("linkend=\"EL-shop-order\"", text.ToString());
		}
	}
}
