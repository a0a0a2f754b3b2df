/*
 * Holds one piece of documentation text tied to an item, its parent and an annotation type, and
 * moves sets of them between a project's settings and files. The pipe-joined string from Key
 * identifies each annotation, and ListToDictionary, GetXml and GetText all match on it. Setting
 * AnnotationType to anything but Title turns pending plain Text into a DocBook fragment, so titles
 * keep Text and other types keep Xml. Export writes a seven-column, fully quoted CSV through
 * WriteAsDelimited and EncodeAsDelimited, and Import reads it back through ReadAsDelimited and
 * DecodeAsDelimited. ImportXml builds annotations from an XML file of parsed comment blocks
 * instead.
 */
namespace Jaltetor.TechWriter.Common {
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

public class Annotation {

	private string mItemType;
	private string mItemName;
	private string mParentName;
	private string mParentType;
	/// <summary>
	/// Non-Title annotations carry their content in mXml and titles carry it in mText, because the
	/// AnnotationType setter clears mText for every other type.
	/// </summary>
	private DocBookFragment mXml;
	private string mText;
	private AnnotationType mAnnotationType;

	public string Text {
		get { return mText; }
		set { mText = value; }
	}

	/// <summary>
	/// Converts CRLF to LF, trims each line, drops characters whose code is 0x08 or lower, and
	/// rejoins the lines with LF and no trailing newline. Null gives an empty string; for example "
	/// a\r\n b " becomes "a\nb".
	/// </summary>
	private string NormalizePlainText(string text) {
		if (text == null) {
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder();
		string[] lines = text.Replace("\r\n", "\n").Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			char[] characters = line.Trim().ToCharArray();
			for (int j = 0; j < characters.Length; j++) {
				char c = characters[j];
				if (c > 0x0008) {
					builder.Append(c);
				}
			}
			if (i + 1 < lines.Length) {
				builder.Append("\n");
			}
		}
		return builder.ToString();
	}

	public DocBookFragment Xml {
		get { return mXml; }
		set { mXml = value; }
	}

	public string ItemType {
		get { return mItemType; }
		set { mItemType = value; }
	}

	public string ItemName {
		get { return mItemName; }
		set { mItemName = value; }
	}

	public string ParentType {
		get { return mParentType; }
		set { mParentType = value; }
	}

	public string ParentName {
		get { return mParentName; }
		set { mParentName = value; }
	}

	/// <summary>
	/// Null when the item type or name is null, so such annotations match nothing in lookups. A
	/// Sources item with a non-empty name has its name replaced by *, so all named sources share
	/// one key per parent and type: parent T/P, name X, Description gives
	/// "Sources|T|P|*|Description". Null parent values format as empty text.
	/// </summary>
	[XmlIgnore]
	public string Key {
		get {
			if (null == mItemType || null == mItemName) {
				return null;
			}
			if (mItemType == "Sources" && mItemName.Length > 0) {
				return string.Format("{0}|{1}|{2}|*|{3}", mItemType, mParentType, mParentName, mAnnotationType);
			}
			return string.Format("{0}|{1}|{2}|{3}|{4}", mItemType, mParentType, mParentName, mItemName, mAnnotationType);
		}
	}

	public AnnotationType AnnotationType {
		get { return mAnnotationType; }
		set {
			mAnnotationType = value;
			// Title leaves Text and Xml untouched. Any other type converts Text only while Xml is
			// null or empty, so Text must be assigned before AnnotationType for the conversion to
			// happen.
			if (mAnnotationType != AnnotationType.Title) {
				if (mText != null) {
					if (mXml == null || mXml.Nodes.Count == 0) {
						StringWriter fragWriter = new StringWriter();
						XmlTextWriter xmlWriter = new XmlTextWriter(fragWriter);

						xmlWriter.WriteStartElement("fragment", "http://docbook.org/ns/docbook");
						xmlWriter.WriteAttributeString("xmlns", "http://docbook.org/ns/docbook");

						// Each non-blank line is written into the current para and followed by an
						// lb processing instruction unless it is the last line; a blank line
						// closes the para and opens a new one. For example "a\nb\n\nc" gives
						// para(a lb b lb) then para(c). Split always returns at least one element.
						string[] lines = NormalizePlainText(mText).Split('\n');
						if (lines.Length > 0) {
							xmlWriter.WriteStartElement("para", "http://docbook.org/ns/docbook");
						}
						for (int i = 0; i < lines.Length; i++) {
							string line = lines[i];
							if (line.Trim().Length > 0) {
								xmlWriter.WriteString(line.Trim());
								if (i < lines.Length - 1) {
									xmlWriter.WriteProcessingInstruction("lb", null);
								}
							} else {
								xmlWriter.WriteEndElement();
								xmlWriter.WriteStartElement("para", "http://docbook.org/ns/docbook");
							}
						}
						if (lines.Length > 0) {
							xmlWriter.WriteEndElement();
						}

						xmlWriter.WriteEndElement();

						xmlWriter.Close();
						fragWriter.Close();

						// The written text is parsed again so that the children of the fragment
						// wrapper, and not the wrapper itself, become the DocBookFragment.
						XmlDocument frag = new XmlDocument();
						frag.LoadXml(fragWriter.ToString());
						mXml = new DocBookFragment(frag.DocumentElement.ChildNodes);
					}
				}
				// Text is cleared for every non-Title type, even when Xml already had nodes and
				// nothing was converted.
				mText = null;
			}
		}
	}

	/// <summary>
	/// Leaves every field null; Import creates rows this way and ReadAsDelimited fills them.
	/// </summary>
	public Annotation() { }

	/// <summary>
	/// Assigns the type field directly, so no Text-to-Xml conversion runs here, and the parent
	/// fields stay null.
	/// </summary>
	public Annotation(string itemType, string itemName, AnnotationType annotationType) {
		if (null == itemType) {
			throw new ArgumentNullException("itemType");
		}
		if (null == itemName) {
			throw new ArgumentNullException("itemName");
		}
		mItemType = itemType;
		mItemName = itemName;
		mAnnotationType = annotationType;
	}

	public Annotation(string itemType, string itemName, string parentType, string parentName, AnnotationType annotationType) {
		if (null == itemType) {
			throw new ArgumentNullException("itemType");
		}
		if (null == itemName) {
			throw new ArgumentNullException("itemName");
		}
		if (null == parentType) {
			throw new ArgumentNullException("parentType");
		}
		if (null == parentName) {
			throw new ArgumentNullException("parentName");
		}
		mItemType = itemType;
		mItemName = itemName;
		mParentType = parentType;
		mParentName = parentName;
		mAnnotationType = annotationType;
	}

	/// <summary>
	/// Shallow copy: the clone and the original share the same DocBookFragment instance.
	/// </summary>
	public Annotation Clone() {
		return MemberwiseClone() as Annotation;
	}

	/// <summary>
	/// When several annotations share a key, the first one in list order wins and later duplicates
	/// are skipped.
	/// </summary>
	public static Dictionary<string, Annotation> ListToDictionary(List<Annotation> annotations) {
		if (null == annotations) {
			throw new ArgumentNullException("annotations");
		}
		Dictionary<string, Annotation> hashTable = new Dictionary<string, Annotation>();
		foreach (Annotation annotation in annotations) {
			if (!hashTable.ContainsKey(annotation.Key)) {
				hashTable.Add(annotation.Key, annotation);
			}
		}
		return hashTable;
	}

	public static DocBookFragment GetXml(Dictionary<string, Annotation> annotations, Annotation annotation, DocBookFragment defaultText) {
		if (null == annotations) {
			throw new ArgumentNullException("annotations");
		}
		if (null == annotation) {
			throw new ArgumentNullException("annotation");
		}
		// Falls back to the default both when the key is absent and when the stored entry has only
		// Text and no Xml.
		if (annotation.Key != null && annotations.ContainsKey(annotation.Key) && annotations[annotation.Key].Xml != null) {
			return annotations[annotation.Key].Xml;
		}
		return defaultText;
	}

	public static string GetText(Dictionary<string, Annotation> annotations, Annotation annotation, string defaultText) {
		if (null == annotations) {
			throw new ArgumentNullException("annotations");
		}
		if (null == annotation) {
			throw new ArgumentNullException("annotation");
		}
		// Unlike GetXml, returns the stored Text whenever the key is present, even if that Text is
		// null.
		if (annotation.Key != null && annotations.ContainsKey(annotation.Key)) {
			return annotations[annotation.Key].Text;
		}
		return defaultText;
	}

	/// <summary>
	/// Global annotations go first with an empty source column, then each source's annotations
	/// tagged with its name; Import uses the empty column to route rows back to the project list.
	/// </summary>
	public static void Export(ISettings project, string fileName) {
		StreamWriter writer = null;
		try {
			writer = new StreamWriter(fileName);
			writer.WriteLine("Source,Item Type,Item Name,Parent Type,Parent Name,Annotation Type,Text");
			foreach (Annotation global in project.Annotations) {
				global.WriteAsDelimited(writer, string.Empty);
			}
			foreach (Source source in project.Sources) {
				foreach (Annotation annotation in source.Annotations) {
					annotation.WriteAsDelimited(writer, source.Name);
				}
			}
		} finally {
			if (writer != null) {
				writer.Close();
			}
		}
	}

	public static void Export(Source source, string fileName) {
		StreamWriter writer = null;
		try {
			writer = new StreamWriter(fileName);
			writer.WriteLine("Source,Item Type,Item Name,Parent Type,Parent Name,Annotation Type,Text");
			foreach (Annotation annotation in source.Annotations) {
				annotation.WriteAsDelimited(writer, source.Name);
			}
		} finally {
			if (writer != null) {
				writer.Close();
			}
		}
	}

	/// <summary>
	/// The header line is skipped, then every existing annotation is cleared before any row is
	/// parsed, so an error partway through leaves only the rows read so far. Duplicate source names
	/// make the dictionary fill throw.
	/// </summary>
	public static void Import(ISettings project, string fileName) {
		StreamReader reader = null;
		try {
			reader = new StreamReader(fileName);
			reader.ReadLine();
			project.Annotations.Clear();
			foreach (Source source in project.Sources) {
				source.Annotations.Clear();
			}
			Dictionary<string, Source> sourceHash = new Dictionary<string, Source>();
			foreach (Source source in project.Sources) {
				sourceHash.Add(source.Name, source);
			}
			while (!reader.EndOfStream) {
				Annotation annotation = new Annotation();
				string sourceName = annotation.ReadAsDelimited(reader);
				// An empty source column marks a global annotation; rows naming a source the
				// project lacks are discarded.
				if (sourceName.Length == 0) {
					project.Annotations.Add(annotation);
				} else if (sourceHash.ContainsKey(sourceName)) {
					sourceHash[sourceName].Annotations.Add(annotation);
				}
			}
		} finally {
			if (reader != null) {
				reader.Close();
			}
		}
	}

	/// <summary>
	/// Empties the list in place, last item first, so the list object the project holds stays the
	/// same one.
	/// </summary>
	private static void ClearAnnotations(List<Annotation> annotations) {
		for (int i = annotations.Count - 1; i >= 0; i--) {
			annotations.RemoveAt(i);
		}
	}

	/// <summary>
	/// Expects an Annotations root whose model attribute names a CommentModel value. The first
	/// Annotation child supplies the project-wide Sources description and title, and each Source
	/// child that matches a project source replaces that source's annotations. Any
	/// ArgumentException raised inside becomes "Invalid model", and malformed XML becomes "Invalid
	/// file format".
	/// </summary>
	public static void ImportXml(ISettings project, string fileName) {
		XmlDocument doc = new XmlDocument();
		doc.PreserveWhitespace = true;

		try {
			doc.Load(fileName);
			XmlNode annotations = doc.SelectSingleNode("/Annotations");
			if (annotations == null) {
				throw new InvalidOperationException("Missing Annotations root element. See TechWriter User's Guide for supported import file formats.");
			}

			XmlAttribute modelAttribute = annotations.Attributes["model"];
			if (modelAttribute == null) {
				throw new InvalidOperationException("Missing model attribute");
			}
			CommentModel model = (CommentModel) Enum.Parse(typeof(CommentModel), modelAttribute.Value);

			XmlNode defaultText = annotations.SelectSingleNode("Annotation");
			if (defaultText != null) {
				// Global annotations are replaced only when a default Annotation element exists;
				// otherwise the project's current ones stay.
				ClearAnnotations(project.Annotations);
				CommentBlock comment = CommentBlock.Parse(defaultText.InnerXml, model);
				// An empty item name keeps the full key form, "Sources||||Description", separate
				// from the starred key that named sources get.
				Annotation annotation = new Annotation("Sources", string.Empty, AnnotationType.Description);
				// Summary and remarks merge into one description only when remarks has nodes;
				// otherwise the summary stands alone.
				if (comment.Summary != null && comment.Remarks != null && comment.Remarks.Nodes.Count > 0) {
					Collection<XmlNode> nodes = new Collection<XmlNode>();
					foreach (XmlNode node in comment.Summary.Nodes) {
						nodes.Add(node);
					}
					if (comment.Remarks != null) {
						foreach (XmlNode node in comment.Remarks.Nodes) {
							nodes.Add(node);
						}
					}
					annotation.Xml = new DocBookFragment(nodes);
				} else {
					annotation.Xml = comment.Summary;
				}
				project.Annotations.Add(annotation);

				XmlAttribute titleAttribute = defaultText.Attributes["title"];
				if (titleAttribute != null) {
					annotation = new Annotation("Sources", string.Empty, AnnotationType.Title);
					annotation.Text = titleAttribute.Value;
					project.Annotations.Add(annotation);
				}
			}

			Dictionary<string, Source> sourceHash = Source.ListToDictionary(project.Sources);
			XmlNodeList sources = annotations.SelectNodes("Source");
			foreach (XmlNode source in sources) {
				XmlAttribute nameAttribute = source.Attributes["name"];
				if (nameAttribute == null) {
					throw new InvalidOperationException("Missing name attribute");
				}
				// Source elements that match no project source are skipped, and that source's
				// existing annotations stay.
				if (sourceHash.ContainsKey(nameAttribute.Value)) {
					ClearAnnotations(sourceHash[nameAttribute.Value].Annotations);
					XmlNodeList specifics = source.SelectNodes("Annotation");
					Annotation specific = null;
					foreach (XmlNode specificItem in specifics) {
						CommentBlock comment = CommentBlock.Parse(specificItem.InnerXml, model);
						XmlAttribute typeAttribute = specificItem.Attributes["type"];
						if (typeAttribute == null) {
							throw new InvalidOperationException("Missing type attribute");
						}
						XmlAttribute itemNameAttribute = specificItem.Attributes["name"];
						// Without a name attribute, a Sources entry takes the enclosing source's
						// name, while other item types keep an empty name.
						string name = string.Empty;
						if (itemNameAttribute != null) {
							name = itemNameAttribute.Value;
						} else if (typeAttribute.Value == "Sources") {
							name = nameAttribute.Value;
						}
						XmlAttribute titleAttribute = specificItem.Attributes["title"];
						if (titleAttribute != null) {
							specific = new Annotation(typeAttribute.Value, name, AnnotationType.Title);
							specific.Text = titleAttribute.Value;
							sourceHash[nameAttribute.Value].Annotations.Add(specific);
						}
						// A description row is added for every entry, even when the parsed summary
						// is null.
						specific = new Annotation(typeAttribute.Value, name, AnnotationType.Description);
						specific.Xml = comment.Summary;
						sourceHash[nameAttribute.Value].Annotations.Add(specific);
						// A source description may not have a source name to tie the remarks and example to, so remarks and example annotations are omitted.
						if (name.Length > 0) {
							specific = new Annotation(typeAttribute.Value, name, AnnotationType.Remarks);
							specific.Xml = comment.Remarks;
							sourceHash[nameAttribute.Value].Annotations.Add(specific);
							specific = new Annotation(typeAttribute.Value, name, AnnotationType.Example);
							specific.Xml = comment.Example;
							sourceHash[nameAttribute.Value].Annotations.Add(specific);
						}
						if (comment.Columns.Count > 0) {
							foreach (string columnName in comment.Columns.Keys) {
								// Columns, enumeration values and parameters are filed with the
								// current item as their parent, so the item's type and name fill
								// the parent positions of their keys.
								specific = new Annotation("Columns", columnName, typeAttribute.Value, name, AnnotationType.Description);
								specific.Xml = comment.Columns[columnName];
								sourceHash[nameAttribute.Value].Annotations.Add(specific);
							}
						}
						if (comment.Enums.Count > 0) {
							foreach (string enumValue in comment.Enums.Keys) {
								specific = new Annotation("Enumeration Values", enumValue, typeAttribute.Value, name, AnnotationType.Description);
								specific.Xml = comment.Enums[enumValue];
								sourceHash[nameAttribute.Value].Annotations.Add(specific);
							}
						}
						if (comment.Parameters.Count > 0 || comment.Returns != null) {
							// Only Methods split arguments into input and output types; every
							// other item type files both under Parameters. The return value is
							// stored with an empty item name.
							string inputParameterType = "Parameters";
							string outputParameterType = "Parameters";
							if (typeAttribute.Value == "Methods") {
								inputParameterType = "Method Input Arguments";
								outputParameterType = "Method Output Arguments";
							}
							foreach (string parameterName in comment.Parameters.Keys) {
								specific = new Annotation(inputParameterType, parameterName, typeAttribute.Value, name, AnnotationType.Description);
								specific.Xml = comment.Parameters[parameterName];
								sourceHash[nameAttribute.Value].Annotations.Add(specific);
							}
							if (comment.Returns != null) {
								specific = new Annotation(outputParameterType, string.Empty, typeAttribute.Value, name, AnnotationType.Description);
								specific.Xml = comment.Returns;
								sourceHash[nameAttribute.Value].Annotations.Add(specific);
							}
						}
					}
				}
			}
		} catch (ArgumentException) {
			throw new InvalidOperationException("Invalid model");
		} catch (XmlException) {
			throw new InvalidOperationException("Invalid file format");
		}
	}

	/// <summary>
	/// Reads one logical record, which may span several physical lines, fills this instance and
	/// returns the source column.
	/// </summary>
	public string ReadAsDelimited(TextReader reader) {
		if (null == reader) {
			throw new ArgumentNullException("reader");
		}
		string[] values = DecodeAsDelimited(reader);
		// A read at end of file returns no fields, so it fails here as well.
		if (7 != values.Length) {
			throw new InvalidDataException(string.Format("Wrong number of columns found in annotation file. Expected 7 columns but found {0} columns.", values.Length));
		}
		string annotationSource = values[0];
		ItemType = values[1];
		ItemName = values[2];
		ParentType = values[3];
		ParentName = values[4];
		try {
			// Set through the property before Xml or Text; on a fresh instance Text is still null,
			// so no conversion happens.
			this.AnnotationType = (AnnotationType) Enum.Parse(typeof(AnnotationType), values[5]);
		} catch (ArgumentException) {
			throw new InvalidDataException(string.Format("Invalid AnnotationType value: {0}", values[5]));
		}
		// Remarks text is given a dummy first paragraph so that FromPlainText treats the real text as
		// remarks instead of summary.
		if (this.AnnotationType == AnnotationType.Remarks) {
			CommentBlock remarksComment = CommentBlock.FromPlainText("placeholder\r\n\r\n" + values[6]);
			Xml = remarksComment.Remarks;
		} else if (this.AnnotationType == AnnotationType.Title) {
			// A title is written as its raw Text, so it is read back as Text.
			Text = values[6];
		} else {
			CommentBlock summaryComment = CommentBlock.FromPlainText(values[6]);
			Xml = summaryComment.Summary;
		}
		return annotationSource;
	}

	/// <summary>
	/// Every type except Title is rendered as plain text from a CommentBlock whose summary is Xml,
	/// which ReadAsDelimited turns back into Summary, or into Remarks for remarks rows.
	/// </summary>
	public void WriteAsDelimited(TextWriter writer, string sourceName) {
		if (null == writer) {
			throw new ArgumentNullException("writer");
		}
		CommentBlock comment = new CommentBlock();
		string text = string.Empty;
		switch (AnnotationType) {
		case AnnotationType.Title:
			text = Text;
			break;
		default:
			comment.Summary = Xml;
			text = comment.Format(CommentModel.PlainText, false);
			break;
		}
		// Every field is quoted, so commas and line breaks inside the text survive a round trip.
		string encodedLine = string.Format("{0},{1},{2},{3},{4},{5},{6}", 
			EncodeAsDelimited(sourceName), 
			EncodeAsDelimited(ItemType), 
			EncodeAsDelimited(ItemName), 
			EncodeAsDelimited(ParentType), 
			EncodeAsDelimited(ParentName), 
			EncodeAsDelimited(AnnotationType.ToString()), 
			EncodeAsDelimited(text));
		writer.WriteLine(encodedLine);
	}

	/// <summary>
	/// Null becomes the empty quoted field, and inner quotes are doubled: a"b becomes "a""b".
	/// </summary>
	public static string EncodeAsDelimited(string value) {
		if (null == value) {
			value = string.Empty;
		}
		return '"' + value.Replace("\"", "\"\"") + '"';
	}

	/// <summary>
	/// Reads one CSV record, pulling more lines while a quoted field is still open. Blank physical
	/// lines are skipped, and at end of file the fields read so far are returned. Example:
	/// "a""b",c, gives a"b, c and an empty field.
	/// </summary>
	public static string[] DecodeAsDelimited(TextReader reader) {
		List<string> list = new List<string>();
		bool isLineEnd = false;
		bool isQuoted = false;
		StringBuilder value = new StringBuilder();
		while (!isLineEnd) {
			string line = reader.ReadLine();
			if (line == null) { // check for end of file
				return list.ToArray();
			}
			char[] chars = line.ToCharArray();
			int i = 0;
			while (i < chars.Length) {
				isLineEnd = false;
				// A field counts as quoted only when its first character is a quote; a quote later
				// in an unquoted field is kept as a literal character.
				if (isQuoted || (value.Length == 0 && chars[i] == '\"')) {
					if (!isQuoted) {
						i++;
						isQuoted = true;
					}
					// Copies characters up to a lone quote; a doubled quote is appended once and
					// both characters are skipped.
					while (i < chars.Length && (chars[i] != '\"' || (i + 1 < chars.Length && chars[i + 1] == '\"'))) {
						value.Append(chars[i++]);
						if (i < chars.Length && chars[i - 1] == '\"' && chars[i] == '\"') {
							i++;
						}
					}
					if (i < chars.Length && chars[i] == '\"') {
						i++;
						isLineEnd = true;
					} else {
						// The quoted field goes past this physical line, so LF stands in for the
						// line break and the outer loop reads the next line.
						value.Append("\n");
					}
				} else {
					// An unquoted field runs to the next comma, and is empty when one follows at once.
					isQuoted = false;
					while (i < chars.Length && chars[i] != ',') {
						value.Append(chars[i++]);
					}
					isLineEnd = true;
				}
				if (isLineEnd) {
					// Steps over the comma that follows the field.
					if (i < chars.Length) {
						i++;
					}
					list.Add(value.ToString());
					value.Length = 0;
					isQuoted = false;
					// A comma that ends the line is followed by an empty last field.
					if (i == chars.Length && chars[i - 1] == ',') {
						list.Add(string.Empty);
					}
				}
			}
		}
		return list.ToArray();
	}
}
}
