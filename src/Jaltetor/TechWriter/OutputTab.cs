/*
 * Edits a project's output settings: the output folder, language file, style sheet file, two
 * flags, and the list of outputs. Bind attaches the control to a settings object, fills the grid
 * from its Outputs list and binds the text boxes and check boxes two-way to settings properties;
 * Unbind detaches them again. Row index in the grid and index in settings.Outputs are kept equal,
 * and the current row's output shows its own property control in the right-hand panel. Every edit
 * reaches the application through UpdateProject, which climbs the parent chain to MainForm.
 * Resizing moves and stretches controls by how far the tab differs from the sizes recorded at the
 * first layout.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Microsoft.Win32;
using File = System.IO.File;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using DirectoryInfo = System.IO.DirectoryInfo;

#endregion

namespace Jaltetor.TechWriter
{
    /// <summary>
    /// Tab page control that is bound to one settings object at a time and reports changes to the
    /// enclosing MainForm.
    /// </summary>
    public class OutputTab : UserControl
    {
        private IContainer components;
        private GroupBox mOptionsBox;
        private Label mFolderLabel;
        private TextBox mFolderTextBox;
        private Button mFolderBrowseButton;
        private GroupBox mOutputBox;
        private GroupBox mBuildOptionsBox;
        private Button mRemoveButton;
        private Button mAddButton;
        private Label mOutputLabel;
        private DataGridView mOutputGrid;
        private DataGridViewTextBoxColumn mNameColumn;
        private DataGridViewTextBoxColumn mTypeColumn;
        private FolderBrowserDialog mBrowseFolderDialog;
        private CheckBox mOmitDocumentSummary;
        private CheckBox mMarkMissingDescriptions;
        private OpenFileDialog mOpenLanguageFileDialog;
        private TextBox mLanguageFileBox;
        private Button mLanguageFileButton;
        private Label mLanguageFileLabel;
        private ImageList mImageList;
        private Label mOutputStylesLabel;
        private Button mOutputStylesButton;
        private TextBox mOutputStylesBox;
        private OpenFileDialog mOpenOutputStylesDialog;
        private Panel mBuildOptionsPanel;

        /// <summary>
        /// Starts true so that text changes raised while controls are built and bound do not mark
        /// the project; Bind clears it at its end.
        /// </summary>
        private bool mIsInitializing = true;

        /// <summary>
        /// Null before Bind and after Unbind; the click handlers and grid handler read it without a
        /// null check, so they rely on Bind having run.
        /// </summary>
        private Common.ISettings mSettings;

        /// <summary>
        /// Designed sizes and positions recorded by OutputTab_Layout; a recorded tab height of zero
        /// means nothing has been recorded yet.
        /// </summary>
        private int mOriginalBuildOptionsBoxHeight;
        private int mOriginalBuildOptionsBoxLeft;
        private int mOriginalBuildOptionsBoxWidth;
        private int mOriginalButtonTop;
        private int mOriginalFolderBrowseButtonLeft;
        private int mOriginalFolderTextBoxWidth;
        private int mOriginalOptionsBoxWidth;
        private int mOriginalOutputBoxHeight;
        private int mOriginalOutputBoxWidth;

        private int mOriginalOutputGridHeight;
        private int mOriginalOutputGridWidth;
        private int mOriginalOutputStylesButtonLeft;
        private int mOriginalOutputStylesTextBoxWidth;
        private int mOriginalTabHeight;

        private int mOriginalTabWidth;

        public OutputTab()
        {
            InitializeComponent();
            // The designed sizes are recorded now: the first Layout event comes only once the host
            // has docked the tab, at whatever size its container had then.
            OutputTab_Layout(this, null);

            mBrowseFolderDialog.RootFolder = Environment.SpecialFolder.Desktop;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // The container owns the image list created with it, so disposing it disposes that
                // list too.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            mOptionsBox = new GroupBox();
            mOutputStylesButton = new Button();
            mOutputStylesBox = new TextBox();
            mOutputStylesLabel = new Label();
            mLanguageFileBox = new TextBox();
            mLanguageFileButton = new Button();
            mLanguageFileLabel = new Label();
            mMarkMissingDescriptions = new CheckBox();
            mOmitDocumentSummary = new CheckBox();
            mFolderLabel = new Label();
            mFolderTextBox = new TextBox();
            mFolderBrowseButton = new Button();
            mOutputBox = new GroupBox();
            mBuildOptionsBox = new GroupBox();
            mRemoveButton = new Button();
            mAddButton = new Button();
            mOutputLabel = new Label();
            mOutputGrid = new DataGridView();
            mNameColumn = new DataGridViewTextBoxColumn();
            mTypeColumn = new DataGridViewTextBoxColumn();
            mBrowseFolderDialog = new FolderBrowserDialog();
            mOpenLanguageFileDialog = new OpenFileDialog();
            mImageList = new ImageList(components);
            mOpenOutputStylesDialog = new OpenFileDialog();
            mBuildOptionsPanel = new Panel();
            mOptionsBox.SuspendLayout();
            mOutputBox.SuspendLayout();
            mBuildOptionsBox.SuspendLayout();
            ((ISupportInitialize) mOutputGrid).BeginInit();
            SuspendLayout();
            //
            // mOptionsBox
            //
            mOptionsBox.Controls.Add(mOutputStylesButton);
            mOptionsBox.Controls.Add(mOutputStylesBox);
            mOptionsBox.Controls.Add(mOutputStylesLabel);
            mOptionsBox.Controls.Add(mLanguageFileBox);
            mOptionsBox.Controls.Add(mLanguageFileButton);
            mOptionsBox.Controls.Add(mLanguageFileLabel);
            mOptionsBox.Controls.Add(mMarkMissingDescriptions);
            mOptionsBox.Controls.Add(mOmitDocumentSummary);
            mOptionsBox.Controls.Add(mFolderLabel);
            mOptionsBox.Controls.Add(mFolderTextBox);
            mOptionsBox.Controls.Add(mFolderBrowseButton);
            mOptionsBox.Location = new Point(4, 3);
            mOptionsBox.Name = "mOptionsBox";
            mOptionsBox.Size = new Size(633, 151);
            mOptionsBox.TabIndex = 0;
            mOptionsBox.TabStop = false;
            mOptionsBox.Text = "Output Options";
            //
            // mOutputStylesButton
            //
            mOutputStylesButton.Location = new Point(551, 70);
            mOutputStylesButton.Name = "mOutputStylesButton";
            mOutputStylesButton.Size = new Size(76, 23);
            mOutputStylesButton.TabIndex = 9;
            mOutputStylesButton.Text = "Select...";
            mOutputStylesButton.UseVisualStyleBackColor = true;
            mOutputStylesButton.Click += mOutputStylesButton_Click;
            //
            // mOutputStylesBox
            //
            mOutputStylesBox.Location = new Point(99, 72);
            mOutputStylesBox.Name = "mOutputStylesBox";
            mOutputStylesBox.Size = new Size(446, 20);
            mOutputStylesBox.TabIndex = 8;
            //
            // mOutputStylesLabel
            //
            mOutputStylesLabel.AutoSize = true;
            mOutputStylesLabel.Location = new Point(10, 75);
            mOutputStylesLabel.Name = "mOutputStylesLabel";
            mOutputStylesLabel.Size = new Size(83, 13);
            mOutputStylesLabel.TabIndex = 7;
            mOutputStylesLabel.Text = "Style Sheet File:";
            //
            // mLanguageFileBox
            //
            mLanguageFileBox.Location = new Point(99, 46);
            mLanguageFileBox.Name = "mLanguageFileBox";
            mLanguageFileBox.Size = new Size(446, 20);
            mLanguageFileBox.TabIndex = 5;
            //
            // mLanguageFileButton
            //
            mLanguageFileButton.Location = new Point(551, 44);
            mLanguageFileButton.Name = "mLanguageFileButton";
            mLanguageFileButton.Size = new Size(76, 23);
            mLanguageFileButton.TabIndex = 6;
            mLanguageFileButton.Text = "Select...";
            mLanguageFileButton.UseVisualStyleBackColor = true;
            mLanguageFileButton.Click += mLanguageFileButton_Click;
            //
            // mLanguageFileLabel
            //
            mLanguageFileLabel.AutoSize = true;
            mLanguageFileLabel.Location = new Point(10, 49);
            mLanguageFileLabel.Name = "mLanguageFileLabel";
            mLanguageFileLabel.Size = new Size(77, 13);
            mLanguageFileLabel.TabIndex = 4;
            mLanguageFileLabel.Text = "Language File:";
            //
            // mMarkMissingDescriptions
            //
            mMarkMissingDescriptions.AutoSize = true;
            mMarkMissingDescriptions.Location = new Point(13, 125);
            mMarkMissingDescriptions.Name = "mMarkMissingDescriptions";
            mMarkMissingDescriptions.Size = new Size(252, 17);
            mMarkMissingDescriptions.TabIndex = 6;
            mMarkMissingDescriptions.Text = "Mark missing descriptions with an error message";
            mMarkMissingDescriptions.UseVisualStyleBackColor = true;
            mMarkMissingDescriptions.Click += OnOptionClick;
            //
            // mOmitDocumentSummary
            //
            mOmitDocumentSummary.AutoSize = true;
            mOmitDocumentSummary.Location = new Point(13, 102);
            mOmitDocumentSummary.Name = "mOmitDocumentSummary";
            mOmitDocumentSummary.Size = new Size(167, 17);
            mOmitDocumentSummary.TabIndex = 5;
            mOmitDocumentSummary.Text = "Omit document summary topic";
            mOmitDocumentSummary.UseVisualStyleBackColor = true;
            mOmitDocumentSummary.Click += OnOptionClick;
            //
            // mFolderLabel
            //
            mFolderLabel.AutoSize = true;
            mFolderLabel.Location = new Point(10, 22);
            mFolderLabel.Name = "mFolderLabel";
            mFolderLabel.Size = new Size(74, 13);
            mFolderLabel.TabIndex = 1;
            mFolderLabel.Text = "Output Folder:";
            //
            // mFolderTextBox
            //
            mFolderTextBox.Location = new Point(99, 20);
            mFolderTextBox.Name = "mFolderTextBox";
            mFolderTextBox.Size = new Size(446, 20);
            mFolderTextBox.TabIndex = 2;
            mFolderTextBox.TextChanged += OnTextChanged;
            //
            // mFolderBrowseButton
            //
            mFolderBrowseButton.Location = new Point(551, 18);
            mFolderBrowseButton.Name = "mFolderBrowseButton";
            mFolderBrowseButton.Size = new Size(76, 24);
            mFolderBrowseButton.TabIndex = 3;
            mFolderBrowseButton.Text = "Select...";
            mFolderBrowseButton.UseVisualStyleBackColor = true;
            mFolderBrowseButton.Click += mFolderBrowseButton_Click;
            //
            // mOutputBox
            //
            mOutputBox.Controls.Add(mBuildOptionsBox);
            mOutputBox.Controls.Add(mRemoveButton);
            mOutputBox.Controls.Add(mAddButton);
            mOutputBox.Controls.Add(mOutputLabel);
            mOutputBox.Controls.Add(mOutputGrid);
            mOutputBox.Location = new Point(4, 160);
            mOutputBox.Name = "mOutputBox";
            mOutputBox.Size = new Size(633, 280);
            mOutputBox.TabIndex = 1;
            mOutputBox.TabStop = false;
            mOutputBox.Text = "Output Types";
            //
            // mBuildOptionsBox
            //
            mBuildOptionsBox.Controls.Add(mBuildOptionsPanel);
            mBuildOptionsBox.Location = new Point(300, 19);
            mBuildOptionsBox.Name = "mBuildOptionsBox";
            mBuildOptionsBox.Size = new Size(327, 245);
            mBuildOptionsBox.TabIndex = 3;
            mBuildOptionsBox.TabStop = false;
            mBuildOptionsBox.Text = "Output Settings";
            //
            // mRemoveButton
            //
            mRemoveButton.Location = new Point(108, 242);
            mRemoveButton.Name = "mRemoveButton";
            mRemoveButton.Size = new Size(95, 22);
            mRemoveButton.TabIndex = 2;
            mRemoveButton.Text = "Remove";
            mRemoveButton.UseVisualStyleBackColor = true;
            mRemoveButton.Click += mRemoveButton_Click;
            //
            // mAddButton
            //
            mAddButton.Location = new Point(13, 242);
            mAddButton.Name = "mAddButton";
            mAddButton.Size = new Size(89, 22);
            mAddButton.TabIndex = 1;
            mAddButton.Text = "&Add...";
            mAddButton.UseVisualStyleBackColor = true;
            mAddButton.Click += mAddButton_Click;
            //
            // mOutputLabel
            //
            mOutputLabel.AutoSize = true;
            mOutputLabel.Location = new Point(10, 19);
            mOutputLabel.Name = "mOutputLabel";
            mOutputLabel.Size = new Size(150, 13);
            mOutputLabel.TabIndex = 1;
            mOutputLabel.Text = "Select the output types below:";
            //
            // mOutputGrid
            //
            mOutputGrid.AllowUserToAddRows = false;
            mOutputGrid.BackgroundColor = SystemColors.ControlLightLight;
            mOutputGrid.BorderStyle = BorderStyle.Fixed3D;
            mOutputGrid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            mOutputGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            mOutputGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            mOutputGrid.Columns.AddRange(new DataGridViewColumn[] {mNameColumn, mTypeColumn});
            mOutputGrid.Location = new Point(11, 35);
            mOutputGrid.Name = "mOutputGrid";
            mOutputGrid.ReadOnly = true;
            mOutputGrid.RowHeadersVisible = false;
            mOutputGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mOutputGrid.Size = new Size(283, 201);
            mOutputGrid.TabIndex = 0;
            mOutputGrid.CurrentCellChanged += mOutputGrid_CurrentCellChanged;
            //
            // mNameColumn
            //
            mNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            mNameColumn.HeaderText = "Name";
            mNameColumn.Name = "mNameColumn";
            mNameColumn.ReadOnly = true;
            mNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // mTypeColumn
            //
            mTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            mTypeColumn.HeaderText = "Type";
            mTypeColumn.Name = "mTypeColumn";
            mTypeColumn.ReadOnly = true;
            mTypeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // mBrowseFolderDialog
            //
            mBrowseFolderDialog.Description = "Select the folder to be used for output.";
            //
            // mOpenLanguageFileDialog
            //
            mOpenLanguageFileDialog.Filter = "XML files|*.xml|All files|*.*";
            mOpenLanguageFileDialog.Title = "Select a custom language file";
            //
            // mImageList
            //
            mImageList.ColorDepth = ColorDepth.Depth8Bit;
            mImageList.ImageSize = new Size(16, 16);
            mImageList.TransparentColor = Color.Transparent;
            //
            // mOpenOutputStylesDialog
            //
            mOpenOutputStylesDialog.Filter = "Stylesheet files (*.xsl;*.xslt;*.xml)|*.xsl;*.xslt;*.xml|All files|*.*";
            mOpenOutputStylesDialog.Title = "Select a custom language file";
            //
            // mBuildOptionsPanel
            //
            mBuildOptionsPanel.AutoScroll = true;
            mBuildOptionsPanel.Dock = DockStyle.Fill;
            mBuildOptionsPanel.Location = new Point(3, 16);
            mBuildOptionsPanel.Margin = new Padding(0);
            mBuildOptionsPanel.Name = "mBuildOptionsPanel";
            mBuildOptionsPanel.Size = new Size(321, 226);
            mBuildOptionsPanel.TabIndex = 0;
            //
            // OutputTab
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mOptionsBox);
            Controls.Add(mOutputBox);
            Name = "OutputTab";
            Size = new Size(640, 447);
            Load += OutputTab_Load;
            Layout += OutputTab_Layout;
            Resize += OutputTab_Resize;
            mOptionsBox.ResumeLayout(false);
            mOptionsBox.PerformLayout();
            mOutputBox.ResumeLayout(false);
            mOutputBox.PerformLayout();
            mBuildOptionsBox.ResumeLayout(false);
            ((ISupportInitialize) mOutputGrid).EndInit();
            ResumeLayout(false);
        }

        public void Bind(Common.ISettings settings)
        {
            // Raised again so that values pushed into the controls below do not count as user
            // edits.
            mIsInitializing = true;

            mSettings = settings;

            // load the output grid
            mOutputGrid.Rows.Clear();
            // A property control from any earlier settings object is removed so it cannot be
            // edited against the new settings.
            mBuildOptionsPanel.Controls.Clear();

            // The dictionary is keyed by an output's class name, and the lookup below throws if an
            // output's class has no entry.
            Dictionary<string, OutputType> outputTypes = OutputFactory.GetOutputTypes();

            foreach (Output output in settings.Outputs)
            {
                object[] data = {output.Name, outputTypes[output.GetType().Name].Name};
                mOutputGrid.Rows.Add(data);
            }

            // Each binding updates the settings object on every property change, so a keystroke in
            // a text box reaches settings at once.
            BindField(mFolderTextBox, "Text", mSettings, "OutputPath");
            BindField(mOmitDocumentSummary, "Checked", mSettings, "OmitDocumentSummary");
            BindField(mMarkMissingDescriptions, "Checked", mSettings, "MarkMissingDescriptions");
            BindField(mLanguageFileBox, "Text", mSettings, "Language");
            BindField(mOutputStylesBox, "Text", mSettings, "OutputStyles");

            // A fresh binding context gives the new bindings their own currency managers instead
            // of ones left from an earlier settings object.
            BindingContext = new BindingContext();
            mIsInitializing = false;

        }

        public void Unbind()
        {
            mIsInitializing = true;

            mOutputGrid.Rows.Clear();
            mFolderTextBox.DataBindings.Clear();
            mOmitDocumentSummary.DataBindings.Clear();
            mMarkMissingDescriptions.DataBindings.Clear();
            mLanguageFileBox.DataBindings.Clear();
            mOutputStylesBox.DataBindings.Clear();

            // Events that arrive after this point find no settings, so the handlers must not run
            // until Bind is called again.
            mSettings = null;
        }

        private void BindField(Control control, string property, object source, string member)
        {
            // Clearing first lets Bind run repeatedly on the same control; adding a second binding
            // for the same property would throw.
            control.DataBindings.Clear();
            control.DataBindings.Add(property, source, member, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        // show the controls for the selected target output
        private void SelectOutputFormat(Output output)
        {
            mBuildOptionsPanel.Controls.Clear();

            // The output supplies its own editor control, which is reparented into the panel and
            // replaced when another row is selected.
            Control outputPropertyControl = output.PropertyControl;
            
            outputPropertyControl.TextChanged += group_TextChanged;
            

            mBuildOptionsPanel.Controls.Add(outputPropertyControl);

            // This code is used to support the scrolling of the build options.
            if (outputPropertyControl.Height > mBuildOptionsPanel.Height)
            {
                // The minimum scroll size equal to the editor's size makes the panel show scroll
                // bars instead of clipping it.
                mBuildOptionsPanel.AutoScrollMinSize = outputPropertyControl.Size;
                mBuildOptionsPanel.AutoScroll = true;
            }
            else
            {
                mBuildOptionsPanel.AutoScroll = false;
                // An editor that fits is stretched to fill the panel so it follows the panel when
                // the tab is resized.
                outputPropertyControl.Dock = DockStyle.Fill;
            }
        }

        private void group_TextChanged(object sender, EventArgs e)
        {
            // An edit in the output's settings marks the project, and the list shows the output's
            // current name.
            if (mOutputGrid.CurrentRow != null)
            {
                // The grid row and the settings list share an index, so the current row's index
                // picks the matching output.
                mOutputGrid.CurrentRow.Cells[0].Value = mSettings.Outputs[mOutputGrid.CurrentRow.Index].Name;
            }
            UpdateProject();
        }

        private void OutputTab_Resize(object sender, EventArgs e)
        {
            // Until the designed sizes are recorded, a resize has no baseline and is ignored.
            if (mOriginalTabHeight != 0)
            {
                int heightDiff = Height - mOriginalTabHeight;

                mAddButton.Top = mOriginalButtonTop + heightDiff;
                mRemoveButton.Top = mOriginalButtonTop + heightDiff;
                mBuildOptionsBox.Height = mOriginalBuildOptionsBoxHeight + heightDiff;
                mOutputBox.Height = mOriginalOutputBoxHeight + heightDiff;
                mOutputGrid.Height = mOriginalOutputGridHeight + heightDiff;

                int widthDiff = Width - mOriginalTabWidth;
                // Width growth is split between the grid and the settings box with integer
                // division: widening the tab from 640 to 741 gives a difference of 101, so the
                // grid grows by 50, the box moves right by 50 and grows by 50, and one pixel is
                // left unused.
                mBuildOptionsBox.Left = mOriginalBuildOptionsBoxLeft + widthDiff/2;
                mBuildOptionsBox.Width = mOriginalBuildOptionsBoxWidth + widthDiff/2;
                mOutputGrid.Width = mOriginalOutputGridWidth + widthDiff/2;
                mOptionsBox.Width = mOriginalOptionsBoxWidth + widthDiff;
                mFolderBrowseButton.Left = mOriginalFolderBrowseButtonLeft + widthDiff;
                // The language button takes the folder button's recorded left edge; both sit at
                // 551 in the designed layout.
                mLanguageFileButton.Left = mOriginalFolderBrowseButtonLeft + widthDiff;
                mFolderTextBox.Width = mOriginalFolderTextBoxWidth + widthDiff;
                mOutputBox.Width = mOriginalOutputBoxWidth + widthDiff;
                mLanguageFileBox.Width = mFolderTextBox.Width;
                mOutputStylesBox.Width = mOriginalOutputStylesTextBoxWidth + widthDiff;
                mOutputStylesButton.Left = mOriginalOutputStylesButtonLeft + widthDiff;
            }
        }

        private void mAddButton_Click(object sender, EventArgs e)
        {
            AddOutput();
        }

        private void AddOutput()
        {
            OutputWizard wizard = new OutputWizard(mSettings);
            DialogResult result = wizard.ShowDialog();

            if (result == DialogResult.OK)
            {
                Dictionary<string, OutputType> outputTypes = OutputFactory.GetOutputTypes();
                // The output is added to settings before its row so that any current cell change
                // raised by the new row finds a matching entry at that index.
                mSettings.Outputs.Add(wizard.Output);
                object[] data = {wizard.Output.Name, outputTypes[wizard.Output.GetType().Name].Name};
                mOutputGrid.Rows.Add(data);

                // select the new row and output settings controls
                mOutputGrid.CurrentCell = mOutputGrid.Rows[mOutputGrid.Rows.Count - 1].Cells[0];

                UpdateProject();
            }
        }


        private void RemoveOutput(int index)
        {
            mOutputGrid.Rows.RemoveAt(index);
            mSettings.Outputs.RemoveAt(index);

            // When the last row was removed the index now equals the row count and steps back one;
            // with three outputs, removing index 2 selects index 1, and removing the only output
            // gives -1 and clears the panel.
            if (index == mOutputGrid.Rows.Count)
            {
                index--;
            }

            if (index >= 0)
            {
                SelectOutputFormat(mSettings.Outputs[index]);
            }
            else
            {
                mBuildOptionsPanel.Controls.Clear();
            }

            UpdateProject();
        }

        private void mRemoveButton_Click(object sender, EventArgs e)
        {
            if (mOutputGrid.CurrentRow != null)
            {
                RemoveOutput(mOutputGrid.CurrentRow.Index);
            }
        }

        private void mFolderBrowseButton_Click(object sender, EventArgs e)
        {
            if (mSettings.OutputPath != null && mSettings.OutputPath.Trim().Length > 0)
            {
                // The dialog opens at the current folder when one is set; a blank or whitespace
                // path leaves the dialog's previous selection.
                mBrowseFolderDialog.SelectedPath = mSettings.OutputPath.Trim();
            }

            DialogResult result = mBrowseFolderDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Writing the text box pushes the folder into settings through its binding.
                mFolderTextBox.Text = mBrowseFolderDialog.SelectedPath;
            }
        }
        

        private void mOutputGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (mOutputGrid.CurrentRow != null)
            {
                SelectOutputFormat(mSettings.Outputs[mOutputGrid.CurrentRow.Index]);
            }
        }

        // notify the application the output options have changed
        private void UpdateProject()
        {
            Control parent = Parent;
            // The tab must sit somewhere below a MainForm; otherwise the walk reaches a null
            // parent and throws.
            while (parent.GetType() != typeof(MainForm))
            {
                parent = parent.Parent;
            }
            ((MainForm)parent).UpdateProject();
        }

        private void OnOptionClick(object sender, EventArgs e)
        {
            // Check box clicks always mark the project, since a click can only come from the user.
            UpdateProject();
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // Mono pushes the bound values again when the tab is first shown; only a change made
            // while the user works in the tab marks the project.
            if (!mIsInitializing && ContainsFocus)
            {
                UpdateProject();
            }
        }

        private void OutputTab_Load(object sender, EventArgs e)
        {
        }

        private void OutputTab_Layout(object sender, LayoutEventArgs e)
        {
            // This has to happen here and not in the load event, since no other event happens once on screen.
            if (mOriginalTabHeight == 0)
            {
                mOriginalTabHeight = Height;
                mOriginalTabWidth = Width;
                mOriginalButtonTop = mAddButton.Top;
                mOriginalBuildOptionsBoxHeight = mBuildOptionsBox.Height;
                mOriginalBuildOptionsBoxLeft = mBuildOptionsBox.Left;
                mOriginalOutputBoxHeight = mOutputBox.Height;
                mOriginalOutputGridHeight = mOutputGrid.Height;
                mOriginalOutputGridWidth = mOutputGrid.Width;
                mOriginalOptionsBoxWidth = mOptionsBox.Width;
                mOriginalFolderBrowseButtonLeft = mFolderBrowseButton.Left;
                mOriginalFolderTextBoxWidth = mFolderTextBox.Width;
                mOriginalOutputBoxWidth = mOutputBox.Width;
                mOriginalBuildOptionsBoxWidth = mBuildOptionsBox.Width;
                mOriginalOutputStylesTextBoxWidth = mOutputStylesBox.Width;
                mOriginalOutputStylesButtonLeft = mOutputStylesButton.Left;
            }
        }

        private void mLanguageFileButton_Click(object sender, EventArgs e)
        {
            DialogResult result = mOpenLanguageFileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                try
                {
                    // The file is loaded first and the path written only on success, so a rejected
                    // file never reaches settings through the binding.
                    ProductConfiguration.LoadCustomLanguage(mOpenLanguageFileDialog.FileName);
                    mLanguageFileBox.Text = mOpenLanguageFileDialog.FileName;
                }
                catch (ApplicationException ex)
                {
                    MessageBox.Show(ex.Message, "Invalid Language File", MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                }
            }
        }

        private void mLanguageFileBox_Leave(object sender, EventArgs e)
        {
            // The box is trimmed first so a whitespace-only entry counts as empty and no load is
            // tried.
            mLanguageFileBox.Text = mLanguageFileBox.Text.Trim();
            if (mLanguageFileBox.Text.Length > 0)
            {
                try
                {
                    ProductConfiguration.LoadCustomLanguage(mLanguageFileBox.Text);
                }
                catch (ApplicationException ex)
                {
                    // A path that fails to load is cleared so the bound language setting is left
                    // empty.
                    mLanguageFileBox.Text = String.Empty;
                    MessageBox.Show(ex.Message, "Invalid Language File", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
        
        private void mOutputStylesButton_Click(object sender, EventArgs e)
        {
            DialogResult result = mOpenOutputStylesDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                try
                {
                    // The path is written before the call below so that the binding has already
                    // placed it in settings when GetOutputStyles reads it; if the call throws, the
                    // path stays in the box.
                    mOutputStylesBox.Text = mOpenOutputStylesDialog.FileName;
                    mSettings.GetOutputStyles();
                }
                catch (ApplicationException ex)
                {
                    MessageBox.Show(ex.Message, "Invalid Style Sheet File", MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                }
            }
        }
    }
}
