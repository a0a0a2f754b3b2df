/*
 * Collects the pages a source needs, shows them one at a time in a single panel, and exposes the
 * resulting Source. For a new source, page 0 is the list of source kinds, and the chosen kind's
 * property controls follow it; for an existing source, only that source's controls are used. Every
 * time ShowPage shows a page, it runs the load on a verify page and resets the Back, Next and
 * Finish buttons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Adds a source to a project: the kind of source, then the source's own property pages, the
	/// last of which loads it. For an existing source it shows its pages only.
	/// </summary>
	public class SourceWizard : Form
	{
		private ListView mTypeList;
		private ImageList mIcons;
		private Panel mPagePanel;
		private Button mBackButton;
		private Button mNextButton;
		private Button mFinishButton;
		private Button mCancelButton;
		private ISettings mSettings;
		private Source mSource;
		private List<Control> mPages = new List<Control>();
		private int mPage;

		/// <summary>
		/// A wizard for a new source of the project.
		/// </summary>
		public SourceWizard(ISettings settings)
		{
			InitializeComponent();
			mSettings = settings;
			foreach (SourceType type in SchemaSourceFactory.GetSourceTypes().Values)
			{
				mIcons.Images.Add(type.Id, type.Icon);
				ListViewItem item = new ListViewItem(new string[] { type.Name, type.Description }, type.Id);
				item.Tag = type;
				mTypeList.Items.Add(item);
			}
			mPages.Add(mTypeList);
			ShowPage(0);
		}

		/// <summary>
		/// The property pages of an existing source.
		/// </summary>
		public SourceWizard(ISettings settings, Source source)
		{
			InitializeComponent();
			mSettings = settings;
			mSource = source;
			mPages.AddRange(source.GetPropertyControls());
			Text = "Source Properties";
			ShowPage(0);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mTypeList = new System.Windows.Forms.ListView();
			this.mIcons = new System.Windows.Forms.ImageList();
			this.mPagePanel = new System.Windows.Forms.Panel();
			this.mBackButton = new System.Windows.Forms.Button();
			this.mNextButton = new System.Windows.Forms.Button();
			this.mFinishButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mTypeList
			// 
			this.mTypeList.Columns.Add("Source", 140);
			this.mTypeList.Columns.Add("Description", 260);
			this.mTypeList.FullRowSelect = true;
			this.mTypeList.HideSelection = false;
			this.mTypeList.MultiSelect = false;
			this.mTypeList.Name = "mTypeList";
			this.mTypeList.SmallImageList = this.mIcons;
			this.mTypeList.Text = "Kind of source";
			this.mTypeList.View = System.Windows.Forms.View.Details;
			// 
			// mPagePanel
			// 
			this.mPagePanel.Location = new System.Drawing.Point(12, 12);
			this.mPagePanel.Name = "mPagePanel";
			this.mPagePanel.Size = new System.Drawing.Size(420, 220);
			// 
			// mBackButton
			// 
			this.mBackButton.Location = new System.Drawing.Point(114, 244);
			this.mBackButton.Name = "mBackButton";
			this.mBackButton.Size = new System.Drawing.Size(75, 23);
			this.mBackButton.Text = "< Back";
			this.mBackButton.Click += new System.EventHandler(this.mBackButton_Click);
			// 
			// mNextButton
			// 
			this.mNextButton.Location = new System.Drawing.Point(195, 244);
			this.mNextButton.Name = "mNextButton";
			this.mNextButton.Size = new System.Drawing.Size(75, 23);
			this.mNextButton.Text = "Next >";
			this.mNextButton.Click += new System.EventHandler(this.mNextButton_Click);
			// 
			// mFinishButton
			// 
			this.mFinishButton.Location = new System.Drawing.Point(276, 244);
			this.mFinishButton.Name = "mFinishButton";
			this.mFinishButton.Size = new System.Drawing.Size(75, 23);
			this.mFinishButton.Text = "Finish";
			this.mFinishButton.Click += new System.EventHandler(this.mFinishButton_Click);
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(357, 244);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.Text = "Cancel";
			// 
			// SourceWizard
			// 
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(444, 279);
			this.Controls.Add(this.mPagePanel);
			this.Controls.Add(this.mBackButton);
			this.Controls.Add(this.mNextButton);
			this.Controls.Add(this.mFinishButton);
			this.Controls.Add(this.mCancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SourceWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Source";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The source being added or edited.
		/// </summary>
		public Source Source
		{
			get { return mSource; }
		}

		private void ShowPage(int page)
		{
			mPage = page;
			mPagePanel.Controls.Clear();
			Control control = mPages[page];
			control.Dock = DockStyle.Fill;
			mPagePanel.Controls.Add(control);
			VerifySchemaPage verify = control as VerifySchemaPage;
			if (verify != null)
			{
				verify.Verify(mSettings);
			}
			mBackButton.Enabled = page > 0;
			// For example, a new source has one page, so on page 0 Next is enabled only because no
			// source exists yet. After a kind with two pages is chosen there are three pages, so
			// Next is disabled on page 2.
			mNextButton.Enabled = page < mPages.Count - 1 || page == 0 && mSource == null;
			// Finish needs a source and the last page, and when that page is a verify page, a
			// successful load as well.
			mFinishButton.Enabled = mSource != null && page == mPages.Count - 1 && (verify == null || verify.Verified);
		}

		private void mBackButton_Click(object sender, EventArgs e)
		{
			ShowPage(mPage - 1);
		}

		private void mNextButton_Click(object sender, EventArgs e)
		{
			// Leaving the first page of a new source creates the source of the chosen kind.
			if (mPages[mPage] == mTypeList)
			{
				// With no kind selected, the wizard stays on the first page.
				if (mTypeList.SelectedItems.Count == 0)
				{
					return;
				}
				mSource = SchemaSourceFactory.CreateSourceProvider((SourceType)mTypeList.SelectedItems[0].Tag);
				// Removing every page after the first drops the pages of any kind chosen earlier,
				// so going Back and choosing a different kind replaces both the source and its
				// pages.
				mPages.RemoveRange(1, mPages.Count - 1);
				mPages.AddRange(mSource.GetPropertyControls());
			}
			ShowPage(mPage + 1);
		}

		private void mFinishButton_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modally shown form closes it, and the caller then reads
			// Source.
			DialogResult = DialogResult.OK;
		}
	}
}
