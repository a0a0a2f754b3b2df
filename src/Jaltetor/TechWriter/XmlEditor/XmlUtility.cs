using System;
using System.IO;
using mshtml;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Loads HTML into the editor's document. The document parses what is written to it and is
	/// complete on close, when it tells its property sinks the ready state changed.
	/// </summary>
	internal static class XmlUtility
	{
		/// <summary>
		/// The string is handed to the document as text, so no stream encoding (ANSI or Unicode)
		/// has to be chosen; the loading is synchronous.
		/// </summary>
		public static void LoadDocument(ref HTMLDocument document, string html, bool alwaysAnsi, bool asynchronous)
		{
			IHTMLDocument2 doc = (IHTMLDocument2)document;
			doc.write(html);
			doc.close();
		}

		/// <summary>
		/// about:blank gives an empty document; any other address is read as a local file.
		/// </summary>
		public static void LoadUrl(ref HTMLDocument document, string url, bool asynchronous)
		{
			string html = string.Empty;
			if (!url.Equals("about:blank", StringComparison.OrdinalIgnoreCase))
			{
				html = File.ReadAllText(new Uri(url).LocalPath);
			}
			LoadDocument(ref document, html, false, asynchronous);
		}
	}
}
