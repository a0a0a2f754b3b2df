using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
	partial class MainForm
	{
		private MenuStrip mMenu;
		private ToolStripMenuItem mFileMenu;
		private ToolStripMenuItem mEditMenu;
		private ToolStripMenuItem mInsertMenu;
		private ToolStripMenuItem mFormatMenu;
		private ToolStripMenuItem mSourceMenu;
		private ToolStripMenuItem mSourcePropertiesMenuItem;
		private ToolStripMenuItem mBuildMenu;
		private ToolStripMenuItem mBuildOutputMenuItem;
		private ToolStripMenuItem mViewOutputMenuItem;
		private ToolStripMenuItem mHelpMenu;
		private TabControl mTabs;
		private TabPage mAnnotatePage;
		private TabPage mOptionsPage;
		private TabPage mOutputPage;
		private AnnotateTab mAnnotateTab;
		private OptionsTab mOptionsTab;
		private OutputTab mOutputTab;
		private StatusStrip mStatus;
		private ToolStripStatusLabel mStatusLabel;

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mMenu = new System.Windows.Forms.MenuStrip();
			this.mFileMenu = new System.Windows.Forms.ToolStripMenuItem("&File");
			this.mEditMenu = new System.Windows.Forms.ToolStripMenuItem("&Edit");
			this.mInsertMenu = new System.Windows.Forms.ToolStripMenuItem("&Insert");
			this.mFormatMenu = new System.Windows.Forms.ToolStripMenuItem("F&ormat");
			this.mSourceMenu = new System.Windows.Forms.ToolStripMenuItem("&Source");
			this.mSourcePropertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem("Source &Properties...", null, new System.EventHandler(this.mSourcePropertiesMenuItem_Click));
			this.mBuildMenu = new System.Windows.Forms.ToolStripMenuItem("&Build");
			this.mBuildOutputMenuItem = new System.Windows.Forms.ToolStripMenuItem("Build &Output");
			this.mViewOutputMenuItem = new System.Windows.Forms.ToolStripMenuItem("&View Output");
			this.mHelpMenu = new System.Windows.Forms.ToolStripMenuItem("&Help");
			this.mTabs = new System.Windows.Forms.TabControl();
			this.mAnnotatePage = new System.Windows.Forms.TabPage("Annotate");
			this.mOptionsPage = new System.Windows.Forms.TabPage("Options");
			this.mOutputPage = new System.Windows.Forms.TabPage("Outputs");
			this.mAnnotateTab = new Jaltetor.TechWriter.AnnotateTab();
			this.mOptionsTab = new Jaltetor.TechWriter.SchemaOptionsTab();
			this.mOutputTab = new Jaltetor.TechWriter.OutputTab();
			this.mStatus = new System.Windows.Forms.StatusStrip();
			this.mStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mMenu.SuspendLayout();
			this.mTabs.SuspendLayout();
			this.SuspendLayout();
			// 
			// mMenu
			// 
			this.mMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.mFileMenu, this.mEditMenu, this.mInsertMenu, this.mFormatMenu, this.mSourceMenu, this.mBuildMenu, this.mHelpMenu});
			this.mMenu.Name = "mMenu";
			// 
			// mFileMenu
			// 
			this.mFileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				new System.Windows.Forms.ToolStripMenuItem("&New", null, new System.EventHandler(this.mNewMenuItem_Click)) { ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N },
				new System.Windows.Forms.ToolStripMenuItem("&Open...", null, new System.EventHandler(this.mOpenMenuItem_Click)) { ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O },
				new System.Windows.Forms.ToolStripMenuItem("&Save", null, new System.EventHandler(this.mSaveMenuItem_Click)) { ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S },
				new System.Windows.Forms.ToolStripMenuItem("Save &As...", null, new System.EventHandler(this.mSaveAsMenuItem_Click)),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("&Import Annotations...", null, new System.EventHandler(this.mImportMenuItem_Click)),
				new System.Windows.Forms.ToolStripMenuItem("&Export Annotations...", null, new System.EventHandler(this.mExportMenuItem_Click)),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("E&xit", null, new System.EventHandler(this.mExitMenuItem_Click))});
			// 
			// mEditMenu
			// 
			this.mEditMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				new System.Windows.Forms.ToolStripMenuItem("Cu&t", null, delegate { this.mAnnotateTab.Cut(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Copy", null, delegate { this.mAnnotateTab.Copy(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Paste", null, delegate { this.mAnnotateTab.Paste(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Delete", null, delegate { this.mAnnotateTab.Delete(); }),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("&Remove Annotation", null, delegate { this.mAnnotateTab.RemoveAnnotation(); }),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("Pr&int...", null, delegate { this.mAnnotateTab.Print(); })});
			// 
			// mInsertMenu
			// 
			this.mInsertMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				new System.Windows.Forms.ToolStripMenuItem("&Image...", null, delegate { this.mAnnotateTab.InsertImage(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Table...", null, delegate { this.mAnnotateTab.InsertTable(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Link...", null, delegate { this.mAnnotateTab.Link(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Field", null, new System.Windows.Forms.ToolStripItem[] {
					new System.Windows.Forms.ToolStripMenuItem("Short Date", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "short-date" },
					new System.Windows.Forms.ToolStripMenuItem("Long Date", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "long-date" },
					new System.Windows.Forms.ToolStripMenuItem("Short Time", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "short-time" },
					new System.Windows.Forms.ToolStripMenuItem("Long Time", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "long-time" },
					new System.Windows.Forms.ToolStripMenuItem("Page Number", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "page-number" },
					new System.Windows.Forms.ToolStripMenuItem("Page Count", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "page-count" },
					new System.Windows.Forms.ToolStripMenuItem("Document Title", null, new System.EventHandler(this.mFieldMenuItem_Click)) { Tag = "document-title" }})});
			// 
			// mFormatMenu
			// 
			this.mFormatMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				new System.Windows.Forms.ToolStripMenuItem("&Style", null, new System.Windows.Forms.ToolStripItem[] {
					new System.Windows.Forms.ToolStripMenuItem("Normal", null, new System.EventHandler(this.mStyleMenuItem_Click)) { Tag = "para" },
					new System.Windows.Forms.ToolStripMenuItem("Code", null, new System.EventHandler(this.mStyleMenuItem_Click)) { Tag = "programlisting" },
					new System.Windows.Forms.ToolStripMenuItem("Title", null, new System.EventHandler(this.mStyleMenuItem_Click)) { Tag = "other" }}),
				new System.Windows.Forms.ToolStripMenuItem("&Heading", null, new System.Windows.Forms.ToolStripItem[] {
					new System.Windows.Forms.ToolStripMenuItem("Heading 1", null, new System.EventHandler(this.mHeadingMenuItem_Click)) { Tag = "sect1" },
					new System.Windows.Forms.ToolStripMenuItem("Heading 2", null, new System.EventHandler(this.mHeadingMenuItem_Click)) { Tag = "sect2" },
					new System.Windows.Forms.ToolStripMenuItem("Heading 3", null, new System.EventHandler(this.mHeadingMenuItem_Click)) { Tag = "sect3" },
					new System.Windows.Forms.ToolStripMenuItem("Heading 4", null, new System.EventHandler(this.mHeadingMenuItem_Click)) { Tag = "sect4" },
					new System.Windows.Forms.ToolStripMenuItem("Heading 5", null, new System.EventHandler(this.mHeadingMenuItem_Click)) { Tag = "sect5" }}),
				new System.Windows.Forms.ToolStripMenuItem("&Bulleted List", null, delegate { this.mAnnotateTab.BulletedList(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Numbered List", null, new System.Windows.Forms.ToolStripItem[] {
					new System.Windows.Forms.ToolStripMenuItem("Numbered", null, new System.EventHandler(this.mNumberedListMenuItem_Click)),
					new System.Windows.Forms.ToolStripMenuItem("1, 2, 3", null, new System.EventHandler(this.mNumberedListMenuItem_Click)) { Tag = "arabic" },
					new System.Windows.Forms.ToolStripMenuItem("I, II, III", null, new System.EventHandler(this.mNumberedListMenuItem_Click)) { Tag = "upperroman" },
					new System.Windows.Forms.ToolStripMenuItem("i, ii, iii", null, new System.EventHandler(this.mNumberedListMenuItem_Click)) { Tag = "lowerroman" },
					new System.Windows.Forms.ToolStripMenuItem("A, B, C", null, new System.EventHandler(this.mNumberedListMenuItem_Click)) { Tag = "upperalpha" },
					new System.Windows.Forms.ToolStripMenuItem("a, b, c", null, new System.EventHandler(this.mNumberedListMenuItem_Click)) { Tag = "loweralpha" }}),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("B&old", null, delegate { this.mAnnotateTab.Bold(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Italic", null, delegate { this.mAnnotateTab.Italics(); }),
				new System.Windows.Forms.ToolStripMenuItem("Subscrip&t", null, delegate { this.mAnnotateTab.Subscript(); }),
				new System.Windows.Forms.ToolStripMenuItem("Su&perscript", null, delegate { this.mAnnotateTab.Superscript(); }),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("Align &Left", null, delegate { this.mAnnotateTab.AlignLeft(); }),
				new System.Windows.Forms.ToolStripMenuItem("&Center", null, delegate { this.mAnnotateTab.Center(); }),
				new System.Windows.Forms.ToolStripMenuItem("Align &Right", null, delegate { this.mAnnotateTab.AlignRight(); }),
				new System.Windows.Forms.ToolStripMenuItem("In&dent", null, delegate { this.mAnnotateTab.Indent(); }),
				new System.Windows.Forms.ToolStripMenuItem("O&utdent", null, delegate { this.mAnnotateTab.Outdent(); }),
				new System.Windows.Forms.ToolStripSeparator(),
				new System.Windows.Forms.ToolStripMenuItem("Clear &Formatting", null, delegate { this.mAnnotateTab.ClearFormatting(); })});
			// 
			// mSourceMenu
			// 
			this.mSourceMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				new System.Windows.Forms.ToolStripMenuItem("&Add Source...", null, new System.EventHandler(this.mAddSourceMenuItem_Click)),
				this.mSourcePropertiesMenuItem});
			this.mSourcePropertiesMenuItem.Enabled = false;
			// 
			// mBuildMenu
			// 
			this.mBuildMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				new System.Windows.Forms.ToolStripMenuItem("Build &All", null, new System.EventHandler(this.mBuildAllMenuItem_Click)) { ShortcutKeys = System.Windows.Forms.Keys.F5 },
				this.mBuildOutputMenuItem,
				this.mViewOutputMenuItem});
			this.mBuildMenu.DropDownOpening += new System.EventHandler(this.mBuildMenu_DropDownOpening);
			// 
			// mHelpMenu
			// 
			this.mHelpMenu.DropDownItems.Add(new System.Windows.Forms.ToolStripMenuItem("&About TechWriter", null, new System.EventHandler(this.mAboutMenuItem_Click)));
			// 
			// mTabs
			// 
			this.mTabs.Controls.Add(this.mAnnotatePage);
			this.mTabs.Controls.Add(this.mOptionsPage);
			this.mTabs.Controls.Add(this.mOutputPage);
			this.mTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mTabs.Name = "mTabs";
			this.mTabs.SelectedIndexChanged += new System.EventHandler(this.mTabs_SelectedIndexChanged);
			// 
			// tab pages
			// 
			this.mAnnotatePage.Controls.Add(this.mAnnotateTab);
			this.mOptionsPage.Controls.Add(this.mOptionsTab);
			this.mOutputPage.Controls.Add(this.mOutputTab);
			this.mAnnotateTab.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mOptionsTab.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mOutputTab.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// mStatus
			// 
			this.mStatus.Items.Add(this.mStatusLabel);
			this.mStatus.Name = "mStatus";
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(960, 680);
			this.Controls.Add(this.mTabs);
			this.Controls.Add(this.mStatus);
			this.Controls.Add(this.mMenu);
			this.MainMenuStrip = this.mMenu;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TechWriter for XML Schemas";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.mMenu.ResumeLayout(false);
			this.mMenu.PerformLayout();
			this.mTabs.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
