// Stand-in for Internet Explorer's MSHTML editing engine: the document tree. It is an XmlDocument
// whose elements and text nodes implement the engine's node interfaces, so the same tree is both
// the editor's HTML DOM and an XmlNode tree (HtmlUtility.WriteHtml serializes it as such).
// Element names are lower case; the engine reports them upper case, as Internet Explorer did.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

namespace mshtml
{
	internal class HtmlDom : XmlDocument
	{
		private static readonly Regex Token = new Regex(
			@"<!--.*?-->|<![^>]*>|<\?.*?>|</\s*([A-Za-z][^\s/>]*)\s*>|<([A-Za-z][^\s/>]*)((?:\s*[^\s=/>]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]+))?)*)\s*(/?)>|[^<]+|<",
			RegexOptions.Singleline);
		private static readonly Regex AttributeToken = new Regex(@"([^\s=/>]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");
		private static readonly string[] VoidTags = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "wbr" };
		// Internet Explorer kept no white-space text inside table structure.
		private static readonly string[] TableParts = { "table", "thead", "tbody", "tfoot", "tr", "colgroup" };

		internal readonly EditDocument Owner;

		internal HtmlDom(EditDocument owner)
		{
			Owner = owner;
		}

		public override XmlElement CreateElement(string prefix, string localName, string namespaceURI)
		{
			return new HtmlElement(localName, this);
		}

		public override XmlText CreateTextNode(string text)
		{
			return new HtmlText(text, this);
		}

		/// <summary>
		/// Parses HTML as a tolerant reader does and appends it to container. The html and body tags
		/// themselves are skipped; what the head holds goes into head when one is given. Unclosed
		/// table parts and list items are closed by the next one; end tags without a start are
		/// ignored.
		/// </summary>
		internal void ParseInto(XmlElement container, string html, XmlElement head)
		{
			List<XmlElement> open = new List<XmlElement>();
			open.Add(container);
			foreach (Match m in Token.Matches(html))
			{
				XmlElement top = open[open.Count - 1];
				if (m.Groups[2].Success)
				{
					string name = XmlConvert.EncodeLocalName(m.Groups[2].Value.ToLowerInvariant());
					if (name == "html" || name == "body")
					{
						continue;
					}
					if (name == "head")
					{
						if (head != null)
						{
							open.Add(head);
						}
						continue;
					}
					// Only table parts and list items are closed implicitly in this stub. MSHTML
					// also ends an open p when another p or a block such as div starts, so markup
					// that the engine turns into siblings nests here instead.
					CloseImplied(open, name);
					XmlElement element = CreateElement(name);
					foreach (Match a in AttributeToken.Matches(m.Groups[3].Value))
					{
						string value = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value;
						element.SetAttribute(XmlConvert.EncodeLocalName(a.Groups[1].Value.ToLowerInvariant()), WebUtility.HtmlDecode(value));
					}
					open[open.Count - 1].AppendChild(element);
					if (Array.IndexOf(VoidTags, name) < 0 && m.Groups[4].Value != "/")
					{
						open.Add(element);
					}
				}
				else if (m.Groups[1].Success)
				{
					string name = XmlConvert.EncodeLocalName(m.Groups[1].Value.ToLowerInvariant());
					int i = open.Count - 1;
					while (i > 0 && open[i].LocalName != name)
					{
						i--;
					}
					if (i > 0)
					{
						open.RemoveRange(i, open.Count - i);
					}
				}
				else if (!m.Value.StartsWith("<!") && !m.Value.StartsWith("<?"))
				{
					string text = WebUtility.HtmlDecode(m.Value);
					if (text.Trim(' ', '\t', '\r', '\n').Length == 0 && Array.IndexOf(TableParts, top.LocalName) >= 0)
					{
						continue;
					}
					if (top.LastChild is XmlText)
					{
						((XmlText)top.LastChild).AppendData(text);
					}
					else
					{
						top.AppendChild(CreateTextNode(text));
					}
				}
			}
		}

		/// <summary>
		/// Closes what a new start tag ends implicitly: a cell ends a cell, a row ends a row and its
		/// cells, a table section ends the section before it (and an open colgroup), an item ends an
		/// item.
		/// </summary>
		private static void CloseImplied(List<XmlElement> open, string name)
		{
			string[] closes;
			switch (name)
			{
				case "td":
				case "th":
					closes = new string[] { "td", "th" };
					break;
				case "tr":
					closes = new string[] { "td", "th", "tr", "colgroup" };
					break;
				case "thead":
				case "tbody":
				case "tfoot":
					closes = new string[] { "td", "th", "tr", "colgroup", "thead", "tbody", "tfoot" };
					break;
				case "colgroup":
					closes = new string[] { "colgroup" };
					break;
				case "li":
					closes = new string[] { "li" };
					break;
				default:
					return;
			}
			while (open.Count > 1 && Array.IndexOf(closes, open[open.Count - 1].LocalName) >= 0)
			{
				open.RemoveAt(open.Count - 1);
			}
		}
	}

	/// <summary>
	/// Every element: one class answers all element interfaces the editor casts to.
	/// </summary>
	internal class HtmlElement : XmlElement, IHTMLElement, IHTMLElement2, IHTMLDOMNode, IHTMLBodyElement,
		IHTMLImgElement, IHTMLTable, IHTMLTableRow, IHTMLTableCol, IHTMLOListElement, HTMLTableCell
	{
		internal HtmlElement(string name, HtmlDom dom) : base(string.Empty, name, string.Empty, dom)
		{
		}

		internal HtmlDom Dom
		{
			get { return (HtmlDom)OwnerDocument; }
		}

		internal void ClearChildren()
		{
			while (HasChildNodes)
			{
				RemoveChild(FirstChild);
			}
		}

		internal List<HtmlElement> ChildElements(params string[] names)
		{
			List<HtmlElement> list = new List<HtmlElement>();
			foreach (XmlNode node in ChildNodes)
			{
				if (node is HtmlElement && (names.Length == 0 || Array.IndexOf(names, node.LocalName) >= 0))
				{
					list.Add((HtmlElement)node);
				}
			}
			return list;
		}

		#region IHTMLElement

		/// <summary>
		/// A missing attribute is DBNull, as the engine's VT_NULL. contentEditable is "true", "false"
		/// or "inherit".
		/// </summary>
		public object getAttribute(string strAttributeName, int lFlags)
		{
			string name = strAttributeName.ToLowerInvariant();
			XmlAttribute attribute = GetAttributeNode(name);
			if (name == "contenteditable")
			{
				string value = attribute == null ? string.Empty : attribute.Value.ToLowerInvariant();
				return value == "true" || value == "false" ? value : "inherit";
			}
			return attribute == null ? (object)DBNull.Value : attribute.Value;
		}

		public void setAttribute(string strAttributeName, object AttributeValue, int lFlags)
		{
			SetAttribute(strAttributeName.ToLowerInvariant(), Convert.ToString(AttributeValue, CultureInfo.InvariantCulture));
		}

		public string className
		{
			// A missing class attribute gives null in this stub, whereas MSHTML's className gives
			// an empty string.
			get { return HasAttribute("class") ? GetAttribute("class") : null; }
			set { SetAttribute("class", value); }
		}

		public string tagName
		{
			get { return LocalName.ToUpperInvariant(); }
		}

		public IHTMLElement parentElement
		{
			get { return ParentNode as IHTMLElement; }
		}

		public IHTMLStyle style
		{
			get { return new HtmlStyle(this); }
		}

		public string innerHTML
		{
			set
			{
				ClearChildren();
				Dom.ParseInto(this, value, null);
			}
		}

		public string innerText
		{
			set
			{
				// The value becomes one plain text node in this stub. MSHTML's innerText turns
				// line breaks in the value into br elements, so multi-line text here stays a
				// single text node with its line ends.
				ClearChildren();
				if (!string.IsNullOrEmpty(value))
				{
					AppendChild(OwnerDocument.CreateTextNode(value));
				}
			}
		}

		public object children
		{
			get { return new HtmlCollection(ChildElements()); }
		}

		#endregion

		/// <summary>
		/// This stub's currentStyle reads only the element's own style attribute, with fixed
		/// defaults for unset properties. MSHTML's currentStyle gives the cascaded value, which
		/// takes in style sheets and inherited properties.
		/// </summary>
		public IHTMLCurrentStyle currentStyle
		{
			get { return new HtmlStyle(this); }
		}

		#region IHTMLDOMNode

		string IHTMLDOMNode.nodeName
		{
			get { return LocalName.ToUpperInvariant(); }
		}

		IHTMLDOMNode IHTMLDOMNode.parentNode
		{
			get { return ParentNode as IHTMLDOMNode; }
		}

		object IHTMLDOMNode.childNodes
		{
			get { return new ChildNodeCollection(this); }
		}

		IHTMLDOMNode IHTMLDOMNode.firstChild
		{
			get { return FirstChild as IHTMLDOMNode; }
		}

		IHTMLDOMNode IHTMLDOMNode.previousSibling
		{
			get { return PreviousSibling as IHTMLDOMNode; }
		}

		IHTMLDOMNode IHTMLDOMNode.nextSibling
		{
			get { return NextSibling as IHTMLDOMNode; }
		}

		IHTMLDOMNode IHTMLDOMNode.appendChild(IHTMLDOMNode newChild)
		{
			return AppendChild((XmlNode)newChild) as IHTMLDOMNode;
		}

		IHTMLDOMNode IHTMLDOMNode.insertBefore(IHTMLDOMNode newChild, object refChild)
		{
			return InsertBefore((XmlNode)newChild, refChild as XmlNode) as IHTMLDOMNode;
		}

		IHTMLDOMNode IHTMLDOMNode.removeChild(IHTMLDOMNode oldChild)
		{
			return RemoveChild((XmlNode)oldChild) as IHTMLDOMNode;
		}

		IHTMLDOMNode IHTMLDOMNode.replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild)
		{
			return ReplaceChild((XmlNode)newChild, (XmlNode)oldChild) as IHTMLDOMNode;
		}

		IHTMLDOMNode IHTMLDOMNode.cloneNode(bool fDeep)
		{
			return CloneNode(fDeep) as IHTMLDOMNode;
		}

		#endregion

		public IHTMLTxtRange createTextRange()
		{
			return new TxtRange(Dom.Owner, this);
		}

		#region IHTMLImgElement

		public string src
		{
			get { return GetAttribute("src"); }
		}

		public string alt
		{
			get { return GetAttribute("alt"); }
			set { SetAttribute("alt", value); }
		}

		/// <summary>
		/// The size comes only from a px style value or the height and width attributes, and is 0
		/// when neither parses. MSHTML reports the image's displayed size, which for an image with
		/// no size set is its natural size once loaded.
		/// </summary>
		int IHTMLImgElement.height
		{
			get { return HtmlStyle.Pixels(new HtmlStyle(this).height as string, GetAttribute("height")); }
		}

		int IHTMLImgElement.width
		{
			get { return HtmlStyle.Pixels(new HtmlStyle(this).width as string, GetAttribute("width")); }
		}

		#endregion

		#region Tables

		/// <summary>
		/// The table's rows in document order, across thead, tbody and tfoot.
		/// </summary>
		public IHTMLElementCollection rows
		{
			get { return new HtmlCollection(Rows()); }
		}

		private List<HtmlElement> Rows()
		{
			List<HtmlElement> rows = new List<HtmlElement>();
			foreach (HtmlElement child in ChildElements("tr", "thead", "tbody", "tfoot"))
			{
				if (child.LocalName == "tr")
				{
					rows.Add(child);
				}
				else
				{
					rows.AddRange(child.ChildElements("tr"));
				}
			}
			return rows;
		}

		/// <summary>
		/// Inserts before the row at index; index -1 or the row count appends after the last row.
		/// </summary>
		public object insertRow(int index)
		{
			List<HtmlElement> rows = Rows();
			XmlElement row = OwnerDocument.CreateElement("tr");
			if (index < -1 || index > rows.Count)
			{
				throw new ArgumentException("Row index out of range.");
			}
			if (rows.Count == 0)
			{
				XmlElement body = OwnerDocument.CreateElement("tbody");
				AppendChild(body);
				body.AppendChild(row);
			}
			else if (index == -1 || index == rows.Count)
			{
				rows[rows.Count - 1].ParentNode.InsertAfter(row, rows[rows.Count - 1]);
			}
			else
			{
				rows[index].ParentNode.InsertBefore(row, rows[index]);
			}
			return row;
		}

		public int rowIndex
		{
			get
			{
				for (XmlNode node = ParentNode; node != null; node = node.ParentNode)
				{
					if (node.LocalName == "table")
					{
						return ((HtmlElement)node).Rows().IndexOf(this);
					}
				}
				return -1;
			}
		}

		public IHTMLElementCollection cells
		{
			get { return new HtmlCollection(ChildElements("td", "th")); }
		}

		public object insertCell(int index)
		{
			List<HtmlElement> cells = ChildElements("td", "th");
			if (index < -1 || index > cells.Count)
			{
				throw new ArgumentException("Cell index out of range.");
			}
			XmlElement cell = OwnerDocument.CreateElement("td");
			if (index == -1 || index == cells.Count)
			{
				AppendChild(cell);
			}
			else
			{
				InsertBefore(cell, cells[index]);
			}
			return cell;
		}

		public void deleteCell(int index)
		{
			List<HtmlElement> cells = ChildElements("td", "th");
			if (index < 0 || index >= cells.Count)
			{
				throw new ArgumentException("Cell index out of range.");
			}
			RemoveChild(cells[index]);
		}

		object IHTMLTableCol.width
		{
			set { SetAttribute("width", Convert.ToString(value, CultureInfo.InvariantCulture)); }
		}

		#endregion

		public string type
		{
			set { SetAttribute("type", value); }
		}
	}

	internal class HtmlText : XmlText, IHTMLDOMNode
	{
		internal HtmlText(string text, XmlDocument dom) : base(text, dom)
		{
		}

		string IHTMLDOMNode.nodeName
		{
			get { return "#text"; }
		}

		IHTMLDOMNode IHTMLDOMNode.parentNode
		{
			get { return ParentNode as IHTMLDOMNode; }
		}

		object IHTMLDOMNode.childNodes
		{
			get { return new ChildNodeCollection(this); }
		}

		IHTMLDOMNode IHTMLDOMNode.firstChild
		{
			get { return null; }
		}

		IHTMLDOMNode IHTMLDOMNode.previousSibling
		{
			get { return PreviousSibling as IHTMLDOMNode; }
		}

		IHTMLDOMNode IHTMLDOMNode.nextSibling
		{
			get { return NextSibling as IHTMLDOMNode; }
		}

		IHTMLDOMNode IHTMLDOMNode.appendChild(IHTMLDOMNode newChild)
		{
			throw new InvalidOperationException("A text node has no children.");
		}

		IHTMLDOMNode IHTMLDOMNode.insertBefore(IHTMLDOMNode newChild, object refChild)
		{
			throw new InvalidOperationException("A text node has no children.");
		}

		IHTMLDOMNode IHTMLDOMNode.removeChild(IHTMLDOMNode oldChild)
		{
			throw new InvalidOperationException("A text node has no children.");
		}

		IHTMLDOMNode IHTMLDOMNode.replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild)
		{
			throw new InvalidOperationException("A text node has no children.");
		}

		IHTMLDOMNode IHTMLDOMNode.cloneNode(bool fDeep)
		{
			return CloneNode(fDeep) as IHTMLDOMNode;
		}
	}

	internal class HtmlCollection : IHTMLElementCollection
	{
		private List<HtmlElement> mItems;

		internal HtmlCollection(List<HtmlElement> items)
		{
			mItems = items;
		}

		public int length
		{
			get { return mItems.Count; }
		}

		/// <summary>
		/// By position: the engine takes a number in either argument.
		/// </summary>
		public object item(object name, object index)
		{
			// The argument is always converted to a number here, so a non-numeric string throws.
			// MSHTML's item looks a string up as an element id or name.
			int i = Convert.ToInt32(name ?? index, CultureInfo.InvariantCulture);
			return i >= 0 && i < mItems.Count ? mItems[i] : null;
		}

		public IEnumerator GetEnumerator()
		{
			return mItems.GetEnumerator();
		}
	}

	/// <summary>
	/// length and item read the live children; enumeration walks a copy, so children can be moved
	/// while they are enumerated.
	/// </summary>
	internal class ChildNodeCollection : IHTMLDOMChildrenCollection
	{
		private XmlNode mParent;

		internal ChildNodeCollection(XmlNode parent)
		{
			mParent = parent;
		}

		public int length
		{
			get { return mParent.ChildNodes.Count; }
		}

		public object item(int index)
		{
			return mParent.ChildNodes[index];
		}

		public IEnumerator GetEnumerator()
		{
			List<XmlNode> copy = new List<XmlNode>();
			foreach (XmlNode node in mParent.ChildNodes)
			{
				copy.Add(node);
			}
			return copy.GetEnumerator();
		}
	}

	/// <summary>
	/// The inline style attribute, read and written one property at a time. A number is a pixel
	/// size; an empty value removes the property. Unset properties read as the engine's defaults.
	/// </summary>
	internal class HtmlStyle : IHTMLStyle, IHTMLCurrentStyle
	{
		private XmlElement mElement;

		internal HtmlStyle(XmlElement element)
		{
			mElement = element;
		}

		public string display
		{
			set { Set("display", value); }
		}

		public object height
		{
			// An unset inline height or width reads as auto in this stub, through IHTMLStyle as
			// well as IHTMLCurrentStyle. MSHTML's inline style object gives an empty value for an
			// unset property, and only currentStyle reports auto.
			get { return Get("height") ?? "auto"; }
			set { Set("height", value); }
		}

		public object width
		{
			get { return Get("width") ?? "auto"; }
			set { Set("width", value); }
		}

		public string textAlign
		{
			get { return Get("text-align") ?? "left"; }
			set { Set("text-align", value); }
		}

		internal string Get(string property)
		{
			foreach (string declaration in mElement.GetAttribute("style").Split(';'))
			{
				int colon = declaration.IndexOf(':');
				if (colon > 0 && declaration.Substring(0, colon).Trim().ToLowerInvariant() == property)
				{
					return declaration.Substring(colon + 1).Trim();
				}
			}
			return null;
		}

		private void Set(string property, object value)
		{
			string text = value is int ? value + "px" : Convert.ToString(value, CultureInfo.InvariantCulture);
			List<string> declarations = new List<string>();
			foreach (string declaration in mElement.GetAttribute("style").Split(';'))
			{
				int colon = declaration.IndexOf(':');
				if (colon > 0 && declaration.Substring(0, colon).Trim().ToLowerInvariant() != property)
				{
					declarations.Add(declaration.Trim());
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				declarations.Add(property + ": " + text);
			}
			if (declarations.Count > 0)
			{
				mElement.SetAttribute("style", string.Join("; ", declarations.ToArray()));
			}
			else
			{
				mElement.RemoveAttribute("style");
			}
		}

		/// <summary>
		/// A "Npx" or plain number size as whole pixels; anything else is 0.
		/// </summary>
		internal static int Pixels(string styleValue, string attributeValue)
		{
			string value = styleValue != null && styleValue.EndsWith("px") ? styleValue.Substring(0, styleValue.Length - 2) : attributeValue;
			double pixels;
			return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out pixels) ? (int)pixels : 0;
		}
	}
}
