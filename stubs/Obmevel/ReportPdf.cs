// Stand-in for the Obmevel report renderer: the PDF writer of Report (see Report.cs), through
// iTextSharp.LGPLv2.Core.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;

namespace Obmevel.Report
{
	public partial class Report
	{
		private PdfWriter mPdfWriter;
		private Dictionary<string, BaseFont> mBaseFonts = new Dictionary<string, BaseFont>();
		private Dictionary<string, int> mFoundPages;
		private PdfOutline[] mOutlines;
		private Image mWatermark;

		// The first pass finds the page of every heading and the page count, which the table of
		// contents, the index and the page-count field show in the second.
		private void PublishPdf(string path)
		{
			mPageCount = 0;
			mTargetPages = new Dictionary<string, int>();
			WritePdf(new MemoryStream());
			using (FileStream stream = new FileStream(path, FileMode.Create))
			{
				WritePdf(stream);
			}
		}

		private void WritePdf(Stream stream)
		{
			float[] size = PageSize();
			float width = size[0] - 2 * Margin;
			Document doc = new Document(new Rectangle(size[0], size[1]), Margin, Margin, Margin, Margin);
			mPdfWriter = PdfWriter.GetInstance(doc, stream);
			mPdfWriter.StrictImageSequence = true;
			mPdfWriter.PageEvent = new PdfEvents(this);
			mFoundPages = new Dictionary<string, int>();
			mOutlines = new PdfOutline[10];
			mCoverPages = 0;
			string watermark = mRoot.GetAttribute("watermark");
			mWatermark = File.Exists(watermark) ? Image.GetInstance(File.ReadAllBytes(watermark)) : null;
			doc.Open();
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
							AddAll(doc, PdfBlocks(e, width));
							mCoverPages = mPdfWriter.PageNumber;
						}
						break;
					case "pagebreak":
						doc.NewPage();
						break;
					case "heading":
						AddPdfHeading(doc, e);
						break;
					case "toc":
						foreach (XmlElement entry in Elements(e))
						{
							int level;
							int.TryParse(entry.GetAttribute("level"), out level);
							doc.Add(PdfEntry(entry, (level - 1) * 12));
						}
						break;
					case "index":
						foreach (XmlElement group in Elements(e))
						{
							doc.Add(PdfParagraph(group.GetAttribute("title"), GetStyle(group.GetAttribute("style"))));
							foreach (XmlElement entry in Elements(group))
							{
								doc.Add(PdfEntry(entry, 12));
							}
						}
						break;
					default:
						AddAll(doc, PdfBlock(e, width));
						break;
				}
			}
			doc.Close();
			mTargetPages = mFoundPages;
		}

		private static void AddAll(Document doc, List<IElement> elements)
		{
			foreach (IElement element in elements)
			{
				doc.Add(element);
			}
		}

		private void AddPdfHeading(Document doc, XmlElement e)
		{
			string id = e.GetAttribute("id");
			Style style = GetStyle(e.GetAttribute("style"));
			Paragraph paragraph = PdfParagraph("", style);
			paragraph.SpacingAfter = style.Size * 0.75f;
			Chunk chunk = new Chunk(e.InnerText, PdfFont(style, false, false, style.Size));
			chunk.SetLocalDestination(id);
			chunk.SetGenericTag(id);
			paragraph.Add(chunk);
			doc.Add(paragraph);

			if (e.HasAttribute("bookmark"))
			{
				int level;
				int.TryParse(e.GetAttribute("level"), out level);
				level = System.Math.Max(1, System.Math.Min(level, mOutlines.Length - 1));
				PdfOutline parent = mOutlines[level - 1] ?? mPdfWriter.DirectContent.RootOutline;
				if (level == 1)
				{
					parent = mPdfWriter.DirectContent.RootOutline;
				}
				mOutlines[level] = new PdfOutline(parent, PdfAction.GotoLocalPage(id, false), e.GetAttribute("bookmark"), level < 2);
				for (int i = level + 1; i < mOutlines.Length; i++)
				{
					mOutlines[i] = null;
				}
				mPdfWriter.ViewerPreferences = PdfWriter.PageModeUseOutlines;
			}
		}

		// A table of contents or index line: the text, a dotted leader and the target's page.
		private Paragraph PdfEntry(XmlElement entry, float indent)
		{
			Style style = GetStyle(entry.GetAttribute("style"));
			Style pageStyle = entry.HasAttribute("pageStyle") ? GetStyle(entry.GetAttribute("pageStyle")) : style;
			string target = entry.GetAttribute("target");
			int page;
			mTargetPages.TryGetValue(target, out page);
			Paragraph paragraph = PdfParagraph("", style);
			paragraph.SpacingAfter = style.Size * 0.25f;
			paragraph.IndentationLeft = indent;
			Chunk text = new Chunk(entry.InnerText, PdfFont(style, false, false, style.Size));
			if (mTargets.Contains(target))
			{
				text.SetLocalGoto(target);
			}
			paragraph.Add(text);
			paragraph.Add(new Chunk(new DottedLineSeparator()));
			paragraph.Add(new Chunk(page.ToString(), PdfFont(pageStyle, false, false, pageStyle.Size)));
			return paragraph;
		}

		private List<IElement> PdfBlocks(XmlElement parent, float width)
		{
			List<IElement> list = new List<IElement>();
			foreach (XmlElement e in Elements(parent))
			{
				list.AddRange(PdfBlock(e, width));
			}
			return list;
		}

		private List<IElement> PdfBlock(XmlElement e, float width)
		{
			List<IElement> list = new List<IElement>();
			switch (e.LocalName)
			{
				case "para":
					list.Add(PdfPara(e));
					break;
				case "list":
					list.Add(PdfList(e, width));
					break;
				case "table":
					list.Add(PdfTable(e, width));
					break;
				case "image":
					string src = e.GetAttribute("src");
					if (File.Exists(src))
					{
						Image image = Image.GetInstance(File.ReadAllBytes(src));
						float[] size = ImageSize(e, image.Width, image.Height, width);
						image.ScaleAbsolute(size[0], size[1]);
						image.Alignment = PdfAlign(e.GetAttribute("align"));
						list.Add(image);
					}
					break;
				case "space":
					Paragraph space = new Paragraph(" ");
					space.SpacingAfter = Length(e.GetAttribute("height"));
					list.Add(space);
					break;
			}
			return list;
		}

		private static int PdfAlign(string align)
		{
			switch (align)
			{
				case "center":
					return Element.ALIGN_CENTER;
				case "right":
					return Element.ALIGN_RIGHT;
			}
			return Element.ALIGN_LEFT;
		}

		private BaseFont PdfBaseFont(string file)
		{
			BaseFont font;
			if (!mBaseFonts.TryGetValue(file, out font))
			{
				font = BaseFont.CreateFont(file, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
				mBaseFonts[file] = font;
			}
			return font;
		}

		private Font PdfFont(Style style, bool bold, bool italic, float size)
		{
			BaseFont font = PdfBaseFont(FontFile(style.Family, style.Bold || bold, style.Italic || italic));
			return new Font(font, size, Font.NORMAL, new BaseColor(style.Color >> 16 & 255, style.Color >> 8 & 255, style.Color & 255));
		}

		private Paragraph PdfParagraph(string text, Style style)
		{
			Paragraph paragraph = new Paragraph(text, PdfFont(style, false, false, style.Size));
			paragraph.SetLeading(0, 1.25f);
			paragraph.SpacingAfter = style.Size * 0.5f;
			return paragraph;
		}

		private Paragraph PdfPara(XmlElement e)
		{
			Style style = GetStyle(e.GetAttribute("style"));
			Paragraph paragraph = PdfParagraph("", style);
			paragraph.Alignment = PdfAlign(e.GetAttribute("align"));
			foreach (Run run in Runs(e, e.GetAttribute("preserve") == "true"))
			{
				paragraph.Add(PdfChunk(run, style, 0));
			}
			if (paragraph.Count == 0)
			{
				paragraph.Add(new Chunk(" ", PdfFont(style, false, false, style.Size)));
			}
			return paragraph;
		}

		private Chunk PdfChunk(Run run, Style style, int page)
		{
			string text = run.Field == null ? run.Text : FieldText(run.Field, page);
			Chunk chunk = new Chunk(text, PdfFont(style, run.Bold, run.Italic, run.Rise == 0 ? style.Size : style.Size * 0.7f));
			if (run.Rise != 0)
			{
				chunk.SetTextRise(run.Rise * style.Size * 0.33f);
			}
			if (run.Target != null && mTargets.Contains(run.Target))
			{
				chunk.SetLocalGoto(run.Target);
			}
			else if (run.Url != null)
			{
				chunk.SetAnchor(run.Url);
			}
			return chunk;
		}

		// A list is a borderless two-column table: the label, then the item's blocks.
		private PdfPTable PdfList(XmlElement e, float width)
		{
			PdfPTable table = new PdfPTable(2);
			table.SetTotalWidth(new float[] { ListIndent, width - ListIndent });
			table.LockedWidth = true;
			table.HorizontalAlignment = Element.ALIGN_LEFT;
			table.SplitLate = false;
			int number = ListStart(e);
			foreach (XmlElement item in Elements(e))
			{
				XmlElement first = (XmlElement)item.SelectSingleNode("para");
				Style style = GetStyle(first == null ? "Normal" : first.GetAttribute("style"));
				PdfPCell label = new PdfPCell();
				label.AddElement(PdfParagraph(ListLabel(e.GetAttribute("type"), number++), style));
				PdfPCell body = new PdfPCell();
				foreach (IElement element in PdfBlocks(item, width - ListIndent))
				{
					body.AddElement(element);
				}
				foreach (PdfPCell cell in new PdfPCell[] { label, body })
				{
					cell.Border = Rectangle.NO_BORDER;
					cell.Padding = 0;
					table.AddCell(cell);
				}
			}
			return table;
		}

		private PdfPTable PdfTable(XmlElement e, float width)
		{
			List<XmlElement> rows = Elements(e);
			int columns = ColumnCount(rows);
			float[] widths = ColumnWidths(e, columns, width);
			PdfPTable table = new PdfPTable(columns);
			table.SetTotalWidth(widths);
			table.LockedWidth = true;
			table.HorizontalAlignment = Element.ALIGN_LEFT;
			table.SpacingAfter = 6;
			table.SplitLate = mRoot.GetAttribute("keepRowsSolid") == "true";
			bool borders = e.GetAttribute("borders") == "true";
			int headers = 0;
			for (int r = 0; r < rows.Count; r++)
			{
				bool header = rows[r].GetAttribute("header") == "true";
				if (header && headers == r)
				{
					headers++;
				}
				List<XmlElement> cells = Elements(rows[r]);
				for (int i = 0; i < columns; i++)
				{
					PdfPCell cell = new PdfPCell();
					cell.Border = borders ? Rectangle.BOX : Rectangle.NO_BORDER;
					cell.Padding = CellPadding;
					if (header)
					{
						cell.BackgroundColor = BaseColor.LightGray;
					}
					if (i < cells.Count)
					{
						float indent = Length(cells[i].GetAttribute("indent") + "pt");
						cell.PaddingLeft = CellPadding + indent;
						foreach (IElement element in PdfBlocks(cells[i], widths[i] - 2 * CellPadding - indent))
						{
							cell.AddElement(element);
						}
					}
					table.AddCell(cell);
				}
			}
			if (mRoot.GetAttribute("repeatHeaders") == "true")
			{
				table.HeaderRows = headers;
			}
			return table;
		}

		// ******** Page events ********

		private void PdfPageEnd(PdfWriter writer, Document doc)
		{
			Rectangle page = doc.PageSize;
			if (mWatermark != null)
			{
				mWatermark.ScaleToFit(page.Width * 0.7f, page.Height * 0.7f);
				mWatermark.SetAbsolutePosition((page.Width - mWatermark.ScaledWidth) / 2, (page.Height - mWatermark.ScaledHeight) / 2);
				writer.DirectContentUnder.AddImage(mWatermark);
			}
			mPageCount = System.Math.Max(mPageCount, writer.PageNumber);
			if (writer.PageNumber <= mCoverPages)
			{
				return;
			}
			PdfBand("header", "Header", page.Height - Margin * 2 / 3, page.Width, writer);
			PdfBand("footer", "Footer", Margin / 2, page.Width, writer);
		}

		private void PdfBand(string name, string styleName, float y, float pageWidth, PdfWriter writer)
		{
			XmlElement band = (XmlElement)mRoot.SelectSingleNode(name);
			if (band == null)
			{
				return;
			}
			Style style = GetStyle(styleName);
			string[] slots = { "left", "center", "right" };
			float[] x = { Margin, pageWidth / 2, pageWidth - Margin };
			int[] align = { Element.ALIGN_LEFT, Element.ALIGN_CENTER, Element.ALIGN_RIGHT };
			for (int i = 0; i < slots.Length; i++)
			{
				XmlElement slot = (XmlElement)band.SelectSingleNode(slots[i]);
				if (slot == null)
				{
					continue;
				}
				Phrase phrase = new Phrase();
				foreach (Run run in Runs(slot, false))
				{
					run.Text = run.Text.Replace("\n", " ");
					phrase.Add(PdfChunk(run, style, writer.PageNumber));
				}
				ColumnText.ShowTextAligned(writer.DirectContent, align[i], phrase, x[i], y, 0);
			}
		}

		private class PdfEvents : PdfPageEventHelper
		{
			private Report mReport;

			public PdfEvents(Report report)
			{
				mReport = report;
			}

			public override void OnEndPage(PdfWriter writer, Document document)
			{
				mReport.PdfPageEnd(writer, document);
			}

			public override void OnGenericTag(PdfWriter writer, Document document, Rectangle rect, string text)
			{
				if (!mReport.mFoundPages.ContainsKey(text))
				{
					mReport.mFoundPages[text] = writer.PageNumber;
				}
			}
		}
	}
}
