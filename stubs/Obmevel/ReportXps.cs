// Stand-in for the Obmevel report renderer: the XPS writer of Report (see Report.cs). It lays the
// report out itself (greedy line breaking, table rows kept whole, header rows repeated on each
// page) and writes an XPS package: one FixedDocument with a FixedPage per page holding Glyphs for
// the text and Paths for cell rules, shading and images, the fonts as TrueType parts, and the
// bookmarks as a DocumentStructure outline. Text is measured with iTextSharp's font metrics and
// images are converted to PNG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using SkiaSharp;

namespace Obmevel.Report
{
	public partial class Report
	{
		private const string XpsNamespace = "http://schemas.microsoft.com/xps/2005/06";
		private const string RelsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";

		// A mark on a page, in points from the top left; text sits on its baseline at (X, Y).
		private class Mark
		{
			public string Kind;
			public float X;
			public float Y;
			public float W;
			public float H;
			public string Text = "";
			public string Font;
			public float Size;
			public int Color;
			public string Link;
			public string Url;
			public string Name;
			public string Field;
			public string PageOf;
			public int Image;

			public Mark Moved(float dx, float dy)
			{
				Mark mark = (Mark)MemberwiseClone();
				mark.X += dx;
				mark.Y += dy;
				return mark;
			}
		}

		// A strip of a block that is never split across pages.
		private class Slice
		{
			public float Height;
			public List<Mark> Marks = new List<Mark>();
			public List<Slice> Header;
		}

		private List<List<Mark>> mXpsPages;
		private List<byte[]> mXpsImages;
		private List<int[]> mXpsImageSizes;
		private Dictionary<string, int> mXpsImageIndex;
		private Dictionary<string, string> mXpsNames;
		private List<string[]> mXpsOutline;
		private float[] mPageSize;
		private float mY;

		private void PublishXps(string path)
		{
			mPageSize = PageSize();
			float width = mPageSize[0] - 2 * Margin;
			mXpsPages = new List<List<Mark>>();
			mXpsImages = new List<byte[]>();
			mXpsImageSizes = new List<int[]>();
			mXpsImageIndex = new Dictionary<string, int>();
			mXpsNames = new Dictionary<string, string>();
			mXpsOutline = new List<string[]>();
			mTargetPages = new Dictionary<string, int>();
			mCoverPages = 0;
			XpsNewPage();
			foreach (XmlElement e in Elements(mRoot))
			{
				switch (e.LocalName)
				{
					case "style":
					case "header":
					case "footer":
						break;
					case "cover":
						if (Elements(e).Count > 0)
						{
							Place(XpsBlocks(e, width));
							mCoverPages = mXpsPages.Count;
						}
						break;
					case "pagebreak":
						if (mXpsPages[mXpsPages.Count - 1].Count > 0)
						{
							XpsNewPage();
						}
						break;
					case "heading":
						List<Slice> lines = XpsPara(e, width);
						if (lines[0].Marks.Count > 0)
						{
							lines[0].Marks[0].Name = e.GetAttribute("id");
						}
						if (e.HasAttribute("bookmark"))
						{
							mXpsOutline.Add(new string[] { e.GetAttribute("level"), e.GetAttribute("id"), e.GetAttribute("bookmark") });
						}
						Place(lines);
						break;
					case "toc":
						foreach (XmlElement entry in Elements(e))
						{
							int level;
							int.TryParse(entry.GetAttribute("level"), out level);
							Place(XpsEntry(entry, (level - 1) * 12, width));
						}
						break;
					case "index":
						foreach (XmlElement group in Elements(e))
						{
							Place(new List<Slice> { XpsLine(group.GetAttribute("title"), GetStyle(group.GetAttribute("style")), 0.5f) });
							foreach (XmlElement entry in Elements(group))
							{
								Place(XpsEntry(entry, 12, width));
							}
						}
						break;
					default:
						Place(XpsBlock(e, width));
						break;
				}
			}
			mPageCount = mXpsPages.Count;
			WriteXps(path);
		}

		private void XpsNewPage()
		{
			mXpsPages.Add(new List<Mark>());
			mY = Margin;
		}

		private void Place(List<Slice> slices)
		{
			foreach (Slice slice in slices)
			{
				if (mY + slice.Height > mPageSize[1] - Margin && mXpsPages[mXpsPages.Count - 1].Count > 0)
				{
					XpsNewPage();
					if (slice.Header != null)
					{
						foreach (Slice header in slice.Header)
						{
							PlaceOne(header);
						}
					}
				}
				PlaceOne(slice);
			}
		}

		private void PlaceOne(Slice slice)
		{
			foreach (Mark mark in slice.Marks)
			{
				if (mark.Name != null && !mTargetPages.ContainsKey(mark.Name))
				{
					mTargetPages[mark.Name] = mXpsPages.Count;
				}
				mXpsPages[mXpsPages.Count - 1].Add(mark.Moved(Margin, mY));
			}
			mY += slice.Height;
		}

		private float Measure(string font, string text, float size)
		{
			return PdfBaseFont(font).GetWidthPoint(text, size);
		}

		// ******** Blocks ********

		private List<Slice> XpsBlocks(XmlElement parent, float width)
		{
			List<Slice> slices = new List<Slice>();
			foreach (XmlElement e in Elements(parent))
			{
				slices.AddRange(XpsBlock(e, width));
			}
			return slices;
		}

		private List<Slice> XpsBlock(XmlElement e, float width)
		{
			switch (e.LocalName)
			{
				case "para":
					return XpsPara(e, width);
				case "list":
					return XpsList(e, width);
				case "table":
					return XpsTable(e, width);
				case "image":
					return XpsImage(e, width);
				case "space":
					Slice space = new Slice();
					space.Height = Length(e.GetAttribute("height"));
					return new List<Slice> { space };
			}
			return new List<Slice>();
		}

		// A paragraph as one slice per line. Lines break after spaces; a word wider than the line
		// is broken where it fills the line.
		private List<Slice> XpsPara(XmlElement e, float width)
		{
			Style style = GetStyle(e.GetAttribute("style"));
			List<Slice> lines = new List<Slice>();
			Slice line = new Slice();
			lines.Add(line);
			float x = 0;
			foreach (Run run in Runs(e, e.GetAttribute("preserve") == "true"))
			{
				string font = FontFile(style.Family, style.Bold || run.Bold, style.Italic || run.Italic);
				float size = run.Rise == 0 ? style.Size : style.Size * 0.7f;
				Mark current = null;
				foreach (Match word in Regex.Matches(run.Text, "\n|[^ \n]* *"))
				{
					string rest = word.Value;
					while (rest.Length > 0)
					{
						string piece = rest;
						if (piece == "\n" || (x > 0 && x + Measure(font, piece.TrimEnd(' '), size) > width))
						{
							line = new Slice();
							lines.Add(line);
							x = 0;
							current = null;
							if (piece == "\n" || piece.Trim().Length == 0)
							{
								break;
							}
						}
						if (Measure(font, piece.TrimEnd(' '), size) > width)
						{
							int n = 1;
							while (n < piece.Length && Measure(font, piece.Substring(0, n + 1), size) <= width)
							{
								n++;
							}
							piece = piece.Substring(0, n);
						}
						float w = Measure(font, piece, size);
						if (current == null)
						{
							current = new Mark();
							current.Kind = "text";
							current.X = x;
							current.Y = style.Size * 1.05f - run.Rise * style.Size * 0.33f;
							current.Font = font;
							current.Size = size;
							current.Color = style.Color;
							current.Link = run.Target;
							current.Url = run.Url;
							if (run.Field == "page-number" || run.Field == "page-count")
							{
								current.Field = run.Field;
							}
							line.Marks.Add(current);
						}
						current.Text += piece;
						current.W += w;
						x += w;
						rest = rest.Substring(piece.Length);
					}
				}
			}
			foreach (Slice each in lines)
			{
				each.Height = style.Size * 1.25f;
				float used = 0;
				foreach (Mark mark in each.Marks)
				{
					used = mark.X + Measure(mark.Font, mark.Text.TrimEnd(' '), mark.Size);
				}
				float shift = e.GetAttribute("align") == "right" ? width - used : e.GetAttribute("align") == "center" ? (width - used) / 2 : 0;
				foreach (Mark mark in each.Marks)
				{
					mark.X += shift;
				}
			}
			lines[lines.Count - 1].Height += style.Size * 0.5f;
			return lines;
		}

		// One line of text; spacing is added below it, in multiples of the font size.
		private Slice XpsLine(string text, Style style, float spacing)
		{
			Slice line = new Slice();
			line.Height = style.Size * (1.25f + spacing);
			Mark mark = new Mark();
			mark.Kind = "text";
			mark.Y = style.Size * 1.05f;
			mark.Text = text;
			mark.Font = FontFile(style.Family, style.Bold, style.Italic);
			mark.Size = style.Size;
			mark.Color = style.Color;
			mark.W = Measure(mark.Font, text, mark.Size);
			line.Marks.Add(mark);
			return line;
		}

		// A table of contents or index line: the text, then the target's page at the right.
		private List<Slice> XpsEntry(XmlElement entry, float indent, float width)
		{
			Style style = GetStyle(entry.GetAttribute("style"));
			Style pageStyle = entry.HasAttribute("pageStyle") ? GetStyle(entry.GetAttribute("pageStyle")) : style;
			string target = entry.GetAttribute("target");
			Slice line = XpsLine(entry.InnerText, style, 0.25f);
			line.Marks[0].X = indent;
			line.Marks[0].Link = target;
			Mark page = XpsLine("", pageStyle, 0).Marks[0];
			page.W = width;
			page.PageOf = target;
			line.Marks.Add(page);
			return new List<Slice> { line };
		}

		private List<Slice> XpsList(XmlElement e, float width)
		{
			List<Slice> slices = new List<Slice>();
			int number = ListStart(e);
			foreach (XmlElement item in Elements(e))
			{
				List<Slice> body = XpsBlocks(item, width - ListIndent);
				foreach (Slice slice in body)
				{
					foreach (Mark mark in slice.Marks)
					{
						mark.X += ListIndent;
					}
				}
				XmlElement first = (XmlElement)item.SelectSingleNode("para");
				Slice label = XpsLine(ListLabel(e.GetAttribute("type"), number++), GetStyle(first == null ? "Normal" : first.GetAttribute("style")), 0.5f);
				if (body.Count == 0)
				{
					body.Add(label);
				}
				else
				{
					body[0].Marks.AddRange(label.Marks);
				}
				slices.AddRange(body);
			}
			return slices;
		}

		private List<Slice> XpsTable(XmlElement e, float width)
		{
			List<XmlElement> rows = Elements(e);
			int columns = ColumnCount(rows);
			float[] widths = ColumnWidths(e, columns, width);
			bool borders = e.GetAttribute("borders") == "true";
			List<Slice> headers = new List<Slice>();
			List<Slice> slices = new List<Slice>();
			for (int r = 0; r < rows.Count; r++)
			{
				bool header = rows[r].GetAttribute("header") == "true";
				List<XmlElement> cells = Elements(rows[r]);
				Slice row = new Slice();
				float x = 0;
				for (int i = 0; i < columns && i < cells.Count; i++)
				{
					float indent = Length(cells[i].GetAttribute("indent") + "pt");
					float y = CellPadding;
					foreach (Slice slice in XpsBlocks(cells[i], widths[i] - 2 * CellPadding - indent))
					{
						foreach (Mark mark in slice.Marks)
						{
							row.Marks.Add(mark.Moved(x + CellPadding + indent, y));
						}
						y += slice.Height;
					}
					row.Height = Math.Max(row.Height, y + CellPadding);
					x += widths[i];
				}
				x = 0;
				for (int i = 0; i < columns; i++)
				{
					foreach (string kind in new string[] { header ? "box" : null, borders ? "frame" : null })
					{
						if (kind != null)
						{
							Mark box = new Mark();
							box.Kind = kind;
							box.X = x;
							box.W = widths[i];
							box.H = row.Height;
							row.Marks.Insert(kind == "box" ? 0 : row.Marks.Count, box);
						}
					}
					x += widths[i];
				}
				if (header && headers.Count == r)
				{
					headers.Add(row);
				}
				else if (mRoot.GetAttribute("repeatHeaders") == "true")
				{
					row.Header = headers;
				}
				slices.Add(row);
			}
			if (slices.Count > 0)
			{
				Slice space = new Slice();
				space.Height = 6;
				slices.Add(space);
			}
			return slices;
		}

		private List<Slice> XpsImage(XmlElement e, float width)
		{
			List<Slice> slices = new List<Slice>();
			int index = XpsImageIndex(e.GetAttribute("src"));
			if (index < 0)
			{
				return slices;
			}
			int[] pixels = mXpsImageSizes[index];
			float[] size = ImageSize(e, pixels[0], pixels[1], width);
			Mark mark = new Mark();
			mark.Kind = "image";
			mark.Image = index;
			mark.W = size[0];
			mark.H = size[1];
			mark.X = e.GetAttribute("align") == "right" ? width - size[0] : e.GetAttribute("align") == "center" ? (width - size[0]) / 2 : 0;
			Slice slice = new Slice();
			slice.Height = size[1] + 6;
			slice.Marks.Add(mark);
			slices.Add(slice);
			return slices;
		}

		// The image's part number; each file is converted to PNG once. -1 when it cannot be read.
		private int XpsImageIndex(string src)
		{
			int index;
			if (mXpsImageIndex.TryGetValue(src, out index))
			{
				return index;
			}
			index = -1;
			if (File.Exists(src))
			{
				using (SKBitmap bitmap = SKBitmap.Decode(File.ReadAllBytes(src)))
				{
					if (bitmap != null)
					{
						using (SKImage image = SKImage.FromBitmap(bitmap))
						using (SKData data = image.Encode(SKEncodedImageFormat.Png, 100))
						{
							index = mXpsImages.Count;
							mXpsImages.Add(data.ToArray());
							mXpsImageSizes.Add(new int[] { bitmap.Width, bitmap.Height });
						}
					}
				}
			}
			mXpsImageIndex[src] = index;
			return index;
		}

		// The header or footer of a page, one line per slot.
		private List<Mark> XpsBand(string name, string styleName, float y, int page)
		{
			List<Mark> marks = new List<Mark>();
			XmlElement band = (XmlElement)mRoot.SelectSingleNode(name);
			if (band == null)
			{
				return marks;
			}
			Style style = GetStyle(styleName);
			string[] slots = { "left", "center", "right" };
			for (int i = 0; i < slots.Length; i++)
			{
				XmlElement slot = (XmlElement)band.SelectSingleNode(slots[i]);
				if (slot == null)
				{
					continue;
				}
				List<Mark> line = new List<Mark>();
				float x = 0;
				foreach (Run run in Runs(slot, false))
				{
					string text = run.Field == null ? run.Text.Replace("\n", " ") : FieldText(run.Field, page);
					Mark mark = XpsLine(text, style, 0).Marks[0];
					mark.Font = FontFile(style.Family, style.Bold || run.Bold, style.Italic || run.Italic);
					mark.W = Measure(mark.Font, text, mark.Size);
					mark.X = x;
					mark.Y = y;
					x += mark.W;
					line.Add(mark);
				}
				float shift = i == 0 ? Margin : i == 1 ? (mPageSize[0] - x) / 2 : mPageSize[0] - Margin - x;
				foreach (Mark mark in line)
				{
					marks.Add(mark.Moved(shift, 0));
				}
			}
			return marks;
		}

		// ******** Package ********

		private static string Number(float points)
		{
			return (points * 96 / 72).ToString("0.##", CultureInfo.InvariantCulture);
		}

		// XPS names allow letters, digits and underscores only, so targets are numbered.
		private string XpsName(string id)
		{
			string name;
			if (!mXpsNames.TryGetValue(id, out name))
			{
				name = "T" + mXpsNames.Count;
				mXpsNames[id] = name;
			}
			return name;
		}

		private static XmlWriter XpsPart(ZipArchive zip, string name)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = new UTF8Encoding(false);
			settings.CloseOutput = true;
			return XmlWriter.Create(zip.CreateEntry(name).Open(), settings);
		}

		private static void XpsRelationships(ZipArchive zip, string name, string type, List<string> targets)
		{
			using (XmlWriter writer = XpsPart(zip, name))
			{
				writer.WriteStartElement("Relationships", RelsNamespace);
				for (int i = 0; i < targets.Count; i++)
				{
					writer.WriteStartElement("Relationship", RelsNamespace);
					writer.WriteAttributeString("Id", "R" + i);
					writer.WriteAttributeString("Type", type);
					writer.WriteAttributeString("Target", targets[i]);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		private void WriteXps(string path)
		{
			List<string> fonts = new List<string>();
			int watermark = mRoot.HasAttribute("watermark") ? XpsImageIndex(mRoot.GetAttribute("watermark")) : -1;
			using (FileStream stream = new FileStream(path, FileMode.Create))
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
			{
				using (XmlWriter writer = XpsPart(zip, "[Content_Types].xml"))
				{
					string ns = "http://schemas.openxmlformats.org/package/2006/content-types";
					writer.WriteStartElement("Types", ns);
					string[] types = {
						"rels", "application/vnd.openxmlformats-package.relationships+xml",
						"fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml",
						"fdoc", "application/vnd.ms-package.xps-fixeddocument+xml",
						"fpage", "application/vnd.ms-package.xps-fixedpage+xml",
						"struct", "application/vnd.ms-package.xps-documentstructure+xml",
						"ttf", "application/vnd.ms-opentype",
						"png", "image/png" };
					for (int i = 0; i < types.Length; i += 2)
					{
						writer.WriteStartElement("Default", ns);
						writer.WriteAttributeString("Extension", types[i]);
						writer.WriteAttributeString("ContentType", types[i + 1]);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				XpsRelationships(zip, "_rels/.rels", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation",
					new List<string> { "/FixedDocumentSequence.fdseq" });
				using (XmlWriter writer = XpsPart(zip, "FixedDocumentSequence.fdseq"))
				{
					writer.WriteStartElement("FixedDocumentSequence", XpsNamespace);
					writer.WriteStartElement("DocumentReference", XpsNamespace);
					writer.WriteAttributeString("Source", "/Documents/1/FixedDocument.fdoc");
					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				List<List<string>> pageTargets = new List<List<string>>();
				for (int page = 1; page <= mXpsPages.Count; page++)
				{
					List<Mark> marks = new List<Mark>();
					if (watermark >= 0)
					{
						int[] pixels = mXpsImageSizes[watermark];
						float scale = Math.Min(mPageSize[0] * 0.7f / pixels[0], mPageSize[1] * 0.7f / pixels[1]);
						Mark mark = new Mark();
						mark.Kind = "image";
						mark.Image = watermark;
						mark.W = pixels[0] * scale;
						mark.H = pixels[1] * scale;
						mark.X = (mPageSize[0] - mark.W) / 2;
						mark.Y = (mPageSize[1] - mark.H) / 2;
						marks.Add(mark);
					}
					marks.AddRange(mXpsPages[page - 1]);
					if (page > mCoverPages)
					{
						marks.AddRange(XpsBand("header", "Header", Margin * 2 / 3, page));
						marks.AddRange(XpsBand("footer", "Footer", mPageSize[1] - Margin / 2, page));
					}
					List<string> resources = new List<string>();
					List<string> targets = new List<string>();
					using (XmlWriter writer = XpsPart(zip, "Documents/1/Pages/" + page + ".fpage"))
					{
						writer.WriteStartElement("FixedPage", XpsNamespace);
						writer.WriteAttributeString("Width", Number(mPageSize[0]));
						writer.WriteAttributeString("Height", Number(mPageSize[1]));
						writer.WriteAttributeString("xml", "lang", null, "en-US");
						foreach (Mark mark in marks)
						{
							XpsMark(writer, mark, page, fonts, resources, targets);
						}
						writer.WriteEndElement();
					}
					XpsRelationships(zip, "Documents/1/Pages/_rels/" + page + ".fpage.rels",
						"http://schemas.microsoft.com/xps/2005/06/required-resource", resources);
					pageTargets.Add(targets);
				}

				using (XmlWriter writer = XpsPart(zip, "Documents/1/FixedDocument.fdoc"))
				{
					writer.WriteStartElement("FixedDocument", XpsNamespace);
					for (int page = 1; page <= mXpsPages.Count; page++)
					{
						writer.WriteStartElement("PageContent", XpsNamespace);
						writer.WriteAttributeString("Source", "/Documents/1/Pages/" + page + ".fpage");
						writer.WriteAttributeString("Width", Number(mPageSize[0]));
						writer.WriteAttributeString("Height", Number(mPageSize[1]));
						if (pageTargets[page - 1].Count > 0)
						{
							writer.WriteStartElement("PageContent.LinkTargets", XpsNamespace);
							foreach (string target in pageTargets[page - 1])
							{
								writer.WriteStartElement("LinkTarget", XpsNamespace);
								writer.WriteAttributeString("Name", target);
								writer.WriteEndElement();
							}
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}

				if (mXpsOutline.Count > 0)
				{
					XpsRelationships(zip, "Documents/1/_rels/FixedDocument.fdoc.rels",
						"http://schemas.microsoft.com/xps/2005/06/documentstructure",
						new List<string> { "/Documents/1/Structure/DocStructure.struct" });
					using (XmlWriter writer = XpsPart(zip, "Documents/1/Structure/DocStructure.struct"))
					{
						string ns = "http://schemas.microsoft.com/xps/2005/06/documentstructure";
						writer.WriteStartElement("DocumentStructure", ns);
						writer.WriteStartElement("DocumentStructure.Outline", ns);
						writer.WriteStartElement("DocumentOutline", ns);
						writer.WriteAttributeString("xml", "lang", null, "en-US");
						foreach (string[] entry in mXpsOutline)
						{
							writer.WriteStartElement("OutlineEntry", ns);
							writer.WriteAttributeString("OutlineLevel", entry[0]);
							writer.WriteAttributeString("OutlineTarget", "../FixedDocument.fdoc#" + XpsName(entry[1]));
							writer.WriteAttributeString("Description", entry[2]);
							writer.WriteEndElement();
						}
						writer.WriteEndElement();
						writer.WriteEndElement();
						writer.WriteEndElement();
					}
				}

				for (int i = 0; i < fonts.Count; i++)
				{
					using (Stream part = zip.CreateEntry("Resources/Fonts/" + i + ".ttf").Open())
					{
						byte[] data = File.ReadAllBytes(fonts[i]);
						part.Write(data, 0, data.Length);
					}
				}
				for (int i = 0; i < mXpsImages.Count; i++)
				{
					using (Stream part = zip.CreateEntry("Resources/Images/" + i + ".png").Open())
					{
						part.Write(mXpsImages[i], 0, mXpsImages[i].Length);
					}
				}
			}
		}

		private static string XpsBox(Mark mark)
		{
			return "M " + Number(mark.X) + "," + Number(mark.Y) + " H " + Number(mark.X + mark.W)
				+ " V " + Number(mark.Y + mark.H) + " H " + Number(mark.X) + " Z";
		}

		private void XpsMark(XmlWriter writer, Mark mark, int page, List<string> fonts, List<string> resources, List<string> targets)
		{
			string data = XpsBox(mark);
			switch (mark.Kind)
			{
				case "box":
				case "frame":
					writer.WriteStartElement("Path", XpsNamespace);
					writer.WriteAttributeString("Data", data);
					if (mark.Kind == "box")
					{
						writer.WriteAttributeString("Fill", "#FFD3D3D3");
					}
					else
					{
						writer.WriteAttributeString("Stroke", "#FF000000");
						writer.WriteAttributeString("StrokeThickness", "0.75");
					}
					writer.WriteEndElement();
					break;
				case "image":
					string image = "/Resources/Images/" + mark.Image + ".png";
					int[] pixels = mXpsImageSizes[mark.Image];
					writer.WriteStartElement("Path", XpsNamespace);
					writer.WriteAttributeString("Data", data);
					writer.WriteStartElement("Path.Fill", XpsNamespace);
					writer.WriteStartElement("ImageBrush", XpsNamespace);
					writer.WriteAttributeString("ImageSource", image);
					writer.WriteAttributeString("Viewbox", "0,0," + pixels[0] + "," + pixels[1]);
					writer.WriteAttributeString("ViewboxUnits", "Absolute");
					writer.WriteAttributeString("Viewport", Number(mark.X) + "," + Number(mark.Y) + "," + Number(mark.W) + "," + Number(mark.H));
					writer.WriteAttributeString("ViewportUnits", "Absolute");
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndElement();
					if (!resources.Contains(image))
					{
						resources.Add(image);
					}
					break;
				case "text":
					string text = mark.Text;
					float x = mark.X;
					if (mark.Field != null)
					{
						text = FieldText(mark.Field, page);
					}
					if (mark.PageOf != null)
					{
						int target;
						text = mTargetPages.TryGetValue(mark.PageOf, out target) ? target.ToString() : "";
						x = mark.X + mark.W - Measure(mark.Font, text, mark.Size);
					}
					if (text.Length == 0)
					{
						break;
					}
					if (!fonts.Contains(mark.Font))
					{
						fonts.Add(mark.Font);
					}
					string font = "/Resources/Fonts/" + fonts.IndexOf(mark.Font) + ".ttf";
					if (!resources.Contains(font))
					{
						resources.Add(font);
					}
					writer.WriteStartElement("Glyphs", XpsNamespace);
					if (mark.Name != null)
					{
						writer.WriteAttributeString("Name", XpsName(mark.Name));
						targets.Add(XpsName(mark.Name));
					}
					writer.WriteAttributeString("Fill", "#FF" + mark.Color.ToString("X6"));
					writer.WriteAttributeString("FontUri", font);
					writer.WriteAttributeString("FontRenderingEmSize", Number(mark.Size));
					writer.WriteAttributeString("OriginX", Number(x));
					writer.WriteAttributeString("OriginY", Number(mark.Y));
					writer.WriteAttributeString("UnicodeString", text.StartsWith("{") ? "{}" + text : text);
					writer.WriteEndElement();

					// A link is a clear box over the text.
					string uri = null;
					if (mark.Link != null && mTargets.Contains(mark.Link))
					{
						uri = "../FixedDocument.fdoc#" + XpsName(mark.Link);
					}
					else if (mark.Url != null && Uri.IsWellFormedUriString(mark.Url, UriKind.Absolute))
					{
						uri = mark.Url;
					}
					if (uri != null)
					{
						Mark box = new Mark();
						box.X = x;
						box.Y = mark.Y - mark.Size;
						box.W = Measure(mark.Font, text.TrimEnd(' '), mark.Size);
						box.H = mark.Size * 1.25f;
						writer.WriteStartElement("Path", XpsNamespace);
						writer.WriteAttributeString("Data", XpsBox(box));
						writer.WriteAttributeString("Fill", "#00FFFFFF");
						writer.WriteAttributeString("FixedPage.NavigateUri", uri);
						writer.WriteEndElement();
					}
					break;
			}
		}
	}
}
