using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// The main window: the open project in the Annotate, Options and Outputs tabs, and the
	/// menus that act on it. It is also the licensed product: the licence is validated against it.
	/// </summary>
	[LicenseProvider(typeof(TechWriterLicenseProvider))]
	public partial class MainForm : Form, ILicensedProduct
	{
		private const string ProjectFilter = "TechWriter projects (*.twp)|*.twp|All files (*.*)|*.*";

		private SettingsBase mSettings;
		private TechWriterLicense mLicense;
		private SchemaProject mProject;

		public MainForm(SettingsBase settings)
		{
			mSettings = settings;
			mLicense = (TechWriterLicense)LicenseManager.Validate(typeof(MainForm), this);
			InitializeComponent();
			// The tab raises both events without a check, so they are handled before it is bound.
			mAnnotateTab.SourceChanged += new EventHandler<EventArgs>(mAnnotateTab_SourceChanged);
			mAnnotateTab.SelectionChanged += new EventHandler<EventArgs>(mAnnotateTab_SelectionChanged);
			BindProject(new SchemaProject());
		}

		public TechWriterLicense License
		{
			get { return mLicense; }
		}

		/// <summary>
		/// The open project.
		/// </summary>
		public SchemaProject Project
		{
			get { return mProject; }
		}

		#region ILicensedProduct
		public SettingsBase Settings
		{
			get { return mSettings; }
		}

		public string ProductCode
		{
			get { return "TWS"; }
		}

		public string BundleCode
		{
			get { return "TWB"; }
		}

		public string PublisherKey
		{
			get { return "Jaltetor.TechWriter.Schema"; }
		}

		public string BundleKey
		{
			get { return "Jaltetor.TechWriter.Bundle"; }
		}
		#endregion

		#region Project

		/// <summary>
		/// Marks the open project as changed.
		/// </summary>
		public void UpdateProject()
		{
			mProject.IsDirty = true;
			UpdateTitle();
		}

		/// <summary>
		/// Writes the editor back into the project and saves it, asking for a file when it has
		/// none. Returns false when the user cancels.
		/// </summary>
		public bool SaveProject()
		{
			if (mProject.Path == null)
			{
				return SaveProjectAs();
			}
			SaveProject(mProject.Path);
			return true;
		}

		public bool SaveProjectAs()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = ProjectFilter;
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return false;
				}
				SaveProject(dialog.FileName);
				return true;
			}
		}

		public void SaveProject(string path)
		{
			mAnnotateTab.UnbindAndContinue(mProject);
			mProject.Save(path);
			UpdateTitle();
		}

		/// <summary>
		/// Opens a project file, or says why it does not open. Sources that do not load are
		/// reported and stay in the project.
		/// </summary>
		public void OpenProject(string path)
		{
			SchemaProject project = SchemaProject.Open(path);
			if (project == null)
			{
				MessageBox.Show(this, "The file " + path + " is not a TechWriter project.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			project.Upgrade();
			project.Load();
			foreach (Source source in project.Sources)
			{
				try
				{
					source.Load(project);
				}
				catch (DataException ex)
				{
					MessageBox.Show(this, ex.Message, source.Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			project.IsDirty = false;
			BindProject(project);
		}

		/// <summary>
		/// Closes the open project, asking first to save a changed one. Returns false when the
		/// user cancels.
		/// </summary>
		public bool CloseProject()
		{
			mAnnotateTab.UnbindAndContinue(mProject);
			if (mProject.IsDirty)
			{
				DialogResult answer = MessageBox.Show(this, "Save the changes to the project?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (answer == DialogResult.Cancel || answer == DialogResult.Yes && !SaveProject())
				{
					return false;
				}
			}
			UnbindProject();
			mProject.Close();
			return true;
		}

		private void BindProject(SchemaProject project)
		{
			mProject = project;
			bool mismatches = mAnnotateTab.Bind(mProject);
			mOptionsTab.Bind(mProject);
			mOutputTab.Bind(mProject);
			UpdateTitle();
			if (mismatches)
			{
				mAnnotateTab.ShowMismatches();
			}
		}

		private void UnbindProject()
		{
			mAnnotateTab.Unbind(mProject);
			mAnnotateTab.Unbind();
			mOutputTab.Unbind();
			mOptionsTab.Unbind();
		}

		/// <summary>
		/// Binds the Annotate tab again, after the project's sources changed.
		/// </summary>
		private void RebindAnnotations()
		{
			mAnnotateTab.Unbind(mProject);
			mAnnotateTab.Unbind();
			if (mAnnotateTab.Bind(mProject))
			{
				mAnnotateTab.ShowMismatches();
			}
		}

		private void UpdateTitle()
		{
			Text = (mProject.Name == null ? "Untitled" : mProject.Name) + (mProject.IsDirty ? "*" : "") + " - TechWriter for XML Schemas";
		}

		#endregion

		#region Sources

		/// <summary>
		/// Adds a source, and the sources it depends on, through the source wizard.
		/// </summary>
		public void AddSource()
		{
			using (SourceWizard wizard = new SourceWizard(mProject))
			{
				if (wizard.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				mAnnotateTab.UnbindAndContinue(mProject);
				mProject.Sources.Add(wizard.Source);
				mProject.Sources.AddRange(wizard.Source.GetDependencies());
			}
			RebindAnnotations();
			UpdateProject();
		}

		/// <summary>
		/// Shows the property pages of the selected source; a new name goes through RenameSource.
		/// </summary>
		public void SourceProperties()
		{
			SchemaSource source = mAnnotateTab.GetSelectedSource() as SchemaSource;
			if (source == null)
			{
				return;
			}
			mAnnotateTab.UnbindAndContinue(mProject);
			string oldName = source.Name;
			string oldPath = source.SchemaPath;
			using (SourceWizard wizard = new SourceWizard(mProject, source))
			{
				if (wizard.ShowDialog(this) != DialogResult.OK)
				{
					source.Name = oldName;
					source.SchemaPath = oldPath;
					return;
				}
			}
			if (source.Name != oldName)
			{
				mProject.RenameSource(oldName, source.Name);
			}
			RebindAnnotations();
			UpdateProject();
		}

		#endregion

		#region Build

		/// <summary>
		/// Builds every output, or the one named, and views it when asked. Errors reach the user
		/// as the messages the outputs throw.
		/// </summary>
		public void Build(string outputName, bool view)
		{
			mAnnotateTab.UnbindAndContinue(mProject);
			Cursor = Cursors.WaitCursor;
			try
			{
				mProject.Build(mLicense, outputName, view);
			}
			catch (Exception ex) when (ex is ApplicationException || ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException || ex is XmlException)
			{
				MessageBox.Show(this, ex.Message, "Build", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		#endregion

		#region Annotations

		public void ImportAnnotations(string file)
		{
			mAnnotateTab.UnbindAndContinue(mProject);
			try
			{
				if (Path.GetExtension(file).ToLower() == ".xml")
				{
					Annotation.ImportXml(mProject, file);
				}
				else
				{
					Annotation.Import(mProject, file);
				}
			}
			catch (Exception ex) when (ex is InvalidOperationException || ex is InvalidDataException || ex is IOException)
			{
				MessageBox.Show(this, ex.Message, "Import Annotations", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// An import brings annotations that repeat the items' own text; those are removed.
			foreach (Source source in mProject.Sources)
			{
				source.MinimizeAnnotations();
			}
			RebindAnnotations();
			UpdateProject();
		}

		/// <summary>
		/// Writes the annotations as CSV, or as XML in the form ImportXml reads back.
		/// </summary>
		public void ExportAnnotations(string file)
		{
			mAnnotateTab.UnbindAndContinue(mProject);
			if (Path.GetExtension(file).ToLower() != ".xml")
			{
				Annotation.Export(mProject, file);
				return;
			}
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(file, settings))
			{
				writer.WriteStartElement("Annotations");
				writer.WriteAttributeString("model", CommentModel.Html.ToString());
				// The project's title and description come first, in the top-level Annotation that
				// ImportXml reads them from.
				Dictionary<string, Annotation> annotations = Annotation.ListToDictionary(mProject.Annotations);
				string title = Annotation.GetText(annotations, new Annotation("Sources", string.Empty, AnnotationType.Title), null);
				CommentBlock block = new CommentBlock();
				block.Summary = Annotation.GetXml(annotations, new Annotation("Sources", string.Empty, AnnotationType.Description), null);
				if (title != null || block.Summary != null)
				{
					writer.WriteStartElement("Annotation");
					if (title != null)
					{
						writer.WriteAttributeString("title", title);
					}
					block.FormatToXml(CommentModel.Html, false, writer);
					writer.WriteEndElement();
				}
				foreach (Source source in mProject.Sources)
				{
					source.WriteAnnotationsToXml(mProject, writer, CommentModel.Html);
				}
				writer.WriteEndElement();
			}
		}

		#endregion

		#region Event handlers

		private void mAnnotateTab_SourceChanged(object sender, EventArgs e)
		{
			mSourcePropertiesMenuItem.Enabled = mAnnotateTab.GetSelectedSource() != null;
		}

		private void mAnnotateTab_SelectionChanged(object sender, EventArgs e)
		{
			mStatusLabel.Text = sender as string;
		}

		private void mTabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool annotating = mTabs.SelectedTab == mAnnotatePage;
			mEditMenu.Enabled = annotating;
			mInsertMenu.Enabled = annotating;
			mFormatMenu.Enabled = annotating;
		}

		private void mBuildMenu_DropDownOpening(object sender, EventArgs e)
		{
			mBuildOutputMenuItem.DropDownItems.Clear();
			mViewOutputMenuItem.DropDownItems.Clear();
			foreach (Output output in mProject.Outputs)
			{
				string name = output.Name;
				mBuildOutputMenuItem.DropDownItems.Add(name, null, delegate { Build(name, false); });
				mViewOutputMenuItem.DropDownItems.Add(name, null, delegate { Build(name, true); });
			}
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			e.Cancel = !CloseProject();
		}

		private void mNewMenuItem_Click(object sender, EventArgs e)
		{
			if (CloseProject())
			{
				BindProject(new SchemaProject());
			}
		}

		private void mOpenMenuItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = ProjectFilter;
				if (dialog.ShowDialog(this) == DialogResult.OK && CloseProject())
				{
					OpenProject(dialog.FileName);
				}
			}
		}

		private void mSaveMenuItem_Click(object sender, EventArgs e)
		{
			SaveProject();
		}

		private void mSaveAsMenuItem_Click(object sender, EventArgs e)
		{
			SaveProjectAs();
		}

		private void mImportMenuItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Annotations (*.csv;*.xml)|*.csv;*.xml";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					ImportAnnotations(dialog.FileName);
				}
			}
		}

		private void mExportMenuItem_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "CSV (*.csv)|*.csv|XML (*.xml)|*.xml";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					ExportAnnotations(dialog.FileName);
				}
			}
		}

		private void mExitMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void mAddSourceMenuItem_Click(object sender, EventArgs e)
		{
			AddSource();
		}

		private void mSourcePropertiesMenuItem_Click(object sender, EventArgs e)
		{
			SourceProperties();
		}

		private void mBuildAllMenuItem_Click(object sender, EventArgs e)
		{
			Build(null, false);
		}

		private void mAboutMenuItem_Click(object sender, EventArgs e)
		{
			using (SplashForm about = new SplashForm(this, mLicense, true))
			{
				// The splash has no buttons in preview: a click on it, or leaving it, closes it.
				EventHandler close = delegate { about.Close(); };
				about.Click += close;
				foreach (Control control in about.Controls)
				{
					control.Click += close;
				}
				about.Deactivate += close;
				about.ShowDialog(this);
			}
		}

		private void mNumberedListMenuItem_Click(object sender, EventArgs e)
		{
			mAnnotateTab.NumberedList((string)((ToolStripItem)sender).Tag);
		}

		private void mFieldMenuItem_Click(object sender, EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			mAnnotateTab.InsertField((string)item.Tag, item.Text);
		}

		private void mStyleMenuItem_Click(object sender, EventArgs e)
		{
			mAnnotateTab.SetStyleTag((string)((ToolStripItem)sender).Tag);
		}

		private void mHeadingMenuItem_Click(object sender, EventArgs e)
		{
			mAnnotateTab.SetHeadingTag((string)((ToolStripItem)sender).Tag);
		}

		#endregion
	}
}
