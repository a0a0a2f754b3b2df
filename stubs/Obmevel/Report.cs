// Stand-in for the Obmevel report renderer (Obmevel.Report.Report and FileFormat), which cannot
// be had here. PdfOutput and XpsOutput run Common/GeneratePdf.xslt to write a report definition,
// then call Load and Publish. Publish writes PDF through iTextSharp.LGPLv2.Core (ReportPdf.cs) or
// a plain XPS package of its own (ReportXps.cs). Text is set in the DejaVu fonts
// (/usr/share/fonts/truetype/dejavu, Debian package fonts-dejavu-core): a style's font-family
// only chooses between the sans, serif and monospaced faces.
//
// The report definition (made for this stand-in; GeneratePdf.xslt writes it):
//   report [@title @pageSize @orientation @repeatHeaders @keepRowsSolid @watermark]
//     style [@name @font-family @font-style @font-weight @font-size @color]    one per style
//     header, footer: left, center, right holding runs (the cover pages get none)
//     cover: blocks on the first page
//     pagebreak                             a new page unless the page is still empty
//     heading [@style @level @id @bookmark] runs; a link target, a bookmark at @level
//     toc: entry [@level @style @target]   the text, then the page of the target
//     index: group [@title @style] / entry [@style @pageStyle @target]
//     blocks:
//       para [@style @align @preserve]      runs; preserve keeps spaces and line ends
//       list [@type bullet|dash|none|1|a|A|i|I @start] / item: blocks
//       table [@widths (percentages) @borders] / row [@header] / cell [@align @indent]: blocks
//       image [@src @width @height @align]  lengths in pt, px, in, cm or mm
//       space [@height]
//   runs: text, b, i, sub, sup, br, link [@target | @url], field [@name] (page-number, page-count,
//     short-date, long-date, short-time, long-time)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Obmevel.Report
{
	public enum FileFormat
	{
		PDF,
		XPS
	}

	public partial class Report
	{
		private const string FontFolder = "/usr/share/fonts/truetype/dejavu";
		private const float Margin = 54;
		private const float ListIndent = 18;
		private const float CellPadding = 3;

		private XmlElement mRoot;
		private Dictionary<string, Style> mStyles = new Dictionary<string, Style>();
		private HashSet<string> mTargets;
		private Dictionary<string, int> mTargetPages = new Dictionary<string, int>();
		private int mPageCount;
		private int mCoverPages;
		private DateTime mNow;

		public void Load(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.Load(path);
			mRoot = doc.DocumentElement;
			mStyles.Clear();
		}

		public void Publish(string path, FileFormat format)
		{
			mNow = DateTime.Now;
			mTargets = new HashSet<string>();
			foreach (XmlElement heading in mRoot.SelectNodes("heading[@id]"))
			{
				mTargets.Add(heading.GetAttribute("id"));
			}

			if (format == FileFormat.PDF)
			{
				PublishPdf(path);
			}
			else
			{
				PublishXps(path);
			}
		}

		// ******** Styles and fonts ********

		private class Style
		{
			public string Family = "";
			public float Size = 10;
			public bool Bold;
			public bool Italic;
			public int Color;
		}

		// A style by name; an unknown name gives Normal, and a missing Normal 10pt black sans.
		private Style GetStyle(string name)
		{
			Style style;
			if (mStyles.TryGetValue(name, out style))
			{
				return style;
			}
			style = new Style();
			XmlElement e = (XmlElement)mRoot.SelectSingleNode("style[@name='" + name + "']");
			if (e == null && name != "Normal")
			{
				style = GetStyle("Normal");
			}
			else if (e != null)
			{
				style.Family = e.GetAttribute("font-family");
				if (Length(e.GetAttribute("font-size")) > 0)
				{
					style.Size = Length(e.GetAttribute("font-size"));
				}
				style.Bold = e.GetAttribute("font-weight") == "bold";
				style.Italic = e.GetAttribute("font-style") == "italic";
				style.Color = ParseColor(e.GetAttribute("color"));
			}
			mStyles[name] = style;
			return style;
		}

		private static string FontFile(string family, bool bold, bool italic)
		{
			family = family.ToLowerInvariant();
			string name = "DejaVuSans";
			string slant = "Oblique";
			if (family.Contains("courier") || family.Contains("mono") || family.Contains("consol"))
			{
				name = "DejaVuSansMono";
			}
			else if (family.Contains("times") || family.Contains("georgia") || (family.Contains("serif") && !family.Contains("sans")))
			{
				name = "DejaVuSerif";
				slant = "Italic";
			}
			string face = (bold ? "Bold" : "") + (italic ? slant : "");
			string file = Path.Combine(FontFolder, name + (face.Length > 0 ? "-" + face : "") + ".ttf");
			if (!File.Exists(file))
			{
				throw new FileNotFoundException("The report font was not found (install the package fonts-dejavu-core).", file);
			}
			return file;
		}

		private static int ParseColor(string value)
		{
			if (value.Length == 0)
			{
				return 0;
			}
			if (value.StartsWith("#"))
			{
				return Convert.ToInt32(value.Substring(1), 16);
			}
			return System.Drawing.Color.FromName(value).ToArgb() & 0xFFFFFF;
		}

		// A length in points; a bare number counts as pixels (96 to the inch). 0 when unknown.
		private static float Length(string value)
		{
			Match m = Regex.Match(value.Trim(), "^([0-9]*\\.?[0-9]+)\\s*([a-z%]*)$");
			if (!m.Success)
			{
				return 0;
			}
			float n = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			switch (m.Groups[2].Value)
			{
				case "pt":
					return n;
				case "":
				case "px":
					return n * 0.75f;
				case "in":
					return n * 72;
				case "cm":
					return n * 72 / 2.54f;
				case "mm":
					return n * 72 / 25.4f;
				case "pc":
					return n * 12;
			}
			return 0;
		}

		// Width and height of the page in points.
		private float[] PageSize()
		{
			float[] size;
			switch (mRoot.GetAttribute("pageSize"))
			{
				case "Legal":
					size = new float[] { 612, 1008 };
					break;
				case "Executive":
					size = new float[] { 522, 756 };
					break;
				case "A3":
					size = new float[] { 842, 1190 };
					break;
				case "A4":
					size = new float[] { 595, 842 };
					break;
				case "A5":
					size = new float[] { 420, 595 };
					break;
				default:
					size = new float[] { 612, 792 };
					break;
			}
			if (mRoot.GetAttribute("orientation") != "Portrait")
			{
				size = new float[] { size[1], size[0] };
			}
			return size;
		}

		// ******** Runs ********

		private class Run
		{
			public string Text = "";
			public bool Bold;
			public bool Italic;
			public int Rise;
			public string Target;
			public string Url;
			public string Field;

			public Run Copy()
			{
				return (Run)MemberwiseClone();
			}
		}

		// The runs of a paragraph. Unless preserve is set, white space is collapsed as in HTML.
		private List<Run> Runs(XmlElement e, bool preserve)
		{
			List<Run> runs = new List<Run>();
			AddRuns(e, new Run(), runs, preserve);
			if (runs.Count > 0 && !preserve && runs[runs.Count - 1].Text.EndsWith(" "))
			{
				Run last = runs[runs.Count - 1];
				last.Text = last.Text.TrimEnd(' ');
			}
			return runs;
		}

		private void AddRuns(XmlNode parent, Run format, List<Run> runs, bool preserve)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				Run run = format.Copy();
				XmlElement e = node as XmlElement;
				if (e == null)
				{
					if (!(node is XmlCharacterData) || node is XmlComment)
					{
						continue;
					}
					run.Text = node.Value;
					if (preserve)
					{
						// Spaces that start a line become no-break spaces, which line breaking keeps.
						run.Text = Regex.Replace(run.Text.Replace("\t", "    "), "(?m)^ +", m => new string('\u00A0', m.Length));
					}
					else
					{
						run.Text = Regex.Replace(run.Text, "\\s+", " ");
						string before = runs.Count > 0 ? runs[runs.Count - 1].Text : "";
						if (run.Text.StartsWith(" ") && (runs.Count == 0 || before.EndsWith(" ") || before.EndsWith("\n")))
						{
							run.Text = run.Text.Substring(1);
						}
					}
					if (run.Text.Length > 0)
					{
						runs.Add(run);
					}
					continue;
				}
				switch (e.LocalName)
				{
					case "b":
						run.Bold = true;
						break;
					case "i":
						run.Italic = true;
						break;
					case "sub":
						run.Rise = -1;
						break;
					case "sup":
						run.Rise = 1;
						break;
					case "link":
						if (e.HasAttribute("target"))
						{
							run.Target = e.GetAttribute("target");
						}
						if (e.HasAttribute("url"))
						{
							run.Url = e.GetAttribute("url");
						}
						break;
					case "br":
						run.Text = "\n";
						runs.Add(run);
						continue;
					case "field":
						run.Field = e.GetAttribute("name");
						run.Text = FieldText(run.Field, 0);
						runs.Add(run);
						continue;
				}
				AddRuns(e, run, runs, preserve);
			}
		}

		private string FieldText(string name, int page)
		{
			switch (name)
			{
				case "page-number":
					return page.ToString();
				case "page-count":
					return mPageCount.ToString();
				case "short-date":
					return mNow.ToShortDateString();
				case "long-date":
					return mNow.ToLongDateString();
				case "short-time":
					return mNow.ToShortTimeString();
				case "long-time":
					return mNow.ToLongTimeString();
			}
			return "";
		}

		// ******** Shared layout helpers ********

		private static List<XmlElement> Elements(XmlElement parent)
		{
			List<XmlElement> list = new List<XmlElement>();
			foreach (XmlNode node in parent.ChildNodes)
			{
				if (node is XmlElement)
				{
					list.Add((XmlElement)node);
				}
			}
			return list;
		}

		private static string ListLabel(string type, int number)
		{
			switch (type)
			{
				case "bullet":
					return "\u2022";
				case "dash":
					return "\u2013";
				case "none":
					return "";
				case "a":
				case "A":
					string letter = ((char)('a' + (number - 1) % 26)).ToString();
					return (type == "A" ? letter.ToUpperInvariant() : letter) + ".";
				case "i":
				case "I":
					string roman = Roman(number);
					return (type == "i" ? roman.ToLowerInvariant() : roman) + ".";
			}
			return number + ".";
		}

		private static string Roman(int number)
		{
			string[] letters = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
			int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			string text = "";
			for (int i = 0; i < values.Length; i++)
			{
				while (number >= values[i])
				{
					text += letters[i];
					number -= values[i];
				}
			}
			return text;
		}

		private static int ListStart(XmlElement list)
		{
			int start;
			return int.TryParse(list.GetAttribute("start"), out start) ? start : 1;
		}

		// Column widths in points from the table's percentages; equal widths when they do not fit.
		private static float[] ColumnWidths(XmlElement table, int columns, float width)
		{
			float[] widths = new float[columns];
			string[] parts = table.GetAttribute("widths").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float total = 0;
			for (int i = 0; i < columns && parts.Length == columns; i++)
			{
				float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out widths[i]);
				total += widths[i];
			}
			for (int i = 0; i < columns; i++)
			{
				widths[i] = total > 0 ? widths[i] * width / total : width / columns;
			}
			return widths;
		}

		private static int ColumnCount(List<XmlElement> rows)
		{
			int columns = 1;
			foreach (XmlElement row in rows)
			{
				columns = Math.Max(columns, Elements(row).Count);
			}
			return columns;
		}

		// The size an image is shown at, in points: the given width and height, or its pixels at 96
		// to the inch, scaled down to the available width.
		private static float[] ImageSize(XmlElement e, float pixelWidth, float pixelHeight, float available)
		{
			float w = Length(e.GetAttribute("width"));
			float h = Length(e.GetAttribute("height"));
			if (w == 0 && h == 0)
			{
				w = pixelWidth * 0.75f;
				h = pixelHeight * 0.75f;
			}
			else if (w == 0)
			{
				w = h * pixelWidth / pixelHeight;
			}
			else if (h == 0)
			{
				h = w * pixelHeight / pixelWidth;
			}
			if (w > available)
			{
				h = h * available / w;
				w = available;
			}
			return new float[] { w, h };
		}
	}
}
