// Stand-in for Internet Explorer's MSHTML editing engine: text ranges over the document tree and
// the text of one block as its text box shows it. A range runs between element edges (before an
// element's content, or after it); the caret is a point inside the focused block, carrying the
// text selection of that block's text box.
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace mshtml
{
	internal class TxtRange : IHTMLTxtRange
	{
		// Edges: 0 before the element's content, 1 inside it at the caret, 2 after its content.
		private EditDocument mDocument;
		private XmlElement mStart;
		private int mStartEdge;
		private XmlElement mEnd;
		private int mEndEdge;

		internal int TextStart;
		internal int TextLength;

		internal TxtRange(EditDocument document, HtmlElement element)
		{
			mDocument = document;
			moveToElementText(element);
		}

		internal TxtRange(EditDocument document, HtmlElement block, int textStart, int textLength)
		{
			mDocument = document;
			mStart = mEnd = block;
			mStartEdge = mEndEdge = 1;
			TextStart = textStart;
			TextLength = textLength;
		}

		internal bool IsCollapsed
		{
			get { return StartPosition == EndPosition; }
		}

		private int StartPosition
		{
			get { return Position(mStart, mStartEdge); }
		}

		private int EndPosition
		{
			get { return Position(mEnd, mEndEdge); }
		}

		/// <summary>
		/// Numbers the element edges in document order: each element's start edge, then its
		/// content, then its end edge. Elements outside the document have no position (-1).
		/// </summary>
		private int Position(XmlElement element, int edge)
		{
			int counter = 0;
			int position = -1;
			Number(mDocument.Dom.DocumentElement, element, edge, ref counter, ref position);
			return position;
		}

		private static void Number(XmlNode node, XmlElement element, int edge, ref int counter, ref int position)
		{
			if (node == element && edge < 2)
			{
				position = counter + edge;
			}
			counter += 2;
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child is XmlElement && position < 0)
				{
					Number(child, element, edge, ref counter, ref position);
				}
			}
			if (node == element && edge == 2)
			{
				position = counter;
			}
			counter += 2;
		}

		public IHTMLElement parentElement()
		{
			int start = StartPosition;
			int end = EndPosition;
			for (XmlNode node = mStart; node is XmlElement; node = node.ParentNode)
			{
				if (Position((XmlElement)node, 0) <= start && end <= Position((XmlElement)node, 2))
				{
					return (IHTMLElement)node;
				}
			}
			return mDocument.body;
		}

		public IHTMLTxtRange duplicate()
		{
			return (TxtRange)MemberwiseClone();
		}

		public bool inRange(IHTMLTxtRange range)
		{
			TxtRange other = (TxtRange)range;
			return StartPosition <= other.StartPosition && other.EndPosition <= EndPosition;
		}

		public void collapse(bool Start)
		{
			if (Start)
			{
				mEnd = mStart;
				mEndEdge = mStartEdge;
			}
			else
			{
				mStart = mEnd;
				mStartEdge = mEndEdge;
			}
		}

		public void moveToElementText(IHTMLElement element)
		{
			mStart = mEnd = (XmlElement)element;
			mStartEdge = 0;
			mEndEdge = 2;
			TextStart = TextLength = 0;
		}

		/// <summary>
		/// how is "StartToStart", "StartToEnd", "EndToStart" or "EndToEnd": this range's end point
		/// named first is set to SourceRange's end point named second.
		/// </summary>
		public void setEndPoint(string how, IHTMLTxtRange SourceRange)
		{
			TxtRange source = (TxtRange)SourceRange;
			XmlElement element = how.EndsWith("ToStart") ? source.mStart : source.mEnd;
			int edge = how.EndsWith("ToStart") ? source.mStartEdge : source.mEndEdge;
			if (how.StartsWith("Start"))
			{
				mStart = element;
				mStartEdge = edge;
			}
			else
			{
				mEnd = element;
				mEndEdge = edge;
			}
		}

		public int compareEndPoints(string how, IHTMLTxtRange SourceRange)
		{
			TxtRange source = (TxtRange)SourceRange;
			int mine = how.StartsWith("Start") ? StartPosition : EndPosition;
			int theirs = how.EndsWith("ToStart") ? source.StartPosition : source.EndPosition;
			return mine.CompareTo(theirs);
		}

		/// <summary>
		/// The range's first element becomes the focused block.
		/// </summary>
		public void select()
		{
			mDocument.Select((HtmlElement)mStart);
		}

		public void pasteHTML(string html)
		{
			mDocument.Paste(this, html);
		}
	}

	internal class ControlRange : IHTMLControlRange
	{
		private HtmlElement mElement;

		internal ControlRange(HtmlElement element)
		{
			mElement = element;
		}

		public IHTMLElement commonParentElement()
		{
			return mElement;
		}
	}

	/// <summary>
	/// A block's text as its text box shows it: the text nodes of the block's own content (outside
	/// the blocks it holds) one after another, where a white-space run holding a line break or tab
	/// shows as one space, and not at all at either end (pre shows everything). Edits in those
	/// terms are made on the text nodes; text inside a non-editable element (a field) is never
	/// changed, only removed with its element.
	/// </summary>
	internal class BlockText
	{
		private XmlElement mBlock;
		private List<XmlText> mNodes = new List<XmlText>();
		private List<int> mNodeStarts = new List<int>();
		private List<int> mMap = new List<int>();
		private int mLength;

		public readonly string Text;

		public BlockText(XmlElement block)
		{
			mBlock = block;
			StringBuilder all = new StringBuilder();
			foreach (XmlNode node in block.SelectNodes(".//text()" + Surface.OwnContent(block)))
			{
				mNodes.Add((XmlText)node);
				mNodeStarts.Add(all.Length);
				all.Append(node.Value);
			}
			string text = all.ToString();
			mLength = text.Length;
			bool pre = block.SelectSingleNode("ancestor-or-self::pre") != null;

			StringBuilder shown = new StringBuilder();
			int end = 0;
			int i = 0;
			while (i < text.Length)
			{
				int j = i;
				bool breaking = false;
				while (!pre && j < text.Length && IsSpace(text[j]))
				{
					breaking |= text[j] != ' ';
					j++;
				}
				if (j == i || !breaking)
				{
					for (int k = i; k < (j == i ? i + 1 : j); k++)
					{
						mMap.Add(k);
						shown.Append(text[k]);
					}
					end = j == i ? i + 1 : j;
					i = end;
				}
				else
				{
					if (shown.Length > 0 && j < text.Length)
					{
						mMap.Add(i);
						shown.Append(' ');
						end = j;
					}
					i = j;
				}
			}
			mMap.Add(end);
			Text = shown.ToString();
		}

		private static bool IsSpace(char c)
		{
			return c == ' ' || c == '\t' || c == '\r' || c == '\n';
		}

		/// <summary>
		/// The element, inside the block, whose contenteditable is false around node.
		/// </summary>
		private XmlElement Locked(XmlNode node)
		{
			for (node = node.ParentNode; node != null && node != mBlock; node = node.ParentNode)
			{
				if (((XmlElement)node).GetAttribute("contenteditable").ToLowerInvariant() == "false")
				{
					return (XmlElement)node;
				}
			}
			return null;
		}

		/// <summary>
		/// The text node holding the character at a position of the whole text (the last node at
		/// the end), and the offset in it.
		/// </summary>
		private int NodeIndexAt(int offset)
		{
			for (int k = 0; k < mNodes.Count; k++)
			{
				if (offset < mNodeStarts[k] + mNodes[k].Length)
				{
					return k;
				}
			}
			return mNodes.Count - 1;
		}

		public XmlNode NodeAt(int start)
		{
			int k = NodeIndexAt(mMap[System.Math.Min(start, Text.Length)]);
			return k < 0 ? null : mNodes[k];
		}

		/// <summary>
		/// Replaces length shown characters from start with text.
		/// </summary>
		public void Replace(int start, int length, string text)
		{
			int from = mMap[start];
			int to = mMap[start + length];
			List<XmlNode> inserted = new List<XmlNode>();
			if (text.Length > 0)
			{
				inserted.Add(mBlock.OwnerDocument.CreateTextNode(text));
			}
			Edit(from, to, inserted);
		}

		/// <summary>
		/// Puts nodes in place of length shown characters from start.
		/// </summary>
		public void Insert(int start, int length, List<XmlNode> nodes)
		{
			Edit(mMap[start], mMap[start + length], nodes);
		}

		private void Edit(int from, int to, List<XmlNode> nodes)
		{
			// Where the new nodes go, found before anything is removed: into a text node, or next
			// to a non-editable element.
			int k = NodeIndexAt(from);
			XmlText anchor = k < 0 ? null : mNodes[k];
			int anchorOffset = k < 0 ? 0 : from - mNodeStarts[k];
			XmlElement locked = anchor == null ? null : Locked(anchor);
			XmlNode lockedParent = locked == null ? null : locked.ParentNode;
			XmlNode lockedNext = locked == null ? null : anchorOffset == 0 && from < mLength ? locked : locked.NextSibling;

			for (int n = 0; n < mNodes.Count; n++)
			{
				int a = System.Math.Max(from, mNodeStarts[n]);
				int b = System.Math.Min(to, mNodeStarts[n] + mNodes[n].Length);
				if (a < b)
				{
					XmlElement element = Locked(mNodes[n]);
					if (element == null)
					{
						mNodes[n].DeleteData(a - mNodeStarts[n], b - a);
					}
					else if (element.ParentNode != null)
					{
						if (lockedNext == element)
						{
							lockedNext = element.NextSibling;
						}
						element.ParentNode.RemoveChild(element);
					}
				}
			}

			foreach (XmlNode node in nodes)
			{
				if (anchor == null)
				{
					mBlock.AppendChild(node);
				}
				else if (locked != null)
				{
					lockedParent.InsertBefore(node, lockedNext);
				}
				else if (node is XmlText && anchorOffset <= anchor.Length)
				{
					anchor.InsertData(anchorOffset, node.Value);
					anchorOffset += node.Value.Length;
				}
				else if (anchorOffset == 0)
				{
					anchor.ParentNode.InsertBefore(node, anchor);
				}
				else
				{
					if (anchorOffset < anchor.Length)
					{
						anchor.SplitText(anchorOffset);
					}
					anchor.ParentNode.InsertAfter(node, anchor);
					// Whatever follows goes after the inserted node.
					XmlText next = anchor.OwnerDocument.CreateTextNode(string.Empty);
					node.ParentNode.InsertAfter(next, node);
					anchor = next;
					anchorOffset = 0;
				}
			}
			RemoveEmpty(mBlock);
		}

		/// <summary>
		/// Drops empty text nodes and the inline elements left empty.
		/// </summary>
		private static void RemoveEmpty(XmlNode parent)
		{
			foreach (XmlNode node in new List<XmlNode>(EnumerableOf(parent.ChildNodes)))
			{
				RemoveEmpty(node);
				bool inline = node is XmlElement && System.Array.IndexOf(new string[] { "a", "b", "strong", "i", "em", "u", "sub", "sup", "span", "font" }, node.LocalName) >= 0;
				if ((node is XmlText && node.Value.Length == 0) || (inline && !node.HasChildNodes))
				{
					parent.RemoveChild(node);
				}
			}
		}

		private static IEnumerable<XmlNode> EnumerableOf(XmlNodeList list)
		{
			foreach (XmlNode node in list)
			{
				yield return node;
			}
		}

		/// <summary>
		/// Wraps the selected characters when they lie in one editable text node.
		/// </summary>
		public bool Wrap(int start, int length, XmlElement wrapper)
		{
			int from = mMap[start];
			int to = mMap[start + length];
			int k = NodeIndexAt(from);
			if (k < 0 || to > mNodeStarts[k] + mNodes[k].Length || Locked(mNodes[k]) != null)
			{
				return false;
			}
			XmlText node = mNodes[k];
			if (from > mNodeStarts[k])
			{
				node = node.SplitText(from - mNodeStarts[k]);
			}
			if (to - from < node.Length)
			{
				node.SplitText(to - from);
			}
			node.ParentNode.ReplaceChild(wrapper, node);
			wrapper.AppendChild(node);
			return true;
		}
	}
}
