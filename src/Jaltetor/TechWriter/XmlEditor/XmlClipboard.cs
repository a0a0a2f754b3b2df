using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Reads the clipboard as DocBook for PasteAndScrub.
	/// </summary>
	internal static class XmlClipboard
	{
		private const string DocBookNamespace = "http://docbook.org/ns/docbook";
		private const string XLinkNamespace = "http://www.w3.org/1999/xlink";

		/// <summary>
		/// Returns a "fragment" element, with the d and a prefixes declared, holding one para per
		/// non-empty line of the clipboard text. It is not DocBook itself, so the import transform
		/// gives its content as HTML to paste rather than as a whole document.
		/// </summary>
		public static string FromClipboard()
		{
			string text = Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;

			StringWriter sw = new StringWriter();
			XmlTextWriter xtw = new XmlTextWriter(sw);
			xtw.WriteStartElement("fragment");
			xtw.WriteAttributeString("xmlns", "d", null, DocBookNamespace);
			xtw.WriteAttributeString("xmlns", "a", null, XLinkNamespace);
			foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				xtw.WriteElementString("d", "para", DocBookNamespace, line);
			}
			xtw.WriteEndElement();
			xtw.Close();
			return sw.ToString();
		}
	}
}
