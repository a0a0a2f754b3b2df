// Stand-in for Internet Explorer's MSHTML editing engine: the document object. It holds the DOM
// of the HTML written to it, the selection (the focused block of its surface, or a selected
// image), the engine's connection points and its editing and print commands. A command acts on
// the focused block, or on the text selected in it where the block's text allows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Jaltetor.TechWriter.XmlEditor;

namespace mshtml
{
	public class EditDocument : HTMLDocument, IHTMLDocument2, IHTMLWindow2, IHTMLSelectionObject,
		IConnectionPointContainer, IOleCommandTarget
	{
		private const int DISPID_READYSTATE = -525;
		private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
		private const int OLECMDERR_E_DISABLED = unchecked((int)0x80040101);
		private static readonly string[] InlineFormats = { "b", "strong", "i", "em", "u", "sub", "sup", "font" };

		private HtmlDom mDom;
		private HtmlElement mBody;
		private StringBuilder mWritten = new StringBuilder();
		private string mReadyState = "uninitialized";
		private Surface mSurface;
		private Dictionary<Guid, ConnectionPoint> mConnectionPoints = new Dictionary<Guid, ConnectionPoint>();

		internal HtmlElement Caret;
		internal HtmlElement SelectedImage;

		public EditDocument()
		{
			mSurface = new Surface(this);
			mConnectionPoints[typeof(IPropertyNotifySink).GUID] = new ConnectionPoint(this, typeof(IPropertyNotifySink).GUID);
			mConnectionPoints[typeof(HTMLDocumentEvents2).GUID] = new ConnectionPoint(this, typeof(HTMLDocumentEvents2).GUID);
			NewDom(string.Empty);
		}

		/// <summary>
		/// The document's window, for the host to place.
		/// </summary>
		public Control Window
		{
			get { return mSurface; }
		}

		/// <summary>
		/// The window that has the keyboard input: the focused block, or the document window.
		/// </summary>
		public IntPtr WindowHandle
		{
			get { return mSurface.InputHandle; }
		}

		/// <summary>
		/// Raised when another window gets the keyboard input.
		/// </summary>
		public event EventHandler WindowHandleChanged;

		public void Close()
		{
			mSurface.Dispose();
		}

		internal HtmlDom Dom
		{
			get { return mDom; }
		}

		internal HtmlElement Body
		{
			get { return mBody; }
		}

		private void NewDom(string html)
		{
			mDom = new HtmlDom(this);
			XmlElement root = mDom.CreateElement("html");
			XmlElement head = mDom.CreateElement("head");
			mBody = (HtmlElement)mDom.CreateElement("body");
			mDom.AppendChild(root);
			root.AppendChild(head);
			root.AppendChild(mBody);
			mDom.ParseInto(mBody, html, head);
			mDom.NodeInserted += new XmlNodeChangedEventHandler(Dom_Changed);
			mDom.NodeRemoved += new XmlNodeChangedEventHandler(Dom_Changed);
			mDom.NodeChanged += new XmlNodeChangedEventHandler(Dom_Changed);
			Caret = null;
			SelectedImage = null;
		}

		/// <summary>
		/// Any change to the tree, but not to attributes, is shown again.
		/// </summary>
		private void Dom_Changed(object sender, XmlNodeChangedEventArgs e)
		{
			if (!(e.Node is XmlAttribute || e.NewParent is XmlAttribute || e.OldParent is XmlAttribute))
			{
				mSurface.Changed();
			}
		}

		#region Document

		/// <summary>
		/// Design mode (the whole document editable) is not offered: what can be edited is decided
		/// by the contenteditable regions.
		/// </summary>
		public string designMode
		{
			set { }
		}

		public string readyState
		{
			get { return mReadyState; }
		}

		public IHTMLElement body
		{
			get { return mBody; }
		}

		public IHTMLSelectionObject selection
		{
			get { return this; }
		}

		/// <summary>
		/// The editable region around the focused block (the nearest element whose contenteditable
		/// is true), or the body.
		/// </summary>
		public IHTMLElement activeElement
		{
			get
			{
				HtmlElement host = EditingHost(CaretBlock);
				return host != null ? host : mBody;
			}
		}

		public IHTMLElement createElement(string eTag)
		{
			return (IHTMLElement)mDom.CreateElement(eTag.ToLowerInvariant());
		}

		public object createStyleSheet(string bstrHref, int lIndex)
		{
			return null;
		}

		public IHTMLWindow2 parentWindow
		{
			get { return this; }
		}

		public IHTMLEventObj @event
		{
			get { return null; }
		}

		public void write(params object[] psarray)
		{
			foreach (object item in psarray)
			{
				mWritten.Append(item);
			}
		}

		/// <summary>
		/// Ends the load: what was written becomes the document, which is then complete.
		/// </summary>
		public void close()
		{
			NewDom(mWritten.ToString());
			mWritten.Length = 0;
			mReadyState = "complete";
			mSurface.Reload();
			foreach (object sink in mConnectionPoints[typeof(IPropertyNotifySink).GUID].Sinks)
			{
				((IPropertyNotifySink)sink).OnChanged(DISPID_READYSTATE);
			}
		}

		#endregion

		#region Selection

		/// <summary>
		/// The focused block while it is still in the document.
		/// </summary>
		internal HtmlElement CaretBlock
		{
			get { return Caret != null && Contains(mBody, Caret) ? Caret : null; }
		}

		internal static bool Contains(XmlNode ancestor, XmlNode node)
		{
			for (; node != null; node = node.ParentNode)
			{
				if (node == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		internal static HtmlElement EditingHost(XmlNode node)
		{
			for (; node is HtmlElement; node = node.ParentNode)
			{
				string editable = (string)((HtmlElement)node).getAttribute("contentEditable", 0);
				if (editable != "inherit")
				{
					return editable == "true" ? (HtmlElement)node : null;
				}
			}
			return null;
		}

		/// <summary>
		/// A control range when an image is selected, else a text range collapsed in the focused
		/// block (or at the start of the body).
		/// </summary>
		public object createRange()
		{
			if (SelectedImage != null && Contains(mBody, SelectedImage))
			{
				return new ControlRange(SelectedImage);
			}
			HtmlElement block = CaretBlock;
			int start = 0;
			int length = 0;
			if (block != null)
			{
				mSurface.GetSelection(block, out start, out length);
			}
			return new TxtRange(this, block ?? mBody, start, length);
		}

		public void empty()
		{
			Caret = null;
			SelectedImage = null;
		}

		/// <summary>
		/// Called by the surface when a block gets the focus.
		/// </summary>
		internal void SetCaret(HtmlElement block)
		{
			Caret = block;
			SelectedImage = null;
			InputWindowChanged();
			SelectionChanged();
		}

		internal void InputWindowChanged()
		{
			if (WindowHandleChanged != null)
			{
				WindowHandleChanged(this, EventArgs.Empty);
			}
		}

		internal void SelectImage(HtmlElement image, HtmlElement block)
		{
			Caret = block;
			SelectedImage = image;
			SelectionChanged();
		}

		/// <summary>
		/// Makes the first block of the range the focused one.
		/// </summary>
		internal void Select(HtmlElement element)
		{
			Caret = element;
			SelectedImage = null;
			mSurface.FocusCaret();
			SelectionChanged();
		}

		private void SelectionChanged()
		{
			foreach (object sink in mConnectionPoints[typeof(HTMLDocumentEvents2).GUID].Sinks)
			{
				((HTMLDocumentEvents2)sink).onselectionchange(null);
			}
		}

		/// <summary>
		/// Pastes into the range: over a whole element it replaces that element's content; at the
		/// caret, block content (tables, paragraphs, lists) goes after the block, or into it when the
		/// block is a cell, item or region, and inline content goes at the caret in the text.
		/// </summary>
		internal void Paste(TxtRange range, string html)
		{
			HtmlElement target = (HtmlElement)range.parentElement();
			HtmlElement holder = (HtmlElement)mDom.CreateElement("div");
			mDom.ParseInto(holder, html, null);
			List<XmlNode> nodes = new List<XmlNode>();
			bool block = false;
			foreach (XmlNode node in holder.ChildNodes)
			{
				nodes.Add(node);
				block |= node is HtmlElement && Surface.IsBlock(node.LocalName);
			}
			if (!range.IsCollapsed)
			{
				target.ClearChildren();
				Append(target, nodes);
			}
			else if (block)
			{
				if (target == mBody || target == EditingHost(target) || Array.IndexOf(new string[] { "td", "th", "li", "div" }, target.LocalName) >= 0)
				{
					Append(target, nodes);
				}
				else
				{
					XmlNode next = target.NextSibling;
					foreach (XmlNode node in nodes)
					{
						target.ParentNode.InsertBefore(node, next);
					}
				}
			}
			else if (target == CaretBlock)
			{
				new BlockText(target).Insert(range.TextStart, range.TextLength, nodes);
			}
			else
			{
				Append(target, nodes);
			}
		}

		private static void Append(XmlNode parent, List<XmlNode> nodes)
		{
			foreach (XmlNode node in nodes)
			{
				parent.AppendChild(node);
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// The focused block when it can be edited.
		/// </summary>
		private HtmlElement EditableBlock
		{
			get
			{
				HtmlElement block = CaretBlock;
				return block != null && EditingHost(block) != null ? block : null;
			}
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			HtmlElement block = EditableBlock;
			if (block == null)
			{
				return false;
			}
			switch (cmdID.ToLowerInvariant())
			{
				case "bold":
					return ToggleFormat(block, "b", "b", "strong");
				case "italic":
					return ToggleFormat(block, "i", "i", "em");
				case "indent":
					return Indent(block);
				case "outdent":
					return Outdent(block);
				case "justifyleft":
					new HtmlStyle(block).textAlign = string.Empty;
					return true;
				case "justifycenter":
					new HtmlStyle(block).textAlign = "center";
					return true;
				case "justifyright":
					new HtmlStyle(block).textAlign = "right";
					return true;
				case "insertorderedlist":
					return ToggleList(block, "ol");
				case "insertunorderedlist":
					return ToggleList(block, "ul");
				case "unlink":
					Unwrap(block, "a");
					return true;
				case "createlink":
					return CreateLink(block, Convert.ToString(value));
				case "insertimage":
					return InsertImage(block, Convert.ToString(value));
			}
			return false;
		}

		public object queryCommandValue(string cmdID)
		{
			HtmlElement block = CaretBlock;
			if (block == null)
			{
				return null;
			}
			switch (cmdID.ToLowerInvariant())
			{
				case "bold":
					return FormatAround(block, "b", "strong") != null;
				case "italic":
					return FormatAround(block, "i", "em") != null;
				case "underline":
					return FormatAround(block, "u") != null;
				case "justifycenter":
					return new HtmlStyle(block).textAlign == "center";
				case "justifyright":
					return new HtmlStyle(block).textAlign == "right";
				case "insertorderedlist":
					return ListAround(block, "ol") != null;
				case "insertunorderedlist":
					return ListAround(block, "ul") != null;
			}
			return null;
		}

		private static readonly Guid CGID_MSHTML = new Guid("DE4BA900-59CA-11CF-9592-444553540000");
		private static readonly int[] SupportedCommands = { 17, 31, 43, 52, 56, 2186, 2230, 2247, 2248 };

		/// <summary>
		/// The engine's numbered commands: Print, Delete, SelectAll, Undo, Bold, Italic, Indent,
		/// RemoveFormat, Subscript, Superscript. The others (print preview, find, colours, save,
		/// stop, compose settings) are not supported.
		/// </summary>
		public int Exec(ref Guid pguidCmdGroup, int nCmdID, int nCmdexecopt, object[] pvaIn, object[] pvaOut)
		{
			if (pguidCmdGroup == CGID_MSHTML && nCmdID == 27)
			{
				Print(nCmdexecopt != 2);
				return NativeMethods.S_OK;
			}
			if (pguidCmdGroup != CGID_MSHTML || Array.IndexOf(SupportedCommands, nCmdID) < 0)
			{
				return OLECMDERR_E_NOTSUPPORTED;
			}
			HtmlElement block = EditableBlock;
			if (block == null)
			{
				return OLECMDERR_E_DISABLED;
			}
			switch (nCmdID)
			{
				case 17:
					if (SelectedImage != null)
					{
						SelectedImage.ParentNode.RemoveChild(SelectedImage);
						SelectedImage = null;
					}
					else
					{
						mSurface.DeleteSelectedText(block);
					}
					break;
				case 31:
					mSurface.SelectAllText(block);
					break;
				case 43:
					mSurface.UndoText(block);
					break;
				case 52:
					ToggleFormat(block, "b", "b", "strong");
					break;
				case 56:
					ToggleFormat(block, "i", "i", "em");
					break;
				case 2186:
					Indent(block);
					break;
				case 2230:
					foreach (string format in InlineFormats)
					{
						Unwrap(block, format);
					}
					break;
				case 2247:
					ToggleFormat(block, "sub", "sub");
					break;
				case 2248:
					ToggleFormat(block, "sup", "sup");
					break;
			}
			return NativeMethods.S_OK;
		}

		public int QueryStatus(ref Guid pguidCmdGroup, int cCmds, OLECMD prgCmds, int pCmdText)
		{
			bool supported = pguidCmdGroup == CGID_MSHTML && Array.IndexOf(SupportedCommands, prgCmds.cmdID) >= 0;
			prgCmds.cmdf = supported ? (EditableBlock != null ? 3 : 1) : 0;
			return NativeMethods.S_OK;
		}

		/// <summary>
		/// Prints the document's text as the surface shows it, after the print dialog unless the
		/// caller asks not to prompt. Where Mono finds no printer, its message shows.
		/// </summary>
		private void Print(bool prompt)
		{
			StringBuilder all = new StringBuilder();
			foreach (Control control in mSurface.Controls)
			{
				all.AppendLine(control.Text);
			}
			string text = all.ToString();
			PrintDocument document = new PrintDocument();
			document.PrintPage += delegate(object sender, PrintPageEventArgs e)
			{
				int chars;
				int lines;
				e.Graphics.MeasureString(text, mSurface.Font, e.MarginBounds.Size, StringFormat.GenericDefault, out chars, out lines);
				e.Graphics.DrawString(text.Substring(0, chars), mSurface.Font, Brushes.Black, e.MarginBounds, StringFormat.GenericDefault);
				text = text.Substring(chars);
				e.HasMorePages = text.Length > 0;
			};
			PrintDialog dialog = new PrintDialog();
			dialog.Document = document;
			try
			{
				if (!prompt || dialog.ShowDialog() == DialogResult.OK)
				{
					document.Print();
				}
			}
			catch (InvalidPrinterException e)
			{
				MessageBox.Show(e.Message);
			}
		}

		/// <summary>
		/// Inside a format element the element is removed; otherwise the selected text, or with no
		/// selection the block's whole content, is wrapped in a new one.
		/// </summary>
		private bool ToggleFormat(HtmlElement block, string tag, params string[] names)
		{
			XmlElement format = FormatAround(block, names);
			if (format != null)
			{
				UnwrapElement(format);
				return true;
			}
			int start;
			int length;
			mSurface.GetSelection(block, out start, out length);
			XmlElement wrapper = mDom.CreateElement(tag);
			if (length == 0 || !new BlockText(block).Wrap(start, length, wrapper))
			{
				while (block.HasChildNodes)
				{
					wrapper.AppendChild(block.FirstChild);
				}
				block.AppendChild(wrapper);
			}
			return true;
		}

		/// <summary>
		/// The format element around the caret's text, or the one element the block's content is.
		/// </summary>
		private XmlElement FormatAround(HtmlElement block, params string[] names)
		{
			int start;
			int length;
			mSurface.GetSelection(block, out start, out length);
			XmlNode node = new BlockText(block).NodeAt(start);
			for (; node != null && node != block; node = node.ParentNode)
			{
				if (Array.IndexOf(names, node.LocalName) >= 0)
				{
					return (XmlElement)node;
				}
			}
			List<HtmlElement> children = block.ChildElements();
			if (children.Count == 1 && block.ChildNodes.Count == 1 && Array.IndexOf(names, children[0].LocalName) >= 0)
			{
				return children[0];
			}
			return null;
		}

		private static void Unwrap(XmlElement block, string name)
		{
			foreach (XmlElement element in new List<XmlElement>(EnumerableOf(block.GetElementsByTagName(name))))
			{
				UnwrapElement(element);
			}
		}

		private static IEnumerable<XmlElement> EnumerableOf(XmlNodeList list)
		{
			foreach (XmlNode node in list)
			{
				yield return (XmlElement)node;
			}
		}

		internal static void UnwrapElement(XmlElement element)
		{
			while (element.HasChildNodes)
			{
				element.ParentNode.InsertBefore(element.FirstChild, element);
			}
			element.ParentNode.RemoveChild(element);
		}

		private bool CreateLink(HtmlElement block, string url)
		{
			int start;
			int length;
			mSurface.GetSelection(block, out start, out length);
			XmlElement link = mDom.CreateElement("a");
			link.SetAttribute("href", url);
			if (length > 0 && new BlockText(block).Wrap(start, length, link))
			{
				return true;
			}
			link.AppendChild(mDom.CreateTextNode(url));
			new BlockText(block).Insert(start, length, new List<XmlNode>(new XmlNode[] { link }));
			return true;
		}

		/// <summary>
		/// Inserts the image at the caret and leaves it selected.
		/// </summary>
		private bool InsertImage(HtmlElement block, string path)
		{
			int start;
			int length;
			mSurface.GetSelection(block, out start, out length);
			HtmlElement image = (HtmlElement)mDom.CreateElement("img");
			Uri uri;
			image.SetAttribute("src", Uri.TryCreate(path, UriKind.Absolute, out uri) ? uri.AbsoluteUri : path);
			if (block == EditingHost(block))
			{
				// An image typed into a region itself gets a paragraph of its own, the block the
				// editor looks for around a selected image.
				XmlElement para = mDom.CreateElement("p");
				block.AppendChild(para);
				para.AppendChild(image);
			}
			else
			{
				new BlockText(block).Insert(start, length, new List<XmlNode>(new XmlNode[] { image }));
			}
			SelectImage(image, block);
			return true;
		}

		private static HtmlElement ListItem(HtmlElement block)
		{
			for (XmlNode node = block; node is HtmlElement && EditingHost(node.ParentNode) != null; node = node.ParentNode)
			{
				if (node.LocalName == "li")
				{
					return (HtmlElement)node;
				}
			}
			return null;
		}

		private static XmlElement ListAround(HtmlElement block, string name)
		{
			HtmlElement item = ListItem(block);
			return item != null && item.ParentNode.LocalName == name ? (XmlElement)item.ParentNode : null;
		}

		/// <summary>
		/// An item of a list of this kind leaves the list and becomes the block it holds (a
		/// paragraph when it holds text); an item of the other kind changes its list's kind; any
		/// other block becomes an item of a new list, or of the list just before it.
		/// </summary>
		private bool ToggleList(HtmlElement block, string name)
		{
			HtmlElement item = ListItem(block);
			if (item != null && item.ParentNode.LocalName == name)
			{
				XmlNode list = item.ParentNode;
				XmlElement rest = mDom.CreateElement(name);
				while (item.NextSibling != null)
				{
					rest.AppendChild(item.NextSibling);
				}
				XmlNode next = list.NextSibling;
				if (rest.HasChildNodes)
				{
					list.ParentNode.InsertBefore(rest, next);
					next = rest;
				}
				List<HtmlElement> blocks = item.ChildElements();
				if (blocks.Count == 0 || !Surface.IsBlock(blocks[0].LocalName))
				{
					XmlElement para = mDom.CreateElement("p");
					while (item.HasChildNodes)
					{
						para.AppendChild(item.FirstChild);
					}
					item.AppendChild(para);
				}
				while (item.HasChildNodes)
				{
					list.ParentNode.InsertBefore(item.FirstChild, next);
				}
				list.RemoveChild(item);
				if (!list.HasChildNodes)
				{
					list.ParentNode.RemoveChild(list);
				}
			}
			else if (item != null)
			{
				XmlNode list = item.ParentNode;
				XmlElement other = mDom.CreateElement(name);
				while (list.HasChildNodes)
				{
					other.AppendChild(list.FirstChild);
				}
				list.ParentNode.ReplaceChild(other, list);
			}
			else
			{
				if (block.LocalName == "td" || block.LocalName == "th")
				{
					return false;
				}
				if (block == EditingHost(block))
				{
					block = Paragraph(block);
				}
				XmlElement newItem = mDom.CreateElement("li");
				XmlNode previous = block.PreviousSibling;
				if (previous != null && previous.LocalName == name)
				{
					previous.AppendChild(newItem);
				}
				else
				{
					XmlElement list = mDom.CreateElement(name);
					block.ParentNode.InsertBefore(list, block);
					list.AppendChild(newItem);
				}
				newItem.AppendChild(block);
			}
			return true;
		}

		/// <summary>
		/// The text typed into a region or a cell itself (its content beside its blocks) goes into
		/// a new paragraph at its start, which gets the caret.
		/// </summary>
		private HtmlElement Paragraph(HtmlElement block)
		{
			HtmlElement para = (HtmlElement)mDom.CreateElement("p");
			foreach (XmlNode node in new ChildNodeCollection(block))
			{
				if (!(node is HtmlElement && Surface.IsBlock(node.LocalName)))
				{
					para.AppendChild(node);
				}
			}
			block.InsertBefore(para, block.FirstChild);
			Caret = para;
			return para;
		}

		/// <summary>
		/// Return: the selected text goes, the block ends at the caret and what follows goes into
		/// a new block of the same kind after it, which gets the caret. In a region or a cell
		/// itself, the text first gets its paragraph.
		/// </summary>
		internal void NewParagraph(HtmlElement block, int start, int length)
		{
			if (block == EditingHost(block) || block.LocalName == "td" || block.LocalName == "th")
			{
				block = Paragraph(block);
			}
			XmlElement mark = mDom.CreateElement("br");
			new BlockText(block).Insert(start, length, new List<XmlNode>(new XmlNode[] { mark }));
			XmlNode first = mark;
			XmlNode parent;
			do
			{
				parent = first.ParentNode;
				XmlNode part = parent.CloneNode(false);
				while (first != null)
				{
					XmlNode next = first.NextSibling;
					part.AppendChild(first);
					first = next;
				}
				parent.ParentNode.InsertAfter(part, parent);
				first = part;
			}
			while (parent != block);
			mark.ParentNode.RemoveChild(mark);
			Select((HtmlElement)first);
		}

		/// <summary>
		/// A list item moves into a list inside the item before it; another block moves into a
		/// blockquote.
		/// </summary>
		private bool Indent(HtmlElement block)
		{
			HtmlElement item = ListItem(block);
			if (item != null)
			{
				XmlNode previous = item.PreviousSibling;
				if (previous == null || previous.LocalName != "li")
				{
					return false;
				}
				XmlNode inner = previous.LastChild;
				if (inner == null || inner.LocalName != item.ParentNode.LocalName)
				{
					inner = mDom.CreateElement(item.ParentNode.LocalName);
					previous.AppendChild(inner);
				}
				inner.AppendChild(item);
				return true;
			}
			if (block == EditingHost(block))
			{
				return false;
			}
			XmlElement quote = mDom.CreateElement("blockquote");
			block.ParentNode.ReplaceChild(quote, block);
			quote.AppendChild(block);
			return true;
		}

		/// <summary>
		/// Undoes Indent: an item of an inner list moves after the item holding that list; a block
		/// leaves its blockquote.
		/// </summary>
		private bool Outdent(HtmlElement block)
		{
			HtmlElement item = ListItem(block);
			XmlNode moved = item;
			XmlNode outer = item == null ? null : item.ParentNode.ParentNode;
			if (item == null || outer.LocalName != "li")
			{
				moved = block;
				outer = block.ParentNode;
				if (outer.LocalName != "blockquote")
				{
					return false;
				}
			}
			XmlNode container = moved.ParentNode;
			outer.ParentNode.InsertAfter(moved, outer);
			if (!container.HasChildNodes)
			{
				container.ParentNode.RemoveChild(container);
			}
			return true;
		}

		#endregion

		#region Connection points

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			ConnectionPoint point;
			if (!mConnectionPoints.TryGetValue(riid, out point))
			{
				throw new COMException("No such connection point.", unchecked((int)0x80040200));
			}
			ppCP = point;
		}

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
		{
			throw new NotSupportedException();
		}

		#endregion
	}

	/// <summary>
	/// Keeps the sinks advised on one outgoing interface. A sink advised twice is called once.
	/// </summary>
	internal class ConnectionPoint : IConnectionPoint
	{
		private IConnectionPointContainer mContainer;
		private Guid mInterface;
		private Dictionary<int, object> mSinks = new Dictionary<int, object>();
		private int mNextCookie = 1;

		internal ConnectionPoint(IConnectionPointContainer container, Guid iid)
		{
			mContainer = container;
			mInterface = iid;
		}

		internal List<object> Sinks
		{
			get
			{
				List<object> sinks = new List<object>();
				foreach (object sink in mSinks.Values)
				{
					if (!sinks.Contains(sink))
					{
						sinks.Add(sink);
					}
				}
				return sinks;
			}
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			pdwCookie = mNextCookie++;
			mSinks[pdwCookie] = pUnkSink;
		}

		public void Unadvise(int dwCookie)
		{
			mSinks.Remove(dwCookie);
		}

		public void GetConnectionInterface(out Guid pIID)
		{
			pIID = mInterface;
		}

		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
		{
			ppCPC = mContainer;
		}

		public void EnumConnections(out IEnumConnections ppEnum)
		{
			throw new NotSupportedException();
		}
	}
}
