/*
 * Tests for the annotation editor, hosted in a shown form, that edit a bound DocBook region and
 * read it back through ExportXml. The constructor imports Region with a cached image and pumps
 * messages until the editor has built its child control. The tests then find that control's text
 * boxes by their text, focus them, and call editor commands. After each command the tests pump
 * messages again, then export and query the DocBook with XPath. Several checks read the a:type
 * attribute, which records how a region was changed.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.XmlEditor;
using mshtml;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	/// <summary>
	/// The annotation editor in a form, on the MSHTML stand-in: a region bound for editing, as the
	/// templates bind it.
	/// </summary>
	public sealed class EditorTests : IDisposable
	{
		/// <summary>
		/// The region holds two editable sections bound to "property:Remarks" and
		/// "property:Example". The first has a heading, a paragraph, a list, a two-column table and
		/// an image. The second is empty, and the tests reach it through the last empty text box.
		/// "IMAGE" is a placeholder that the constructor replaces with a cache key.
		/// </summary>
		private const string Region = "<d:section xmlns:d='http://docbook.org/ns/docbook' xmlns:a='http://www.w3.org/1999/xlink'>"
			+ "<d:section a:role='http://jaltetor.com/bind/edit' a:href='property:Remarks' a:type='default'>"
			+ "<d:bridgehead renderas='sect2'>Heading</d:bridgehead><d:para>First paragraph.</d:para>"
			+ "<d:itemizedlist><d:listitem><d:para>One</d:para></d:listitem></d:itemizedlist>"
			+ "<d:informaltable><d:col width='50%'/><d:col width='50%'/><d:tbody><d:tr><d:td>a</d:td><d:td>1</d:td></d:tr></d:tbody></d:informaltable>"
			+ "<d:para><d:mediaobject><d:imageobject><d:imagedata fileref='IMAGE'/></d:imageobject></d:mediaobject></d:para>"
			+ "</d:section><d:section a:role='http://jaltetor.com/bind/edit' a:href='property:Example' a:type='default'/></d:section>";

		private Form mForm = new Form();
		private XmlEditorControl mEditor = new XmlEditorControl();
		private ImageCache mCache = new ImageCache();
		private int mTextChanged;
		private string mDocBook;

		public EditorTests()
		{
			mEditor.Dock = DockStyle.Fill;
			mForm.Controls.Add(mEditor);
			// Counts every TextChanged, so a test can check that the event was raised at all.
			mEditor.TextChanged += delegate { mTextChanged++; };
			mForm.Show();
			// The 8 by 4 bitmap is stored first, so the imagedata fileref points to a real cache
			// key.
			string key = mCache.PutImage(new Bitmap(8, 4), "pic.png", "Imported Images");
			mDocBook = Region.Replace("IMAGE", key);
			mEditor.ImportXml(mDocBook, mCache, "Title");
			// The editor shows its document once its activation timer has run.
			for (int i = 0; i < 200 && mEditor.Controls.Count == 0; i++)
			{
				Fixtures.Pump();
			}
		}

		/// <summary>
		/// The form goes first, then the cache that the editor's images came from.
		/// </summary>
		public void Dispose()
		{
			mForm.Dispose();
			mCache.Close();
		}

		/// <summary>
		/// Looks only at the text boxes of the editor's first child control. An exact match wins;
		/// otherwise the first box containing the text is used, and First throws if no box matches.
		/// </summary>
		private TextBox Box(string text)
		{
			TextBox[] boxes = mEditor.Controls[0].Controls.OfType<TextBox>().ToArray();
			return boxes.FirstOrDefault(b => b.Text == text) ?? boxes.First(b => b.Text.Contains(text));
		}

		/// <summary>
		/// Pumping after the focus lets the editor see the new selection before the next command
		/// uses it.
		/// </summary>
		private void Focus(string text)
		{
			Box(text).Focus();
			Fixtures.Pump();
		}

		/// <summary>
		/// The prefixes "d" and "a" match the DocBook and XLink namespaces declared in Region.
		/// </summary>
		private XmlDocument Export(out XmlNamespaceManager ns)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(mEditor.ExportXml(mCache));
			ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("d", "http://docbook.org/ns/docbook");
			ns.AddNamespace("a", "http://www.w3.org/1999/xlink");
			return doc;
		}

		[Fact]
		public void LoadAndExportWithoutEditsKeepTheDocBook()
		{
			// A host that changes how its form is shown recreates the editor's window.
			int created = 0;
			// Changing ShowInTaskbar makes the form recreate its window. The test expects exactly
			// one new editor handle, and then an export with no change and a:type still "default".
			mEditor.HandleCreated += delegate { created++; };
			mForm.ShowInTaskbar = false;
			Fixtures.Pump();
			Assert.Equal(1, created);
			XmlDocument expected = new XmlDocument();
			expected.LoadXml(mDocBook);
			XmlNamespaceManager ns;
			XmlDocument exported = Export(out ns);
			Assert.Equal(expected.DocumentElement.InnerXml, exported.DocumentElement.InnerXml);
			Assert.Equal("default", exported.SelectSingleNode("//@a:type", ns).Value);
		}

		[Fact]
		public void TypingInABlockRaisesTextChangedAndMarksTheRegion()
		{
			// A change notice with nothing edited must leave the body with no class. After a real
			// edit, the export marks the region "annotated".
			mEditor.ClearSelection();
			mEditor.InvokeTextChanged();
			Assert.Null(mEditor.Document.body.className);
			Focus("First");
			Assert.True(mEditor.IsSelectionEditable());
			Box("First").Text = "First edited paragraph.";
			mEditor.InvokeTextChanged();
			XmlNamespaceManager ns;
			XmlDocument doc = Export(out ns);
			Assert.True(mTextChanged > 0);
			Assert.NotNull(doc.SelectSingleNode("//d:para[.='First edited paragraph.']", ns));
			Assert.Equal("annotated", doc.SelectSingleNode("//@a:type", ns).Value);
		}

		[Fact]
		public void TableCommandsChangeRowsColumnsAndTables()
		{
			XmlNamespaceManager ns;
			// Cell "a" is focused again after the row insert, so the column insert works from the
			// first row. The first row then has three cells.
			Focus("a");
			Assert.True(mEditor.IsInsideTable());
			mEditor.InsertRowsBelow();
			Focus("a");
			mEditor.InsertColumnsRight();
			Fixtures.Pump();
			XmlDocument doc = Export(out ns);
			Assert.Equal(2, doc.SelectNodes("//d:tr", ns).Count);
			Assert.Equal(3, doc.SelectNodes("//d:tr[1]/d:td", ns).Count);
			// Box matches the cell text "1" exactly before any partial match, so this focuses the
			// second original column.
			Focus("1");
			mEditor.DeleteColumns();
			Fixtures.Pump();
			Assert.Equal(2, Export(out ns).SelectNodes("//d:tr[1]/d:td", ns).Count);
			Focus("a");
			mEditor.DeleteTable();
			Fixtures.Pump();
			Assert.Null(Export(out ns).SelectSingleNode("//d:informaltable", ns));
			Focus("First");
			// Inserted at the paragraph after the old table is deleted. The test expects three col
			// elements from these arguments.
			mEditor.InsertTable(2, 3, true);
			Fixtures.Pump();
			Assert.Equal(3, Export(out ns).SelectNodes("//d:informaltable/d:col", ns).Count);
		}

		[Fact]
		public void StyleAndFieldCommandsChangeTheDocument()
		{
			XmlNamespaceManager ns;
			Focus("First");
			// Turns the focused paragraph into a sect1 bridgehead while keeping its text.
			Assert.True(mEditor.SetStyle("sect1"));
			Fixtures.Pump();
			Assert.NotNull(Export(out ns).SelectSingleNode("//d:bridgehead[@renderas='sect1'][.='First paragraph.']", ns));
			Focus("Heading");
			Assert.True(mEditor.InsertField("page-number", "Current Page Number", "#"));
			Fixtures.Pump();
			Assert.NotNull(Export(out ns).SelectSingleNode("//processing-instruction('twfield')", ns));
			Focus("One");
			// Numbering changes the existing itemized list into an ordered list and keeps its
			// item.
			mEditor.SelectionNumbering = true;
			Fixtures.Pump();
			Assert.NotNull(Export(out ns).SelectSingleNode("//d:orderedlist/d:listitem[d:para='One']", ns));
			// The last empty text box is the empty Example region, so the image is expected as a
			// mediaobject in a new para there.
			mEditor.Controls[0].Controls.OfType<TextBox>().Last(b => b.Text.Length == 0).Focus();
			Fixtures.Pump();
			string key = mCache.PutImage(new Bitmap(6, 3), "inserted.png", "Imported Images");
			Assert.True(mEditor.InsertImage(mCache.GetImagePath(key), 3, 6));
			Fixtures.Pump();
			Assert.NotNull(Export(out ns).SelectSingleNode("//d:section[@a:href='property:Example']/d:para/d:mediaobject//d:imagedata[@fileref='" + key + "']", ns));
			// An image in a table cell is left selected too.
			Focus("a");
			Assert.True(mEditor.InsertImage(mCache.GetImagePath(key), 3, 6));
			Fixtures.Pump();
			Assert.NotNull(Export(out ns).SelectSingleNode("//d:td//d:imagedata[@fileref='" + key + "']", ns));
		}

		[Fact]
		public void TypedTextStaysBesideATableAndTakesAListAndReturn()
		{
			XmlNamespaceManager ns;
			// The empty Example region again. Its text must still be there after a table is
			// inserted beside it.
			TextBox region = mEditor.Controls[0].Controls.OfType<TextBox>().Last(b => b.Text.Length == 0);
			region.Focus();
			Fixtures.Pump();
			region.Text = "Typed";
			Assert.True(mEditor.InsertTable(1, 2, false));
			Fixtures.Pump();
			Assert.Contains(mEditor.Controls[0].Controls.OfType<TextBox>(), b => b.Text == "Typed");
			Focus("Typed");
			mEditor.SelectionBullets = true;
			Fixtures.Pump();
			Assert.NotNull(Export(out ns).SelectSingleNode("//d:section[@a:href='property:Example']/d:itemizedlist/d:listitem[d:para='Typed']", ns));
			Focus("First");
			TextBox first = Box("First");
			first.Select(first.Text.Length, 0);
			// Return as the text box gets it from the keyboard (WM_KEYDOWN).
			Message key = Message.Create(first.Handle, 0x100, (IntPtr)Keys.Return, IntPtr.Zero);
			first.WindowTarget.OnMessage(ref key);
			Fixtures.Pump();
			// The Return key moves focus to a new text box, so the box that has focus is the new
			// paragraph. It is expected right after the first one.
			mEditor.Controls[0].Controls.OfType<TextBox>().First(b => b.Focused).Text = "Second";
			Assert.NotNull(Export(out ns).SelectSingleNode("//d:para[.='First paragraph.']/following-sibling::d:para[1][.='Second']", ns));
		}

		[Fact]
		public void ItemsNestedInAnItemExportAsItemsOfItsList()
		{
			// MSHTML's editing can leave items inside an item.
			IHTMLDOMNode item = (IHTMLDOMNode)((IHTMLElement)Box("One").Tag).parentElement;
			foreach (string text in new[] { "Two", "Three" })
			{
				IHTMLElement nested = mEditor.Document.createElement("li");
				nested.innerText = text;
				item.appendChild((IHTMLDOMNode)nested);
			}
			XmlNamespaceManager ns;
			XmlNodeList items = Export(out ns).SelectNodes("//d:itemizedlist/d:listitem", ns);
			// The export flattens the nested items into sibling listitems, in document order.
			Assert.Equal(new[] { "One", "Two", "Three" }, items.Cast<XmlNode>().Select(i => i.InnerText));
		}

		[Fact]
		public void ResetMarksTheRegionReset()
		{
			Focus("First");
			// Reset sets the region's a:type to "reset".
			mEditor.Reset();
			Fixtures.Pump();
			XmlNamespaceManager ns;
			Assert.Equal("reset", Export(out ns).SelectSingleNode("//@a:type", ns).Value);
		}
	}
}
