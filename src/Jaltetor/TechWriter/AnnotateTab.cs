using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.XmlEditor;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// A tab for editing the annotations of a project.
	/// </summary>
	public partial class AnnotateTab : UserControl
	{
		#region Event Declarations

		public event EventHandler<EventArgs> SourceChanged;

		/// <summary>
		/// Occurs when selection in the current xml editor changes.
		/// </summary>
		public event EventHandler<EventArgs> SelectionChanged;

		#endregion

		#region Private Data Members

		int mOriginalTabHeight;
		int mOriginalTabWidth;
		int mOriginalAnnotationsBoxHeight;
		int mOriginalAnnotationsBoxWidth;
		int mOriginalContentsTreeHeight;
		int mOriginalContentsBoxHeight;

		ISettings mProject = null;
		object mItem = null;
		string mItemType = null;
		Source mSource = null;

		/// <summary>
		/// While true, tree selection and editor text changes are ignored. It is set in the
		/// constructor, Bind and Unbind(), and cleared only at the end of Bind.
		/// </summary>
		bool mIsInitializing = true;
		AnnotationGrid mListingGrid = null;
		/// <summary>
		/// One list per source, in the same order as project.Sources. The array reference also
		/// serves as the Tag of the mismatched node, which is found by reference comparison.
		/// </summary>
		List<Annotation>[] mMismatchedAnnotations = null;

		Template mTemplate = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor for the AnnotateTab.
		/// </summary>
		public AnnotateTab()
		{
			// Set before InitializeComponent so that events raised while the designer controls are
			// built are ignored.
			mIsInitializing = true;

			// Set up the designer controls.
			InitializeComponent();
			// The designed sizes are recorded now: the first Layout event comes only once the host
			// has docked the tab, at whatever size its container had then.
			AnnotateTab_Layout(this, null);

			// Initialize the annotation grid.
			mListingGrid = new AnnotationGrid();
			mListingGrid.Dock = DockStyle.Fill;

			// Register events for the XML editor.
			mXmlEditor.InsertLinkEvent += new EventHandler(mXmlEditor_InsertLink);
			mXmlEditor.SaveFileEvent += new EventHandler(mXmlEditor_SaveFileEvent);
			// Links in annotations are edited, never followed; every navigation is cancelled.
			mXmlEditor.BeforeNavigate += new BeforeNavigateEventHandler(mXmlEditor_BeforeNavigate);
		}

		#region Event Handlers

		void mXmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			// In annotation mode, do not navigate to the targets of any links.
			e.Cancel = true;
		}
		/// <summary>
		/// Handles the SaveFileEvent of the mXmlEditor control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		void mXmlEditor_SaveFileEvent(object sender, EventArgs e)
		{
			Control parent = this.Parent;
			// The tab must sit somewhere under a MainForm; reaching MainForm is the loop's only
			// exit.
			while ((parent.GetType() != typeof(MainForm)))
			{
				parent = parent.Parent;
			}
			((MainForm)parent).SaveProject();
		}
		/// <summary>
		/// Inserts a link into the annotation being edited.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The related event arguments.</param>
		void mXmlEditor_InsertLink(object sender, EventArgs e)
		{
			Link();
		}

		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// Resizes the contents tree when the tab is resized.
		/// </summary>
		private void AnnotateTab_Resize(object sender, EventArgs e)
		{
			// Skipped until Layout has recorded the original sizes. The tree grows by the same
			// amount as the tab; for example, a tab going from 400 to 500 high turns a 347 high
			// tree into 447.
			if (mOriginalTabHeight != 0)
			{
				// resize and reposition controls for new tab height

				int changeHeight = this.Height - mOriginalTabHeight;
				// Resize controls based on change in tab size
				mContentsTree.Height = mOriginalContentsTreeHeight + changeHeight;
			}
		}

		/// <summary>
		/// Cuts the selected editable text.
		/// </summary>
		public void Cut()
		{
			this.mXmlEditor.Cut();
		}

		/// <summary>
		/// Prints the document.
		/// </summary>
		public void Print()
		{
			this.mXmlEditor.Print(false);
		}

		/// <summary>
		/// Copies the selected text to the clipboard.
		/// </summary>
		public void Copy()
		{
			this.mXmlEditor.Copy();
		}

		/// <summary>
		/// Pastes the clipboard to the selection in the document or at the end of the document
		/// if there is no selection.
		/// </summary>
		public void Paste()
		{
			this.mXmlEditor.Paste();
		}

		/// <summary>
		/// Deletes the selected text.
		/// </summary>
		public void Delete()
		{
			this.mXmlEditor.DeleteSelection();
		}

		/// <summary>
		/// Inserts an image at the current insertion point.
		/// </summary>
		public void InsertImage()
		{
			InsertImageDialog dialog = new InsertImageDialog(mProject);
			DialogResult result = dialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				string imageId = dialog.SelectedImage;
				if (imageId != null)
				{
					// The id comes from the dialog's list for this project and is resolved through
					// the same image cache for both the path and the size.
					ImageFile imageFile = mProject.ImageCache.GetImageFile(imageId);
					mXmlEditor.InsertImage(mProject.ImageCache.GetImagePath(imageId), imageFile.Height,
						imageFile.Width);
				}
			}
		}

		/// <summary>
		/// Removes the annotation item from the source and rebinds the template to make sure there
		/// are no pieces of the original annotations related to existing templates.
		/// </summary>
		public void RemoveAnnotation()
		{
			if (mItem != null && mTemplate != null)
			{
				// Order matters: the editor is cleared, the empty XML is exported into the
				// template, and Unbind writes it to the item. Bind then rebuilds the template
				// content from the now empty annotation, and that result is shown.
				this.mXmlEditor.Reset();
				this.mTemplate.Xml = this.mXmlEditor.ExportXml(this.mProject.ImageCache);
				this.mTemplate.Unbind(mItem, mItemType, mSource);
				this.mTemplate.Bind(mItem, mItemType, mSource);
				this.mXmlEditor.ImportXml(this.mTemplate.Xml, this.mProject.ImageCache,
					GetDocumentTitle());
			}
		}

		/// <summary>
		/// Aligns the selected text to the left within the table cell or the document.
		/// </summary>
		public void AlignLeft()
		{
			mXmlEditor.SelectionAlignment = HorizontalAlignment.Left;
		}

		/// <summary>
		/// Aligns the selected text to the right within the table cell or the document.
		/// </summary>
		public void AlignRight()
		{
			mXmlEditor.SelectionAlignment = HorizontalAlignment.Right;
		}

		/// <summary>
		/// Centers the selected text within the table cell or the document.
		/// </summary>
		public void Center()
		{
			mXmlEditor.SelectionAlignment = HorizontalAlignment.Center;
		}

		/// <summary>
		/// Sets the superscript vertical alignment on the selected text.
		/// </summary>
		public void Superscript()
		{
			mXmlEditor.SetSelectionSuperscript();
		}

		/// <summary>
		/// Sets the subscript vertical alignment on the selected text.
		/// </summary>
		public void Subscript()
		{
			mXmlEditor.SetSelectionSubscript();
		}

		/// <summary>
		/// Makes the selected text bold.
		/// </summary>
		public void Bold()
		{
			mXmlEditor.SetSelectionBold();
		}

		/// <summary>
		/// Makes the selected text italic.
		/// </summary>
		public void Italics()
		{
			mXmlEditor.SetSelectionItalic();
		}

		/// <summary>
		/// Clears the formatting options. 
		/// </summary>
		/// <remarks>If there is no selection the entire document will be cleared.
		/// If in a table, only the table cell will be cleared.</remarks>
		public void ClearFormatting()
		{
			mXmlEditor.ClearSelectionFormatting();
		}

		/// <summary>
		/// Sets bullets for the selected text.
		/// </summary>
		public void BulletedList()
		{
			mXmlEditor.SelectionBullets = !mXmlEditor.SelectionBullets;
		}

		/// <summary>
		/// Sets numbers for the selected text.
		/// </summary>
		public void NumberedList(string style)
		{
			// A non-null style always turns numbering on and applies the style. A null style
			// toggles numbering.
			if ((style != null) || !mXmlEditor.SelectionNumbering)
			{
				mXmlEditor.SelectionNumbering = true;
			}
			else
			{
				mXmlEditor.SelectionNumbering = false;
			}

			if (style != null)
			{
				mXmlEditor.SetNumberingStyle(style);
			}
		}

		/// <summary>
		/// Insert a field.
		/// </summary>
		/// <param name="name">The name of the field.</param>
		/// <param name="description">The description.</param>
		public void InsertField(string name, string description)
		{
			// Date and time values are taken from the local clock at insertion and formatted with
			// the current culture. Page number and count get the placeholders "#" and "N". An
			// unknown name is inserted with a null value.
			string value = null;
			switch (name)
			{
				case "short-date":
					value = DateTime.Now.ToShortDateString();
					break;
				case "long-date":
					value = DateTime.Now.ToLongDateString();
					break;
				case "short-time":
					value = DateTime.Now.ToShortTimeString();
					break;
				case "long-time":
					value = DateTime.Now.ToLongTimeString();
					break;
				case "page-number":
					value = "#";
					break;
				case "page-count":
					value = "N";
					break;
				case "document-title":
					value = GetDocumentTitle();
					break;
			}

			mXmlEditor.InsertField(name, description, value);
		}

		/// <summary>
		/// Gets the document title.
		/// </summary>
		private string GetDocumentTitle()
		{
			// Get a reference to the current language strings.
			SortedDictionary<string, string> language = null;

			// If the project has no Title annotation for "Sources", the title falls back to the
			// "ReferenceTitle" text formatted with the project name. That key must exist in the
			// default language text.
			language = ProductConfiguration.GetDefaultLanguageText();
			Annotation defaultItem = null;

			defaultItem = new Annotation("Sources", string.Empty,
				AnnotationType.Title);
			// Get the annotations.
			Dictionary<string, Annotation> annotations
				= Annotation.ListToDictionary(mProject.Annotations);
			// Look up the master documentation title text.
			return
				Annotation.GetText(annotations, defaultItem,
					String.Format(language["ReferenceTitle"], mProject.Name));
		}

		/// <summary>
		/// Links to a page or file or to annotations.
		/// </summary>
		public void Link()
		{
			if (mXmlEditor.IsSelectionEditable())
			{
				HyperlinkDialog dialog = new HyperlinkDialog();
				dialog.Bind(mProject);
				DialogResult result = dialog.ShowDialog();
				if (result == DialogResult.OK)
				{
					mXmlEditor.InsertLink(dialog.HyperLink);
				}
			}
		}

		/// <summary>
		/// Indents the selected paragraph text by .25 inches.
		/// </summary>
		public void Indent()
		{
			this.mXmlEditor.Indent();
		}

		/// <summary>
		/// Outdents the selected paragraph text by .25 inches.
		/// </summary>
		public void Outdent()
		{
			this.mXmlEditor.Outdent();
		}

		/// <summary>
		/// Changes the paragraph style of the selected paragraph with a span of the specified style.
		/// </summary>
		/// <param name="styleTag">The style tag.</param>
		public void SetStyleTag(string styleTag)
		{
			mXmlEditor.SetStyle(styleTag);
		}

		/// <summary>
		/// Applies a heading to the selected paragraph text.
		/// </summary>
		/// <param name="headTag">The XML tag name.</param>
		public void SetHeadingTag(string headTag)
		{
			mXmlEditor.SetHeading(headTag);
		}

		/// <summary>
		/// Inserts a table at the insertion point.
		/// </summary>
		public void InsertTable()
		{
			InsertTableDialog dialog = new InsertTableDialog();
			DialogResult result = dialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				mXmlEditor.InsertTable(dialog.Rows, dialog.Columns, true);
			}
		}

		/// <summary>
		/// Insert columns into an existing table.
		/// </summary>
		public void InsertColumnsLeft()
		{
			mXmlEditor.InsertColumnsLeft();
		}

		/// <summary>
		/// Insert columns into an existing table.
		/// </summary>
		public void InsertColumnsRight()
		{
			mXmlEditor.InsertColumnsRight();
		}

		/// <summary>
		/// Insert rows into an existing table.
		/// </summary>
		public void InsertRowsAbove()
		{
			mXmlEditor.InsertRowsAbove();
		}

		/// <summary>
		/// Insert rows into an existing table.
		/// </summary>
		public void InsertRowsBelow()
		{
			mXmlEditor.InsertRowsBelow();
		}

		/// <summary>
		/// Deletes table.
		/// </summary>
		public void DeleteTable()
		{
			mXmlEditor.DeleteTable();
		}

		/// <summary>
		/// Deletes the columns.
		/// </summary>
		public void DeleteColumns()
		{
			mXmlEditor.DeleteColumns();
		}

		/// <summary>
		/// Deletes the rows.
		/// </summary>
		public void DeleteRows()
		{
			mXmlEditor.DeleteRows();
		}

		// Get the name of an object.
		private static string GetItemName(IDescribable item)
		{
			return item.Name;
		}

		/// <summary>
		/// Binds the    specified project.
		/// </summary>
		/// <param name="project">The project.</param>
		public bool Bind(ISettings project)
		{
			// Clearing and refilling the tree would otherwise fire AfterSelect and write the
			// editor contents into a stale item.
			mIsInitializing = true;
			mProject = project;

			TreeNodeCollection nodes = mContentsTree.Nodes;
			nodes.Clear();

			// Add document annotations.
			TreeNode node = nodes.Add("Document Annotations");
			node.Tag = mProject;
			// The image indices refer to mImageList: 0 for the project, 1 for item types, 2 for
			// sources, 3 for mismatched annotations and 4 for single annotated items.
			node.ImageIndex = node.SelectedImageIndex = 0;

			nodes = node.Nodes;
			{
				TreeNode projectRoot = node;
				node = nodes.Add("Cover Page");
				node.Tag = mProject.CoverPage;
				node.ImageIndex = node.SelectedImageIndex = 4;

				node = nodes.Add("Header and Footer");
				node.Tag = mProject.HeaderFooter;
				node.ImageIndex = node.SelectedImageIndex = 4;

				// Add tree nodes for each source.
				foreach (Source src in project.Sources)
				{
					// Filters are applied before the item types and items are read, so that the
					// tree reflects them.
					src.ApplyFilters();
					node = nodes.Add(src.Name);
					node.Tag = src;
					node.ImageIndex = node.SelectedImageIndex = 2;
					TreeNode sourceRoot = node;
					{
						// Add tree nodes for each top level item type.
						List<string> types = src.GetTopLevelItemTypes();
						foreach (string itemType in types)
						{
							// Get the top level items for the current type.
							List<IDescribable> items = src.GetTopLevelItems(itemType);
							if (items.Count > 0)
							{
								// node now points at the item type node; it is reset to the source
								// node below, so the next type is added beside it. AfterSelect
								// relies on the depth source > type > item.
								node = node.Nodes.Add(itemType);
								node.Tag = itemType;
								node.ImageIndex = node.SelectedImageIndex = 1;
								// Add tree nodes for each top level item.
								foreach (IDescribable item in items)
								{
									if (!item.Exclude)
									{
										TreeNode childNode = new TreeNode(item.Name);
										childNode.ToolTipText = AnnotateTab.GetItemName(item);
										childNode.Tag = item;
										childNode.ImageIndex = childNode.SelectedImageIndex = 4;
										node.Nodes.Add(childNode);
									}
								}
								// If there are no annotation children, do not show the category.
								if (node.Nodes.Count == 0)
								{
									TreeNode parentNode = node.Parent;
									parentNode.Nodes.Remove(node);
									node = parentNode;
								}
								else
								{
									node = node.Parent;
								}
							}
						}
						sourceRoot.Expand();
					}
				}
				projectRoot.Expand();

				// Indexed in parallel with project.Sources; the grid receives the whole array.
				mMismatchedAnnotations = new List<Annotation>[project.Sources.Count];
				int mismatchedCount = 0;
				for (int index = 0; index < project.Sources.Count; index++)
				{
					// Get mismatched item annotations.
					mMismatchedAnnotations[index] = 
						project.Sources[index].GetMismatchedAnnotations();
					mismatchedCount += mMismatchedAnnotations[index].Count;
				}

				// If there is something to display, add the root item for mismatched annotations.
				if (mismatchedCount > 0)
				{
					// Added at the top level, beside "Document Annotations", and only when at
					// least one source has a mismatch.
					node = mContentsTree.Nodes.Add("Mismatched Annotations");
					node.ImageIndex = node.SelectedImageIndex = 3;
					node.Tag = mMismatchedAnnotations;
				}

				// Cleared before the first node is selected, so that selecting it loads the
				// project template into the editor.
				mIsInitializing = false;

				if (mContentsTree.Nodes.Count > 0)
					mContentsTree.SelectedNode = mContentsTree.Nodes[0];

				// Tells the caller whether any mismatched annotations exist.
				return (mismatchedCount > 0);
			}
		}

		public void ShowMismatches()
		{
			// find Mismatches node
			foreach (TreeNode node in mContentsTree.Nodes)
			{
				if (node.Tag == mMismatchedAnnotations)
				{
					// select node to display mismatches
					mContentsTree.SelectedNode = node;
					break;
				}
			}
		}

		/// <summary>
		/// Refreshes the annotation contents with the selected item.
		/// </summary>
		private void mContentsTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (!mIsInitializing)
			{
				// Edits must be written back to the previously selected item before mTemplate,
				// mItem and mSource are replaced below.
				Unbind(mProject);

				// Determine the total unmatched annotation count.
				int totalCount = 0;
				// The counts are taken again on every selection. The mismatched node is removed
				// once all the lists are empty.
				for (int index = 0; index < mMismatchedAnnotations.Length; index++)
				{
					totalCount += mMismatchedAnnotations[index].Count;
				}
				// If there aren't any unmatched annotations, remove the Unmatched Annotations set of
				// nodes from the tree.
				if (totalCount == 0)
				{
					foreach(TreeNode curNode in mContentsTree.Nodes)
					{
						if (curNode.Tag == mMismatchedAnnotations)
						{
							mContentsTree.Nodes.Remove(curNode);
							break;
						}
					}
				}

				// Look for ourselves in the nodes tag.
				if (e.Node.Tag == mMismatchedAnnotations)
				{
					mXmlEditor.Visible = false;
					mAnnotationsBox.Text = "Mismatched Annotations";

					// Ensure the grid control is added only once.
					if (mAnnotationsBox.Controls.Contains(mListingGrid))
					{
						mAnnotationsBox.Controls.Remove(mListingGrid);
					}
					mAnnotationsBox.Controls.Add(mListingGrid);
					mListingGrid.Bind(mProject, mMismatchedAnnotations);
					// With mItem null, a later Unbind writes nothing back while the grid is
					// showing.
					mItem = null;
				}
				else
				{
					mItem = e.Node.Tag;
					mXmlEditor.Visible = true;
					mAnnotationsBox.Text = "Annotations";
				}

				// The checks run in order and each one that matches returns. The item type nodes,
				// whose Tag is a string, are handled last.
				ISettings project = e.Node.Tag as ISettings;
				if (project != null)
				{
					mSource = null;
					// Get the new template.
					mTemplate = Template.GetTemplate(project,
						project.Annotations,
						"Overview",
						"Item", mProject as Project);
					mTemplate.Bind(project, "Sources", mSource);
					mXmlEditor.ImportXml(mTemplate.Xml, mProject.ImageCache, GetDocumentTitle());
					// Update the AnnotationType selector.
					mItemType = "Sources";
					OnSourceChanged();
					return;
				}

				CoverPage topLevel = e.Node.Tag as CoverPage;
				if (topLevel != null)
				{
					mSource = null;
					mTemplate = Template.GetTemplate(topLevel,
						mProject.Annotations,
						"CoverPage", "Item", mProject as Project);
					mTemplate.Bind(topLevel, null, mSource);
					mXmlEditor.ImportXml(mTemplate.Xml, mProject.ImageCache, GetDocumentTitle());
					mItemType = null;
					OnSourceChanged();
					return;
				}

				HeaderFooter hf = e.Node.Tag as HeaderFooter;
				if (hf != null)
				{
					mSource = null;
					mTemplate = Template.GetTemplate(hf,
						mProject.Annotations,
						"HeaderFooter", "Item", mProject as Project);
					mTemplate.Bind(hf, null, mSource);
					mXmlEditor.ImportXml(mTemplate.Xml, mProject.ImageCache, GetDocumentTitle());
					mItemType = null;
					OnSourceChanged();
					return;
				}

				// Check for a source.
				mSource = e.Node.Tag as Source;
				if (mSource != null)
				{
					// Get the new template.
					mTemplate = Template.GetTemplate(mSource,
						mSource.Annotations, mSource.SourceFamily,
						"Item", mProject as Project);
					mTemplate.Bind(mSource, "Sources", mSource);
					mXmlEditor.ImportXml(mTemplate.Xml, mProject.ImageCache, GetDocumentTitle());
					// Update the AnnotationType selector.
					mItemType = "Sources";
					OnSourceChanged();
					return;
				}

				// Check for an annotation item.
				IDescribable annotatedItem = e.Node.Tag as IDescribable;
				if (annotatedItem != null)
				{
					// Relies on the tree depth built in Bind: item node, then item type node, then
					// source node.
					mSource = e.Node.Parent.Parent.Tag as Source;
					string type = mSource.GetTypeOfItem(annotatedItem);
					mTemplate = Template.GetTemplate(mSource, mSource.Annotations,
						annotatedItem.GetType().Name, "Item", mProject as Project);
					mTemplate.Bind(annotatedItem, type, mSource);
					mXmlEditor.ImportXml(mTemplate.Xml, mProject.ImageCache, GetDocumentTitle());
					// Update the AnnotationType selector.
					mItemType = type;
					OnSourceChanged();
					return;
				}

				// Check for a list of items.
				string sourceItemType = e.Node.Tag as string;
				if (sourceItemType != null)
				{
					mSource = e.Node.Parent.Tag as Source;
					List<IDescribable> items = mSource.GetTopLevelItems(sourceItemType);
					Summary summary = new Summary(null, sourceItemType + ": " + mSource.Name,
						String.Empty, items);
					// The template name joins the source family and the item type with spaces
					// removed; for example, "Net" and "Public Classes" give "NetPublicClasses".
					mTemplate = Template.GetTemplate(mSource, mSource.Annotations,
						mSource.SourceFamily + sourceItemType.Replace(" ", String.Empty),
						"List", mProject as Project); 
					mTemplate.Bind(summary, sourceItemType, mSource);
					mXmlEditor.ImportXml(mTemplate.Xml, mProject.ImageCache, GetDocumentTitle());
					// Update the AnnotationType selector.
					mItemType = sourceItemType;
					// Replaces the string Tag stored in mItem above, so that Unbind writes edits
					// to the summary.
					mItem = summary;
					OnSourceChanged();
				}
			}
		}
		/// <summary>
		/// Wires the SourceChanged event to notify parent forms --eg. '.. allow or prevent adding
		/// images from other sources, only add from 'this' source
		/// </summary>
		private void OnSourceChanged()
		{

			// Raised after every selection that loads a template, including the project, cover
			// page and header/footer nodes.
			this.SourceChanged(this, new EventArgs());

		}
		/// <summary>
		/// Wires the SelectionChanged event to notify parent forms -- 
		/// eg. ' .. display spell check results for the selected annotation.
		/// </summary>
		private void OnSelectionChanged(string elementName)
		{

			// The element name is passed as the sender, not this tab.
			this.SelectionChanged(elementName, new EventArgs());

		}

		/// <summary>
		/// Unbinds the specified settings.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public void Unbind(ISettings settings)
		{
			// mItem is cleared after writing, so a second call writes nothing until another item
			// is selected.
			if (mItem != null && mTemplate != null)
			{
				mTemplate.Xml = this.mXmlEditor.ExportXml(settings.ImageCache);
				mTemplate.Unbind(mItem, mItemType, mSource);
				mItem = null;
			}
		}

		/// <summary>
		/// Unbinds this instance.
		/// </summary>
		public void Unbind()
		{
			// Set first so that clearing the nodes does not run the AfterSelect write-back.
			mIsInitializing = true;
			mContentsTree.Nodes.Clear();
			mProject = null;

		}

		/// <summary>
		/// Unbinds and continues.
		/// </summary>
		/// <param name="settings">The settings.</param>
		public void UnbindAndContinue(ISettings settings)
		{
			// Same write-back as Unbind(settings), but mItem is kept so editing of the same item
			// can continue and be written again.
			if (mItem != null && mTemplate != null)
			{
				mTemplate.Xml = this.mXmlEditor.ExportXml(settings.ImageCache);
				mTemplate.Unbind(mItem, mItemType, mSource);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Binds the field.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="property">The property.</param>
		/// <param name="source">The source.</param>
		/// <param name="member">The member.</param>
		private void BindField(Control control, string property, object source, string member)
		{
			// Existing bindings are removed first, so each control keeps only this one binding.
			control.DataBindings.Clear();
			control.DataBindings.Add(property, source, member, false,
				DataSourceUpdateMode.OnPropertyChanged);
		}

		/// <summary>
		/// Lets the parent MainForm know that an annotation has changed so the title bar can be
		/// updated.
		/// </summary>
		private void UpdateProject()
		{
			Control parent = this.Parent;
			while ((parent.GetType() != typeof(MainForm)))
			{
				parent = parent.Parent;
			}
			((MainForm)parent).UpdateProject();
		}

		/// <summary>
		/// Handles the TextChanged event of the xmlEditor control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnTextChanged(object sender, EventArgs e)
		{
			// Editor changes mark the project as changed only while no tree rebuild is in
			// progress.
			if (!mIsInitializing)
			{
				UpdateProject();
			}
		}

		/// <summary>
		/// Gets the original control information.
		/// </summary>
		private void AnnotateTab_Layout(object sender, LayoutEventArgs e)
		{
			// Layout fires before the first Resize, so this captures the designed sizes once; a
			// zero height means they have not been captured yet.
			if (mOriginalTabHeight == 0)
			{
				// Get the original tab size.
				mOriginalTabHeight = this.Height;
				mOriginalTabWidth = this.Width;

				// Get the original annotations box size.
				mOriginalAnnotationsBoxHeight = this.mAnnotationsBox.Height;
				mOriginalAnnotationsBoxWidth = this.mAnnotationsBox.Width;

				// Get the original contents tree height.
				mOriginalContentsTreeHeight = mContentsTree.Height;

				// Get the original contents box height.
				mOriginalContentsBoxHeight = mContentsBox.Height;
			}
		}

		private void mXmlEditor_TextChanged(object sender, EventArgs e)
		{
			OnTextChanged(sender, e);
		}

		#endregion

		public Source GetSelectedSource()
		{
			return mSource;
		}

		private void mEditorContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// On a non-editable selection the menu does not open at all. Cut, copy and paste are
			// always shown; the table items and separators only inside a table.
			if (this.mXmlEditor.IsSelectionEditable())
			{
				// Check for being inside of a table or not.
				if (this.mXmlEditor.IsInsideTable())
				{
					this.insertToolStripMenuItem.Visible = true;
					this.deleteToolStripMenuItem.Visible = true;
					this.tablePropertiesToolStripMenuItem.Visible = true;
					this.toolStripMenuItem1.Visible = true;
					this.toolStripMenuItem2.Visible = true;
				}
				else
				{
					this.insertToolStripMenuItem.Visible = false;
					this.deleteToolStripMenuItem.Visible = false;
					this.tablePropertiesToolStripMenuItem.Visible = false;
					this.toolStripMenuItem1.Visible = false;
					this.toolStripMenuItem2.Visible = false;
				}
				// Check for an image.
				if (this.mXmlEditor.IsImageSelected())
				{
					this.imagePropertiesToolStripMenuItem.Visible = true;
				}
				else
				{
					this.imagePropertiesToolStripMenuItem.Visible = false;
				}
			}
			else
			{
				// Cancelling Opening stops the menu from appearing.
				e.Cancel = true;
			}
		}

		private void cutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Cut();
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Copy();
		}

		private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Paste();
		}

		private void insertColumnsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.InsertColumnsLeft();
		}

		private void insertColumnsToTheRightToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.InsertColumnsRight();
		}

		private void insertRowsAboveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.InsertRowsAbove();
		}

		private void insertRowsBelowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.InsertRowsBelow();
		}

		private void tableToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteTable();
		}

		private void columnToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteColumns();
		}

		private void rowsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteRows();
		}

		private void tablePropertiesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			TableProperties();
		}

		public void TableProperties()
		{
			this.mXmlEditor.TableProperties();
		}

		private void imagePropertiesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Image properties are resolved against the current project's image cache, so a
			// project must be bound.
			this.mXmlEditor.ImageProperties(this.mProject.ImageCache);
		}

		private void mXmlEditor_SelectionChanged(object sender, 
			XmlEditor.SelectionChangedEventArgs e)
		{
			OnSelectionChanged(e.ElementName);
		}

	}
}
