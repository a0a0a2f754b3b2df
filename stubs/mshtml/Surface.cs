// Stand-in for Internet Explorer's MSHTML editing engine: its window. There is no HTML layout
// here; the document shows as a plain column of its blocks (paragraphs, headings, list items,
// table cells side by side in their rows): a label for a block outside the editable regions, a
// text box for a block inside one, a small label for each image. The focused text box is the
// document's selection; typing changes the block's text in the document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace mshtml
{
	internal class Surface : Panel
	{
		private static readonly string[] BlockTags = { "address", "blockquote", "center", "div", "dl", "dt", "dd", "h1", "h2", "h3",
			"h4", "h5", "h6", "hr", "li", "ol", "ul", "p", "pre", "table", "thead", "tbody", "tfoot", "tr", "td", "th", "colgroup", "caption" };
		private static readonly string[] TextBlockTags = { "address", "blockquote", "center", "div", "dt", "dd", "h1", "h2", "h3",
			"h4", "h5", "h6", "li", "p", "pre", "td", "th", "caption" };

		private EditDocument mDocument;
		private Dictionary<XmlElement, TextBox> mBoxes = new Dictionary<XmlElement, TextBox>();
		private bool mRebuildPending;
		private bool mRebuilding;
		private bool mTyping;
		private bool mFocusCaret;

		public Surface(EditDocument document)
		{
			mDocument = document;
			AutoScroll = true;
			BackColor = Color.WhiteSmoke;
		}

		internal static bool IsBlock(string name)
		{
			return Array.IndexOf(BlockTags, name) >= 0;
		}

		/// <summary>
		/// The focused block's text box, or the surface itself.
		/// </summary>
		internal IntPtr InputHandle
		{
			get
			{
				TextBox box;
				HtmlElement block = mDocument.CaretBlock;
				return block != null && mBoxes.TryGetValue(block, out box) ? box.Handle : Handle;
			}
		}

		#region Showing the document

		/// <summary>
		/// The document changed: it is shown again once the current event is handled. Changes made
		/// by typing are already on screen.
		/// </summary>
		internal void Changed()
		{
			if (!mTyping && !mRebuildPending && IsHandleCreated)
			{
				mRebuildPending = true;
				BeginInvoke(new MethodInvoker(Rebuild));
			}
		}

		internal void Reload()
		{
			Rebuild();
		}

		internal void FocusCaret()
		{
			mFocusCaret = true;
			if (!mRebuildPending)
			{
				Rebuild();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Rebuild();
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			Changed();
		}

		protected override void OnContextMenuStripChanged(EventArgs e)
		{
			base.OnContextMenuStripChanged(e);
			foreach (Control control in Controls)
			{
				control.ContextMenuStrip = ContextMenuStrip;
			}
		}

		private void Rebuild()
		{
			mRebuildPending = false;
			if (IsDisposed)
			{
				return;
			}
			bool focus = ContainsFocus || mFocusCaret;
			mFocusCaret = false;
			TextBox box;
			HtmlElement caret = mDocument.CaretBlock;
			int start = int.MaxValue;
			int length = 0;
			if (caret != null && mBoxes.TryGetValue(caret, out box))
			{
				start = box.SelectionStart;
				length = box.SelectionLength;
			}
			mRebuilding = true;
			SuspendLayout();
			Point scroll = AutoScrollPosition;
			AutoScrollPosition = Point.Empty;
			List<Control> old = new List<Control>();
			foreach (Control control in Controls)
			{
				old.Add(control);
			}
			Controls.Clear();
			foreach (Control control in old)
			{
				control.Dispose();
			}
			mBoxes.Clear();
			Place(mDocument.Body, 6, 6, ClientSize.Width - 12 - SystemInformation.VerticalScrollBarWidth);
			AutoScrollPosition = new Point(-scroll.X, -scroll.Y);
			ResumeLayout();

			// The caret keeps its place in its block, or goes to the end of a new one.
			if (focus && caret != null && mBoxes.TryGetValue(caret, out box))
			{
				box.Focus();
				start = Math.Min(start, box.Text.Length);
				box.Select(start, Math.Min(length, box.Text.Length - start));
			}
			mRebuilding = false;
			// The old text boxes are gone: the input goes to the new one, or to the surface.
			mDocument.InputWindowChanged();
		}

		/// <summary>
		/// Places an element's blocks from y down and returns the height used.
		/// </summary>
		private int Place(XmlElement element, int x, int y, int width)
		{
			string name = element.LocalName;
			if (name == "head" || name == "script" || name == "style" || width < 20)
			{
				return 0;
			}
			if (name == "tr")
			{
				List<HtmlElement> cells = ((HtmlElement)element).ChildElements("td", "th");
				int height = 0;
				for (int i = 0; i < cells.Count; i++)
				{
					height = Math.Max(height, Place(cells[i], x + i * width / cells.Count, y, width / cells.Count - 2));
				}
				return height;
			}
			if (element.SelectSingleNode(".//*[" + BlockTest() + "]") == null)
			{
				return Array.IndexOf(TextBlockTags, name) >= 0 ? AddBlock((HtmlElement)element, x, y, width) : 0;
			}
			int indent = name == "ul" || name == "ol" || name == "blockquote" || name == "dd" ? 20 : 0;
			int used = 0;
			// Text beside the blocks (typed before a table or an image was put in) shows first.
			if (Array.IndexOf(TextBlockTags, name) >= 0 && new BlockText(element).Text.Trim().Length > 0)
			{
				used = AddBlock((HtmlElement)element, x + indent, y, width - indent);
			}
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					used += Place((XmlElement)child, x + indent, y + used, width - indent);
				}
			}
			return used;
		}

		private static string BlockTest()
		{
			return "self::" + string.Join(" or self::", BlockTags);
		}

		/// <summary>
		/// A predicate for the nodes of a block's own content, outside the blocks it holds.
		/// </summary>
		internal static string OwnContent(XmlElement block)
		{
			return "[count(ancestor::*[" + BlockTest() + "]) = " + block.SelectNodes("ancestor-or-self::*[" + BlockTest() + "]").Count + "]";
		}

		/// <summary>
		/// A text box for a block in an editable region, else a label; then its images.
		/// </summary>
		private int AddBlock(HtmlElement block, int x, int y, int width)
		{
			string text = new BlockText(block).Text;
			string align = new HtmlStyle(block).Get("text-align");
			Font font = FontFor(block);
			int height = TextRenderer.MeasureText(text + " ", font, new Size(width - 8, 0), TextFormatFlags.WordBreak).Height + 8;
			Control control;
			if (EditDocument.EditingHost(block) != null)
			{
				TextBox box = new TextBox();
				box.Multiline = true;
				box.WordWrap = true;
				box.AcceptsReturn = block.LocalName == "pre";
				// Without Mono's own Undo/Cut/Copy/Paste menu, the editor's menu shows.
				box.ContextMenu = null;
				box.TextAlign = align == "center" ? HorizontalAlignment.Center : align == "right" ? HorizontalAlignment.Right : HorizontalAlignment.Left;
				box.Text = text;
				box.Tag = block;
				box.Enter += new EventHandler(Box_Enter);
				box.KeyDown += new KeyEventHandler(Box_KeyDown);
				box.MouseDown += new MouseEventHandler(Box_MouseDown);
				box.TextChanged += new EventHandler(Box_TextChanged);
				mBoxes[block] = box;
				control = box;
			}
			else
			{
				Label label = new Label();
				label.Text = text;
				label.TextAlign = align == "center" ? ContentAlignment.TopCenter : align == "right" ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
				control = label;
			}
			control.Font = font;
			control.Location = new Point(x, y + AutoScrollPosition.Y);
			control.Size = new Size(width, height);
			control.ContextMenuStrip = ContextMenuStrip;
			Controls.Add(control);
			int used = height + 4;

			foreach (XmlNode node in block.SelectNodes(".//img" + OwnContent(block)))
			{
				Label image = new Label();
				image.AutoSize = true;
				image.BorderStyle = BorderStyle.FixedSingle;
				image.Text = "[image " + Path.GetFileName(((HtmlElement)node).src) + "]";
				image.Tag = node;
				image.Location = new Point(x + 8, y + used + AutoScrollPosition.Y);
				image.Click += new EventHandler(Image_Click);
				image.ContextMenuStrip = ContextMenuStrip;
				if (node == mDocument.SelectedImage)
				{
					image.BackColor = SystemColors.Highlight;
				}
				Controls.Add(image);
				used += image.PreferredHeight + 6;
			}
			return used;
		}

		private static Font FontFor(XmlElement block)
		{
			switch (block.LocalName)
			{
				case "h1":
					return new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
				case "h2":
					return new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
				case "h3":
					return new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
				case "h4":
				case "h5":
				case "h6":
				case "th":
					return new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);
				case "pre":
					return new Font(FontFamily.GenericMonospace, 10);
			}
			return block.GetAttribute("class") == "othertitle" ? new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold)
				: new Font(FontFamily.GenericSansSerif, 10);
		}

		#endregion

		#region Editing

		private void Box_Enter(object sender, EventArgs e)
		{
			if (!mRebuilding)
			{
				mDocument.SetCaret((HtmlElement)((TextBox)sender).Tag);
			}
		}

		/// <summary>
		/// A right click too puts the caret in the block, before the context menu opens.
		/// </summary>
		private void Box_MouseDown(object sender, MouseEventArgs e)
		{
			((TextBox)sender).Focus();
		}

		/// <summary>
		/// Return outside pre starts a new paragraph.
		/// </summary>
		private void Box_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox box = (TextBox)sender;
			if (e.KeyData == Keys.Return && !box.AcceptsReturn)
			{
				int start;
				int length;
				GetSelection((HtmlElement)box.Tag, out start, out length);
				mDocument.NewParagraph((HtmlElement)box.Tag, start, length);
				e.SuppressKeyPress = true;
			}
		}

		private void Image_Click(object sender, EventArgs e)
		{
			HtmlElement image = (HtmlElement)((Label)sender).Tag;
			for (XmlNode node = image.ParentNode; node is HtmlElement; node = node.ParentNode)
			{
				if (mBoxes.ContainsKey((XmlElement)node))
				{
					mDocument.SelectImage(image, (HtmlElement)node);
					break;
				}
			}
			foreach (Control control in Controls)
			{
				if (control is Label && control.Tag is HtmlElement && ((HtmlElement)control.Tag).LocalName == "img")
				{
					control.BackColor = control == sender ? SystemColors.Highlight : BackColor;
				}
			}
		}

		/// <summary>
		/// The change between the text the box showed and its new text is made in the block.
		/// </summary>
		private void Box_TextChanged(object sender, EventArgs e)
		{
			TextBox box = (TextBox)sender;
			HtmlElement block = (HtmlElement)box.Tag;
			BlockText shown = new BlockText(block);
			string before = shown.Text;
			string after = box.Text;
			int start = 0;
			while (start < before.Length && start < after.Length && before[start] == after[start])
			{
				start++;
			}
			int end = 0;
			while (end < before.Length - start && end < after.Length - start && before[before.Length - 1 - end] == after[after.Length - 1 - end])
			{
				end++;
			}
			mTyping = true;
			try
			{
				shown.Replace(start, before.Length - start - end, after.Substring(start, after.Length - start - end));
			}
			finally
			{
				mTyping = false;
			}
			string now = new BlockText(block).Text;
			if (now != after)
			{
				int caret = box.SelectionStart;
				box.Text = now;
				box.SelectionStart = Math.Min(caret, now.Length);
			}
		}

		internal void GetSelection(XmlElement block, out int start, out int length)
		{
			TextBox box;
			start = 0;
			length = 0;
			if (mBoxes.TryGetValue(block, out box) && box.Text == new BlockText(block).Text)
			{
				start = Math.Min(box.SelectionStart, box.Text.Length);
				length = Math.Min(box.SelectionLength, box.Text.Length - start);
			}
		}

		internal void DeleteSelectedText(XmlElement block)
		{
			TextBox box;
			if (mBoxes.TryGetValue(block, out box))
			{
				box.SelectedText = string.Empty;
			}
		}

		internal void SelectAllText(XmlElement block)
		{
			TextBox box;
			if (mBoxes.TryGetValue(block, out box))
			{
				box.SelectAll();
			}
		}

		internal void UndoText(XmlElement block)
		{
			TextBox box;
			if (mBoxes.TryGetValue(block, out box) && box.CanUndo)
			{
				box.Undo();
			}
		}

		#endregion
	}
}
