/*
 * Tests that build every output format from the shop schema project and check the files produced.
 * Build creates a saved project in a new scratch folder. It applies an optional project change and
 * an optional Heading1 font, then builds one output with a trial licence. Build returns the path
 * of the main output file. Some checks run external tools through Run and read their standard
 * output; the viewer test relies on a fake xdg-open placed on PATH.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	public class OutputTests
	{
		private static string Build(Output output, out string folder)
		{
			return Build(output, null, out folder);
		}

		/// <summary>
		/// The change callback runs before any Heading1 font is applied, so a callback can add
		/// annotations or set its own styles file. With a font given, the styles are saved as
		/// "styles.xsl" in the folder and the project points at that file.
		/// </summary>
		private static string Build(Output output, string heading1Font, out string folder, Action<SchemaProject> change = null)
		{
			SchemaProject project = Fixtures.ShopProject(out folder);
			if (change != null)
			{
				change(project);
			}
			if (heading1Font != null)
			{
				XmlDocument styles = project.GetOutputStyles();
				styles.SelectSingleNode("//*[@name='Heading1']/*[@name='font-family']").InnerText = heading1Font;
				project.OutputStyles = Path.Combine(folder, "styles.xsl");
				styles.Save(project.OutputStyles);
			}
			project.OutputPath = folder;
			project.Outputs.Add(output);
			project.Build(Fixtures.Trial(), false);
			// The returned path joins the scratch folder with the output's FileName, so it is only
			// correct when the build writes there.
			return Path.Combine(folder, output.FileName);
		}

		/// <summary>
		/// Standard output is read to the end before WaitForExit, so a child process that fills the
		/// pipe cannot block both sides.
		/// </summary>
		private static string Run(string program, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				string text = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return text;
			}
		}

		[Fact]
		public void HtmlOutputWritesLinkedPagesOfTheTopics()
		{
			string folder;
			string start = Build(new HtmlOutput("HTML", "shop"), out folder);
			string html = File.ReadAllText(start);
			Assert.Contains("shop Reference", html);
			Assert.Contains("<p>This document contains", html);
			// Any "${tw_" left in the page would be an unresolved template placeholder.
			Assert.DoesNotContain("${tw_", html);
			string[] pages = Directory.GetFiles(folder, "*.html");
			Assert.True(pages.Length > 5);
			foreach (string page in pages)
			{
				// Only relative links are captured: the pattern stops at a quote, "#" or ":". A
				// link "topic.html#x" is therefore checked as "topic.html", and any URL with a
				// scheme is skipped.
				foreach (Match link in Regex.Matches(File.ReadAllText(page), "href=\"([^\"#:]+\\.html)"))
				{
					Assert.True(File.Exists(Path.Combine(folder, link.Groups[1].Value)), page + " links to " + link.Groups[1].Value);
				}
			}
			Assert.Contains(pages, p => File.ReadAllText(p).Contains("order Element"));
		}

		[Fact]
		public void WebOutputWritesTheSite()
		{
			string folder;
			string start = Build(new WebOutput("Web", "site"), out folder);
			Assert.True(File.Exists(start));
			Assert.True(Directory.Exists(Path.Combine(folder, "site_files")));
		}

		[Fact]
		public void Help1OutputCompilesHelpWithContentsAndIndex()
		{
			string folder;
			string chm = Build(new Help1Output("Help", "shop"), out folder);
			string listing = Run("chmls", "list \"" + chm + "\"");
			Assert.Contains("techwriter.hhc", listing);
			Assert.Contains("techwriter.hhk", listing);
			Assert.Contains(".html", listing);

			// A source name with braces must still give a help file that has a contents file.
			chm = Build(new Help1Output("Help", "shop"), null, out folder, p => p.Sources[0].Name = "shop {draft}");
			Assert.Contains("techwriter.hhc", Run("chmls", "list \"" + chm + "\""));
		}

		[Fact]
		public void ViewerIsStartedOnTheBuiltOutput()
		{
			string bin = Fixtures.NewFolder();
			string opened = Path.Combine(bin, "opened.txt");
			// A fake xdg-open records the path it is given, so the test can check what
			// LaunchViewer opens. It polls for up to 100 × 50 ms.
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + "\n");
			Run("chmod", "+x " + Path.Combine(bin, "xdg-open"));
			Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
			string folder;
			DocBookOutput output = new DocBookOutput("DocBook", "shop");
			string built = Build(output, out folder);

			output.LaunchViewer();
			for (int i = 0; i < 100 && !File.Exists(opened); i++)
			{
				System.Threading.Thread.Sleep(50);
			}
			Assert.Equal(built, File.ReadAllText(opened).Trim());
		}

		[Fact]
		public void OutputFileNameWithInvalidCharactersIsRefused()
		{
			string folder;
			HtmlOutput output = new HtmlOutput("HTML", "shop");
			output.FileName = "sh/op.html";
			// A "/" in FileName stops the build with this exact message.
			ApplicationException error = Assert.Throws<ApplicationException>(() => Build(output, out folder));
			Assert.Equal("The output file name contains invalid characters.", error.Message);
		}

		[Fact]
		public void RtfOutputWritesTheDocument()
		{
			string folder;
			string rtf = Build(new RtfOutput("RTF", "shop"), "Georgia", out folder);
			string text = File.ReadAllText(rtf);
			Assert.StartsWith("{\\rtf1", text);
			Assert.Contains("order Element", text);
			Assert.Contains("Georgia", text);

			rtf = Build(new RtfOutput("RTF", "shop"), null, out folder, p =>
			{
				SchemaSource source = (SchemaSource)p.Sources[0];
				Annotation table = new Annotation(SchemaSource.ElementItems, source.Elements.Find(e => e.LocalName == "order" && !e.IsLocal).Name, AnnotationType.Description);
				// The table's middle row has the endGroup0 class and an empty cell. The check on
				// "Omega" shows that the rows after that group break still reach the RTF.
				table.Xml = DocBookFragment.ParseXml("<d:informaltable xmlns:d='http://docbook.org/ns/docbook'><d:tbody><d:tr><d:td>Alpha</d:td></d:tr><d:tr class='endGroup0'><d:td/></d:tr><d:tr><d:td>Omega</d:td></d:tr></d:tbody></d:informaltable>");
				source.Annotations.Add(table);
			});
			Assert.Contains("Omega", File.ReadAllText(rtf));

			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Switching to a culture with a decimal comma tests how "20.5pt" is read. RTF counts
			// font sizes in half-points, and the assertion expects \fs40, which is 20pt, on the
			// heading 1 style entry.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				rtf = Build(new RtfOutput("RTF", "shop"), null, out folder, p =>
				{
					XmlDocument styles = p.GetOutputStyles();
					styles.SelectSingleNode("//*[@name='Heading1']/*[@name='font-size']").InnerText = "20.5pt";
					p.OutputStyles = Path.ChangeExtension(p.Path, ".xsl");
					styles.Save(p.OutputStyles);
				});
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Matches(@"\\fs40\\[^;]*heading 1;", File.ReadAllText(rtf));
		}

		[Fact]
		public void PdfOutputFollowsPageSetup()
		{
			string folder;
			PdfOutput output = new PdfOutput("PDF", "shop");
			string pdf = Build(output, out folder);
			Assert.Contains("order Element", Run("pdftotext", "\"" + pdf + "\" -"));
			// PDF page sizes are in points. Letter portrait is 612 x 792, and A4 landscape is 842
			// x 595.
			Assert.Contains("612 x 792", Run("pdfinfo", "\"" + pdf + "\""));

			output.PageSize = "A4";
			output.Orientation = "Landscape";
			pdf = Build(output, out folder);
			Assert.Contains("842 x 595", Run("pdfinfo", "\"" + pdf + "\""));
		}

		[Fact]
		public void XpsOutputWritesAFixedDocumentPackage()
		{
			string folder;
			string xps = Build(new XpsOutput("XPS", "shop"), out folder);
			using (ZipArchive package = ZipFile.OpenRead(xps))
			{
				Assert.NotNull(package.GetEntry("[Content_Types].xml"));
				Assert.NotNull(package.GetEntry("_rels/.rels"));
				StringBuilder pages = new StringBuilder();
				foreach (ZipArchiveEntry entry in package.Entries)
				{
					if (entry.FullName.EndsWith(".fpage"))
					{
						// The text of every fixed page is joined together, because the element
						// title may fall on any page.
						pages.Append(new StreamReader(entry.Open()).ReadToEnd());
					}
				}
				Assert.Contains("UnicodeString=\"order Element\"", pages.ToString());
			}
		}
	}
}
