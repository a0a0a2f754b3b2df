using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// Writes the DocBook of a publication: the topics of each source (by a derived class), and
	/// the ids, links, table cells and descriptions they are made of.
	/// </summary>
	public abstract class Content
	{
		#region fields

		private const string DocBookNamespace = "http://docbook.org/ns/docbook";

		private string mName;

		private string mTitle;

		private ISettings mSettings;

		private string mImageFolder;

		private bool mAutonumberTopics;

		/// <summary>
		/// The ids of the topics written so far, and the ids linked to so far.
		/// </summary>
		private Dictionary<string, string> mDefinedIds = new Dictionary<string, string>();

		private Dictionary<string, string> mReferencedIds = new Dictionary<string, string>();

		#endregion

		#region properties

		public string Name {
			get { return mName; }
			set { mName = value; }
		}

		public string Title {
			get { return mTitle; }
			set { mTitle = value; }
		}

		/// <summary>
		/// Gets or sets the project whose sources are mapped.
		/// </summary>
		public ISettings Settings {
			get { return mSettings; }
			set { mSettings = value; }
		}

		/// <summary>
		/// Gets or sets the folder that images used by descriptions are copied into.
		/// </summary>
		public string ImageFolder {
			get { return mImageFolder; }
			set { mImageFolder = value; }
		}

		public bool AutonumberTopics {
			get { return mAutonumberTopics; }
			set { mAutonumberTopics = value; }
		}

		/// <summary>
		/// Gets or sets the language text used for headings and labels.
		/// </summary>
		public abstract SortedDictionary<string, string> TextMap { get; set; }

		/// <summary>
		/// Gets or sets the name of the source to be generated.
		/// </summary>
		public abstract string Source { get; set; }

		#endregion

		#region abstract methods

		/// <summary>
		/// Writes the topics of the source named by Source.
		/// </summary>
		public abstract void Map(List<Source> sources, XmlWriter writer);

		/// <summary>
		/// Makes the XML id of an item from its name and item type.
		/// </summary>
		public abstract string GenerateItemId(string itemName, string itemType);

		#endregion

		#region ids and references

		/// <summary>
		/// Returns the id of a topic that is written, and records it as defined.
		/// </summary>
		public string GenerateId(string itemName, string itemType) {
			string id = GenerateItemId(itemName, itemType);
			mDefinedIds[id] = id;
			return id;
		}

		/// <summary>
		/// Returns the id of a topic that is linked to, and records it as referenced.
		/// </summary>
		public string GenerateIdRef(string itemName, string itemType) {
			string id = GenerateItemId(itemName, itemType);
			mReferencedIds[id] = id;
			return id;
		}

		/// <summary>
		/// Checks, once every source is written, that each link goes to a topic that was written.
		/// </summary>
		/// <exception cref="ApplicationException">A link goes to a topic that is not in the document.</exception>
		public void VerifyReferences() {
			List<string> missing = new List<string>();
			foreach (string id in mReferencedIds.Keys) {
				if (!mDefinedIds.ContainsKey(id)) {
					missing.Add(id);
				}
			}
			if (missing.Count > 0) {
				throw new ApplicationException("The document links to topics it does not contain: " + string.Join(", ", missing.ToArray()));
			}
		}

		#endregion

		#region descriptions

		/// <summary>
		/// Writes the nodes of a description. Images it uses are copied into ImageFolder, and
		/// links to items (topic references such as "Elements.Shop#Order") become links to the
		/// items' topics.
		/// </summary>
		public void WriteDescription(XmlWriter writer, DocBookFragment fragment) {
			if (fragment == null) {
				return;
			}
			foreach (XmlNode node in fragment.Nodes) {
				XmlNode copy = node.CloneNode(true);
				if (copy.NodeType == XmlNodeType.Element) {
					MapImages(copy);
					MapLinks(copy);
				}
				copy.WriteTo(writer);
			}
		}

		/// <summary>
		/// Writes plain text as a paragraph.
		/// </summary>
		public void WriteDescription(XmlWriter writer, string text) {
			writer.WriteElementString("para", text);
		}

		public void WriteDescriptionCell(XmlWriter writer, DocBookFragment fragment) {
			writer.WriteStartElement("td");
			WriteDescription(writer, fragment);
			writer.WriteEndElement();
		}

		private void MapImages(XmlNode node) {
			foreach (XmlAttribute fileRef in node.SelectNodes("descendant-or-self::*[local-name() = 'imagedata']/@fileref")) {
				ImageFile file = mSettings == null || mSettings.ImageCache == null ? null : mSettings.ImageCache.GetImageFile(fileRef.Value);
				if (file != null && mImageFolder != null) {
					string target = Path.Combine(mImageFolder, file.Id);
					if (!File.Exists(target)) {
						File.Copy(mSettings.ImageCache.GetImagePath(fileRef.Value), target);
					}
					fileRef.Value = file.Id;
				}
			}
		}

		private void MapLinks(XmlNode node) {
			foreach (XmlAttribute linkEnd in node.SelectNodes("descendant-or-self::*[local-name() = 'link']/@linkend")) {
				int pos = linkEnd.Value.IndexOf('.');
				if (pos > 0) {
					string itemType = linkEnd.Value.Substring(0, pos).Replace('+', ' ');
					string itemName = linkEnd.Value.Substring(pos + 1).Replace('+', ' ').Replace('#', '-');
					try {
						linkEnd.Value = GenerateItemId(itemName, itemType);
					}
					catch (InvalidOperationException) {
						// Not a topic reference of this content: the link stays as it is.
					}
				}
			}
		}

		/// <summary>
		/// Tidies the text of a description read from a source: line ends become "\n", each line
		/// is trimmed and runs of blank lines become one.
		/// </summary>
		public static string NormalizeDescription(string description) {
			if (description == null) {
				return null;
			}
			string[] lines = description.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				lines[i] = lines[i].Trim();
			}
			return Regex.Replace(string.Join("\n", lines), "\n{3,}", "\n\n").Trim();
		}

		/// <summary>
		/// The default title of an item, for example "Order element" for "Order" in "Elements".
		/// </summary>
		public static string FormatItemTitle(string itemType, string name) {
			string kind = itemType.ToLower();
			if (kind.EndsWith("s")) {
				kind = kind.Substring(0, kind.Length - 1);
			}
			return name + " " + kind;
		}

		#endregion

		#region table cells and links

		public static void WriteColumnWidthElement(XmlWriter writer, string width) {
			writer.WriteStartElement("col");
			writer.WriteAttributeString("width", width);
			writer.WriteEndElement();
		}

		public static void WriteColumnHeadingElement(XmlWriter writer, string text) {
			writer.WriteElementString("th", text);
		}

		public static void WriteLinkCell(XmlWriter writer, string text, string linkend) {
			writer.WriteStartElement("td");
			WriteLinkElement(writer, text, linkend);
			writer.WriteEndElement();
		}

		public static void WritePlainCell(XmlWriter writer, string text) {
			writer.WriteElementString("td", text);
		}

		public static void WriteErrorCell(XmlWriter writer, string text) {
			writer.WriteStartElement("td");
			writer.WriteElementString("errortext", text);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the picture of a compositor (Sequence, Choice or All): the screen image, the
		/// print image and the name as its text.
		/// </summary>
		public static void WriteImageCell(XmlWriter writer, string name) {
			writer.WriteStartElement("td");
			writer.WriteStartElement("mediaobject");
			writer.WriteStartElement("imageobject");
			writer.WriteStartElement("imagedata");
			writer.WriteAttributeString("fileref", name + "Screen.gif");
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("imageobject");
			writer.WriteStartElement("imagedata");
			writer.WriteAttributeString("fileref", name + "Print.png");
			writer.WriteAttributeString("role", "print");
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("textobject");
			writer.WriteElementString("phrase", name);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		public static void WriteLinkElement(XmlWriter writer, string text, string linkend) {
			writer.WriteStartElement("link");
			writer.WriteAttributeString("linkend", linkend);
			writer.WriteString(text);
			writer.WriteEndElement();
		}

		public static void WriteLinkMember(XmlWriter writer, string text, string linkend) {
			writer.WriteStartElement("member");
			WriteLinkElement(writer, text, linkend);
			writer.WriteEndElement();
		}

		public static void WriteProgramListing(XmlWriter writer, string text) {
			writer.WriteElementString("programlisting", text);
		}

		/// <summary>
		/// The markup of a link, for writing raw: the text is encoded here.
		/// </summary>
		public static string FormatLinkElement(string text, string linkend) {
			return "<link linkend=\"" + XmlEncode(linkend) + "\">" + XmlEncode(text) + "</link>";
		}

		public static string XmlEncode(string text) {
			if (text == null) {
				return string.Empty;
			}
			StringBuilder result = new StringBuilder(text);
			result.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
			return result.ToString();
		}

		#endregion

		#region text maps

		/// <summary>
		/// Reads a text map: a TextMap element holding Text elements, each with a key attribute
		/// and the text as content.
		/// </summary>
		public static SortedDictionary<string, string> LoadTextMap(Stream stream) {
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(stream);
			return ReadTextMap(document);
		}

		/// <summary>
		/// Returns the map with the texts of the custom file in place of its own. A null or empty
		/// file name returns the map unchanged.
		/// </summary>
		/// <exception cref="ApplicationException">The file is not a text map.</exception>
		public static SortedDictionary<string, string> LoadCustomTextMap(SortedDictionary<string, string> map, string customFile) {
			if (customFile == null || customFile.Trim().Length == 0) {
				return map;
			}
			SortedDictionary<string, string> custom;
			try {
				XmlDocument document = new XmlDocument();
				document.XmlResolver = null;
				document.Load(customFile);
				custom = ReadTextMap(document);
			}
			catch (Exception ex) when (ex is XmlException || ex is IOException) {
				throw new ApplicationException("The language file " + customFile + " is not valid: " + ex.Message);
			}
			SortedDictionary<string, string> result = new SortedDictionary<string, string>(map);
			foreach (KeyValuePair<string, string> text in custom) {
				result[text.Key] = text.Value;
			}
			return result;
		}

		private static SortedDictionary<string, string> ReadTextMap(XmlDocument document) {
			if (document.DocumentElement.Name != "TextMap") {
				throw new ApplicationException("A language file must have a TextMap root element.");
			}
			SortedDictionary<string, string> map = new SortedDictionary<string, string>();
			foreach (XmlElement text in document.DocumentElement.SelectNodes("Text[@key]")) {
				map[text.GetAttribute("key")] = text.InnerText;
			}
			return map;
		}

		#endregion
	}
}
