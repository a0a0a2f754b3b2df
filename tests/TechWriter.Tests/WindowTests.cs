/*
 * Drives the real main window and its dialogs through their controls, over a saved copy of the
 * shop project. Find returns every descendant control of a type, Named finds one by its Name, and
 * Node and Select locate tree nodes by their text. A dialog opened by a click is answered by a
 * Timer that polls Application.OpenForms, because the call that opens it returns only after it has
 * closed. Each test gets a new instance, so every test starts from a freshly opened project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;
using Xunit;

namespace Jaltetor.TechWriter.Tests
{
	/// <summary>
	/// The main window, its tabs and wizards, used the way a user uses them.
	/// </summary>
	public sealed class WindowTests : IDisposable
	{
		private MainForm mWindow;
		private string mFolder;

		public WindowTests()
		{
			Properties.Settings settings = new Properties.Settings();
			// The trial start is stored as the current time, written as an XML UTC date string and
			// encrypted.
			settings.TrialStartDate = Encryption.Encrypt(XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Utc));
			Fixtures.ForgetLicense();
			mWindow = new MainForm(settings);
			mWindow.Show();
			// The fixture project is saved first, so the window opens it from disk like any user
			// file.
			SchemaProject project = Fixtures.ShopProject(out mFolder);
			project.Save(project.Path);
			mWindow.OpenProject(project.Path);
			Fixtures.Pump();
		}

		public void Dispose()
		{
			// IsDirty is cleared before Close, so closing starts with no unsaved changes.
			mWindow.Project.IsDirty = false;
			mWindow.Close();
			mWindow.Dispose();
		}

		/// <summary>
		/// Depth first, with each control yielded before its own children. The result covers
		/// descendants at any depth but never root itself.
		/// </summary>
		private static IEnumerable<T> Find<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T)
				{
					yield return (T)child;
				}
				foreach (T found in Find<T>(child))
				{
					yield return found;
				}
			}
		}

		/// <summary>
		/// The true argument searches all descendants. Indexing [0] throws IndexOutOfRangeException
		/// when no control has that name.
		/// </summary>
		private static T Named<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Walks the whole tree of the first TreeView with an explicit stack and returns the first
		/// node popped whose Text matches, or null. If several nodes share a text, the stack order
		/// decides which one is returned.
		/// </summary>
		private TreeNode Node(string text)
		{
			Stack<TreeNode> nodes = new Stack<TreeNode>(Find<TreeView>(mWindow).First().Nodes.Cast<TreeNode>());
			while (nodes.Count > 0)
			{
				TreeNode node = nodes.Pop();
				if (node.Text == text)
				{
					return node;
				}
				foreach (TreeNode child in node.Nodes)
				{
					nodes.Push(child);
				}
			}
			return null;
		}

		private void Select(string text)
		{
			// Both Node calls return the same node. Pump follows the selection before the next
			// step reads the window.
			Node(text).TreeView.SelectedNode = Node(text);
			Fixtures.Pump();
		}

		private TextBox EditorBox(string text)
		{
			// Searches only the first XmlEditorControl. First throws InvalidOperationException
			// when no box shows the text.
			return Find<TextBox>(Find<XmlEditor.XmlEditorControl>(mWindow).First()).First(b => b.Text == text);
		}

		private static SchemaSource Shop(SchemaProject project)
		{
			return (SchemaSource)project.Sources[0];
		}

		[Fact]
		public void SourceWizardLoadsTheSourceOrShowsWhyNot()
		{
			using (SourceWizard wizard = new SourceWizard(mWindow.Project))
			{
				wizard.Show();
				ListView types = Named<ListView>(wizard, "mTypeList");
				// The first Next moves past the type page. The second tries the missing DTD:
				// Finish stays disabled and the result label says why.
				types.Items.Cast<ListViewItem>().First(i => i.Text == "XML DTD").Selected = true;
				Named<Button>(wizard, "mNextButton").PerformClick();
				Named<TextBox>(wizard, "mFileBox").Text = Fixtures.Data("missing.dtd");
				Named<Button>(wizard, "mNextButton").PerformClick();
				Assert.False(Named<Button>(wizard, "mFinishButton").Enabled);
				Assert.StartsWith("The source could not be loaded", Named<Label>(wizard, "mResultLabel").Text);

				// Back returns to the file page. The readable sample.dtd then loads, Finish closes
				// with OK, and the source is named sample after the file.
				Named<Button>(wizard, "mBackButton").PerformClick();
				Named<TextBox>(wizard, "mFileBox").Text = Fixtures.Data("sample.dtd");
				Named<Button>(wizard, "mNextButton").PerformClick();
				Named<Button>(wizard, "mFinishButton").PerformClick();
				Assert.Equal(DialogResult.OK, wizard.DialogResult);
				Assert.Equal("sample", wizard.Source.Name);
				Assert.Contains(((SchemaSource)wizard.Source).Elements, e => e.LocalName == "book");
			}
		}

		[Fact]
		public void OutputWizardCreatesTheChosenOutput()
		{
			using (OutputWizard wizard = new OutputWizard(mWindow.Project))
			{
				wizard.Show();
				// The type is chosen by the OutputType id in the item's Tag, not by its text. The
				// typed name 'manual' comes back with the extension added, as manual.pdf.
				Named<ListView>(wizard, "mTypeList").Items.Cast<ListViewItem>().First(i => ((OutputType)i.Tag).Id == "PdfOutput").Selected = true;
				Named<TextBox>(wizard, "mNameBox").Text = "Manual";
				Named<TextBox>(wizard, "mFileBox").Text = "manual";
				Named<Button>(wizard, "mOkButton").PerformClick();
				PdfOutput output = Assert.IsType<PdfOutput>(wizard.Output);
				Assert.Equal("manual.pdf", output.FileName);
			}
		}

		[Fact]
		public void WindowSavesOpensAndBuildsTheProject()
		{
			// UpdateProject marks the project changed, which shows as a trailing * on the first
			// word of the title.
			mWindow.UpdateProject();
			Assert.EndsWith("*", mWindow.Text.Split(' ')[0]);
			mWindow.Project.Outputs.Add(new DocBookOutput("DocBook", "shop"));
			string path = Path.Combine(mFolder, "copy.twp");
			// Saving to a new path clears IsDirty, and the reopened project takes its name, copy,
			// from copy.twp.
			mWindow.SaveProject(path);
			Assert.False(mWindow.Project.IsDirty);

			mWindow.OpenProject(path);
			Assert.Equal("copy", mWindow.Project.Name);
			Assert.Equal("DocBook", mWindow.Project.Outputs[0].Name);
			mWindow.Build("DocBook", false);
			Assert.True(File.Exists(Path.Combine(mFolder, "shop.xml")));
		}

		/// <summary>
		/// Puts the new text into the editor box that shows the old one, raises the editor's
		/// TextChanged, then moves the selection to item before callers read the annotations.
		/// </summary>
		private void EditOrderDescription(string from, string to)
		{
			Select("order");
			TextBox description = EditorBox(from);
			description.Focus();
			Fixtures.Pump();
			description.Text = to;
			Find<XmlEditor.XmlEditorControl>(mWindow).First().InvokeTextChanged();
			Select("item");
		}

		[Fact]
		public void AnnotationsExportAndImportThroughTheWindow()
		{
			string text = "An order of one customer.";
			// A project-level Sources description and a remarks annotation for customer must each
			// survive both rounds once, unchanged.
			Annotation description = new Annotation("Sources", string.Empty, AnnotationType.Description);
			description.Xml = new DocBookFragment("The shop's orders.");
			mWindow.Project.Annotations.Add(description);
			Annotation remarks = new Annotation(SchemaSource.ElementItems, "customer [element order]", AnnotationType.Remarks);
			remarks.Xml = DocBookFragment.ParseXml("<d:para xmlns:d='http://docbook.org/ns/docbook'>Kept for a year.</d:para>");
			Shop(mWindow.Project).Annotations.Add(remarks);
			// Each round writes a description for order, exports it, overwrites it with
			// 'Changed.', imports the file and expects the exported text back. The CSV round runs
			// before the XML round.
			foreach (string file in new[] { "annotations.csv", "annotations.xml" })
			{
				string path = Path.Combine(mFolder, file);
				EditOrderDescription(text, "Exported " + file);
				mWindow.ExportAnnotations(path);
				EditOrderDescription("Exported " + file, "Changed.");
				mWindow.ImportAnnotations(path);
				List<Annotation> annotations = Shop(mWindow.Project).Annotations;
				Annotation imported = annotations.Single(a => a.ItemName == "order" && a.AnnotationType == AnnotationType.Description);
				Assert.Equal("Exported " + file, imported.Xml.InnerText.Trim());
				Assert.Equal("Kept for a year.", annotations.Single(a => a.ItemName == remarks.ItemName && a.AnnotationType == AnnotationType.Remarks).Xml.InnerText.Trim());
				// The import must not create a description with text for customer, and must not
				// copy the project's Sources description into the shop source.
				Assert.DoesNotContain(annotations, a => a.ItemName == remarks.ItemName && a.AnnotationType == AnnotationType.Description && a.Xml != null && a.Xml.InnerText.Length > 0);
				Assert.DoesNotContain(annotations, a => a.ItemType == SchemaSource.SourceItems && a.AnnotationType == AnnotationType.Description);
				Assert.Equal("The shop's orders.", mWindow.Project.Annotations.Single(a => a.AnnotationType == AnnotationType.Description).Xml.InnerText.Trim());
				// The editor now shows the last exported text, so the next round searches for that
				// text.
				text = "Exported " + file;
			}
		}

		[Fact]
		public void AnEditInAnOutputsSettingsMarksTheProjectAndShowsInTheList()
		{
			mWindow.Project.Outputs.Add(new DocBookOutput("DocBook", "shop"));
			mWindow.SaveProject(mWindow.Project.Path);
			mWindow.OpenProject(mWindow.Project.Path);
			// Tab index 2 holds the output list and its settings grid.
			Named<TabControl>(mWindow, "mTabs").SelectedIndex = 2;
			DataGridView list = Named<DataGridView>(mWindow, "mOutputGrid");
			list.CurrentCell = list.Rows[0].Cells[0];
			Fixtures.Pump();

			PropertyGrid grid = Find<PropertyGrid>(mWindow).Single();
			// Setting Name through TypeDescriptor raises no grid event, so OnPropertyValueChanged
			// is called by reflection with the old value to make the window mark the project dirty
			// and refresh the row.
			System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)["Name"].SetValue(grid.SelectedObject, "Manual");
			typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(grid, new object[] { new PropertyValueChangedEventArgs(null, "DocBook") });

			Assert.True(mWindow.Project.IsDirty);
			Assert.Equal("Manual", list.Rows[0].Cells[0].Value);
		}

		[Fact]
		public void EditingADescriptionInTheAnnotateTabStoresAnAnnotation()
		{
			EditOrderDescription("An order of one customer.", "An order, edited.");

			// Single requires the edit to store exactly one annotation, keyed by the local name
			// order.
			Annotation stored = Shop(mWindow.Project).Annotations.Single();
			Assert.Equal("order", stored.ItemName);
			Assert.Equal(AnnotationType.Description, stored.AnnotationType);
			Assert.Equal("An order, edited.", stored.Xml.InnerText);
			Assert.True(mWindow.Project.IsDirty);
		}

		[Fact]
		public void EveryKindOfNodeShowsItsTemplateAndStoresNothingUnedited()
		{
			// Every node kind must show at least one text box in the editor.
			foreach (string node in new[] { "Document Annotations", "Cover Page", "Header and Footer", "shop", "Elements", "Attributes", "Complex Types", "Simple Types", "order", "status [element order]", "addressType", "statusType" })
			{
				Select(node);
				Assert.NotEmpty(Find<TextBox>(Find<XmlEditor.XmlEditorControl>(mWindow).First()));
			}
			// Merely visiting the nodes must store no annotation in either the source or the
			// project.
			Select("item");
			Assert.Empty(Shop(mWindow.Project).Annotations);
			Assert.Empty(mWindow.Project.Annotations);
		}

		[Fact]
		public void AnItemListTemplateWritesItsInnerXml()
		{
			SchemaSource shop = Shop(mWindow.Project);
			// The summary covers the shop's top-level elements, so the list written includes the
			// order element's description.
			Summary summary = new Summary(null, "Elements: shop", string.Empty, shop.GetTopLevelItems(SchemaSource.ElementItems));
			XmlEditor.Template template = XmlEditor.Template.GetTemplate(shop, shop.Annotations, "SchemaElements", "List", mWindow.Project);
			System.Text.StringBuilder xml = new System.Text.StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
			{
				template.WriteInnerXml(summary, SchemaSource.ElementItems, shop, writer);
			}
			Assert.Contains("An order of one customer.", xml.ToString());
		}

		[Fact]
		public void RemoveAnnotationEmptiesTheCoverPage()
		{
			// The Edit menu's Remove Annotation command acts on the focused cover page box.
			// TopSection is left as an empty fragment, not null, because its InnerText is read.
			mWindow.Project.CoverPage.TopSection = new DocBookFragment("Draft");
			Select("Cover Page");
			EditorBox("Draft").Focus();
			Fixtures.Pump();
			ToolStripMenuItem edit = (ToolStripMenuItem)Find<MenuStrip>(mWindow).First().Items.Cast<ToolStripItem>().First(i => i.Text == "&Edit");
			edit.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "&Remove Annotation").PerformClick();
			Assert.Equal(string.Empty, mWindow.Project.CoverPage.TopSection.InnerText);
		}

		[Fact]
		public void MismatchedAnnotationIsReassignedToTheChosenItem()
		{
			// No element is named 'orders', so after save and reopen the annotation appears under
			// Mismatched Annotations.
			Annotation orphan = new Annotation(SchemaSource.ElementItems, "orders", AnnotationType.Description);
			orphan.Xml = new DocBookFragment("Kept text.");
			Shop(mWindow.Project).Annotations.Add(orphan);
			mWindow.SaveProject(mWindow.Project.Path);
			mWindow.OpenProject(mWindow.Project.Path);
			Assert.NotNull(Node("Mismatched Annotations"));

			// Ticks every 100 ms and stops at the first tick that finds the dialog, so it picks
			// order and confirms only once.
			Timer answer = new Timer();
			answer.Interval = 100;
			answer.Tick += delegate
			{
				RemapAnnotationDialog dialog = Application.OpenForms.OfType<RemapAnnotationDialog>().FirstOrDefault();
				if (dialog != null)
				{
					answer.Stop();
					ComboBox items = Named<ComboBox>(dialog, "mCorrectItem");
					items.SelectedIndex = items.FindStringExact("order");
					Named<Button>(dialog, "mOkayButton").PerformClick();
				}
			};
			answer.Start();
			Named<Button>(mWindow, "mReassignButton").PerformClick();

			// One annotation remains, moved to order with its text kept.
			Annotation moved = Shop(mWindow.Project).Annotations.Single();
			Assert.Equal("order", moved.ItemName);
			Assert.Equal("Kept text.", moved.Xml.InnerText);
		}

		[Fact]
		public void SourcePropertiesRenameTheSource()
		{
			Select("shop");
			// SourceProperties opens the source wizard for the selected shop source. The timer
			// renames it store and finishes, and the project, the tree and the dirty flag all show
			// the change.
			Timer answer = new Timer();
			answer.Interval = 100;
			answer.Tick += delegate
			{
				SourceWizard wizard = Application.OpenForms.OfType<SourceWizard>().FirstOrDefault();
				if (wizard != null)
				{
					answer.Stop();
					Named<TextBox>(wizard, "mNameBox").Text = "store";
					Named<Button>(wizard, "mNextButton").PerformClick();
					Named<Button>(wizard, "mFinishButton").PerformClick();
				}
			};
			answer.Start();
			mWindow.SourceProperties();

			Assert.Equal("store", Shop(mWindow.Project).Name);
			Assert.NotNull(Node("store"));
			Assert.True(mWindow.Project.IsDirty);
		}
	}
}
