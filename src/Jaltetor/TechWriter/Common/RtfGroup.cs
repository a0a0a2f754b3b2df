using System;
using System.Windows.Forms;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// The property control of an RTF output: its links, table of contents, table and page settings.
    /// </summary>
    public class RtfGroup : UserControl
    {
        private RtfOutput mOutput;

        private CheckBox mIncludeLinks;
        private CheckBox mIncludeToc;
        private CheckBox mIncludeTableCellBorders;
        private CheckBox mRepeatTableHeaders;
        private CheckBox mKeepTableRowsSolid;
        private Label mPageSizeLabel;
        private ComboBox mPageSize;
        private Label mOrientationLabel;
        private ComboBox mOrientation;

        public RtfGroup(RtfOutput output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            InitializeComponent();

            // The renderer treats an unknown page size as Letter and any orientation other than
            // Portrait as landscape, so the lists show them that way.
            mIncludeLinks.Checked = output.IncludeLinks;
            mIncludeToc.Checked = output.IncludeToc;
            mIncludeTableCellBorders.Checked = output.IncludeTableCellBorders;
            mRepeatTableHeaders.Checked = output.RepeatTableHeaders;
            mKeepTableRowsSolid.Checked = output.KeepTableRowsSolid;
            mPageSize.SelectedItem = output.PageSize;
            if (mPageSize.SelectedIndex < 0)
            {
                mPageSize.SelectedItem = "Letter";
            }
            mOrientation.SelectedItem = output.Orientation == "Portrait" ? "Portrait" : "Landscape";

            // Set last, so that showing the settings does not write them back.
            mOutput = output;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.mIncludeLinks = new System.Windows.Forms.CheckBox();
            this.mIncludeToc = new System.Windows.Forms.CheckBox();
            this.mIncludeTableCellBorders = new System.Windows.Forms.CheckBox();
            this.mRepeatTableHeaders = new System.Windows.Forms.CheckBox();
            this.mKeepTableRowsSolid = new System.Windows.Forms.CheckBox();
            this.mPageSizeLabel = new System.Windows.Forms.Label();
            this.mPageSize = new System.Windows.Forms.ComboBox();
            this.mOrientationLabel = new System.Windows.Forms.Label();
            this.mOrientation = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mIncludeLinks
            // 
            this.mIncludeLinks.AutoSize = true;
            this.mIncludeLinks.Location = new System.Drawing.Point(12, 12);
            this.mIncludeLinks.Name = "mIncludeLinks";
            this.mIncludeLinks.Size = new System.Drawing.Size(86, 17);
            this.mIncludeLinks.TabIndex = 0;
            this.mIncludeLinks.Text = "Include links";
            this.mIncludeLinks.UseVisualStyleBackColor = true;
            this.mIncludeLinks.CheckedChanged += new System.EventHandler(this.mIncludeLinks_CheckedChanged);
            // 
            // mIncludeToc
            // 
            this.mIncludeToc.AutoSize = true;
            this.mIncludeToc.Location = new System.Drawing.Point(12, 35);
            this.mIncludeToc.Name = "mIncludeToc";
            this.mIncludeToc.Size = new System.Drawing.Size(145, 17);
            this.mIncludeToc.TabIndex = 1;
            this.mIncludeToc.Text = "Include table of contents";
            this.mIncludeToc.UseVisualStyleBackColor = true;
            this.mIncludeToc.CheckedChanged += new System.EventHandler(this.mIncludeToc_CheckedChanged);
            // 
            // mIncludeTableCellBorders
            // 
            this.mIncludeTableCellBorders.AutoSize = true;
            this.mIncludeTableCellBorders.Location = new System.Drawing.Point(12, 58);
            this.mIncludeTableCellBorders.Name = "mIncludeTableCellBorders";
            this.mIncludeTableCellBorders.Size = new System.Drawing.Size(148, 17);
            this.mIncludeTableCellBorders.TabIndex = 2;
            this.mIncludeTableCellBorders.Text = "Include table cell borders";
            this.mIncludeTableCellBorders.UseVisualStyleBackColor = true;
            this.mIncludeTableCellBorders.CheckedChanged += new System.EventHandler(this.mIncludeTableCellBorders_CheckedChanged);
            // 
            // mRepeatTableHeaders
            // 
            this.mRepeatTableHeaders.AutoSize = true;
            this.mRepeatTableHeaders.Location = new System.Drawing.Point(12, 81);
            this.mRepeatTableHeaders.Name = "mRepeatTableHeaders";
            this.mRepeatTableHeaders.Size = new System.Drawing.Size(211, 17);
            this.mRepeatTableHeaders.TabIndex = 3;
            this.mRepeatTableHeaders.Text = "Repeat table headers on each page";
            this.mRepeatTableHeaders.UseVisualStyleBackColor = true;
            this.mRepeatTableHeaders.CheckedChanged += new System.EventHandler(this.mRepeatTableHeaders_CheckedChanged);
            // 
            // mKeepTableRowsSolid
            // 
            this.mKeepTableRowsSolid.AutoSize = true;
            this.mKeepTableRowsSolid.Location = new System.Drawing.Point(12, 104);
            this.mKeepTableRowsSolid.Name = "mKeepTableRowsSolid";
            this.mKeepTableRowsSolid.Size = new System.Drawing.Size(214, 17);
            this.mKeepTableRowsSolid.TabIndex = 4;
            this.mKeepTableRowsSolid.Text = "Keep table rows from breaking across pages";
            this.mKeepTableRowsSolid.UseVisualStyleBackColor = true;
            this.mKeepTableRowsSolid.CheckedChanged += new System.EventHandler(this.mKeepTableRowsSolid_CheckedChanged);
            // 
            // mPageSizeLabel
            // 
            this.mPageSizeLabel.AutoSize = true;
            this.mPageSizeLabel.Location = new System.Drawing.Point(12, 136);
            this.mPageSizeLabel.Name = "mPageSizeLabel";
            this.mPageSizeLabel.Size = new System.Drawing.Size(58, 13);
            this.mPageSizeLabel.TabIndex = 5;
            this.mPageSizeLabel.Text = "Page size:";
            // 
            // mPageSize
            // 
            this.mPageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mPageSize.FormattingEnabled = true;
            this.mPageSize.Items.AddRange(new object[] {
            "Letter",
            "Legal",
            "Executive",
            "A3",
            "A4",
            "A5"});
            this.mPageSize.Location = new System.Drawing.Point(90, 133);
            this.mPageSize.Name = "mPageSize";
            this.mPageSize.Size = new System.Drawing.Size(121, 21);
            this.mPageSize.TabIndex = 6;
            this.mPageSize.SelectedIndexChanged += new System.EventHandler(this.mPageSize_SelectedIndexChanged);
            // 
            // mOrientationLabel
            // 
            this.mOrientationLabel.AutoSize = true;
            this.mOrientationLabel.Location = new System.Drawing.Point(12, 163);
            this.mOrientationLabel.Name = "mOrientationLabel";
            this.mOrientationLabel.Size = new System.Drawing.Size(61, 13);
            this.mOrientationLabel.TabIndex = 7;
            this.mOrientationLabel.Text = "Orientation:";
            // 
            // mOrientation
            // 
            this.mOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mOrientation.FormattingEnabled = true;
            this.mOrientation.Items.AddRange(new object[] {
            "Portrait",
            "Landscape"});
            this.mOrientation.Location = new System.Drawing.Point(90, 160);
            this.mOrientation.Name = "mOrientation";
            this.mOrientation.Size = new System.Drawing.Size(121, 21);
            this.mOrientation.TabIndex = 8;
            this.mOrientation.SelectedIndexChanged += new System.EventHandler(this.mOrientation_SelectedIndexChanged);
            // 
            // RtfGroup
            // 
            this.Controls.Add(this.mIncludeLinks);
            this.Controls.Add(this.mIncludeToc);
            this.Controls.Add(this.mIncludeTableCellBorders);
            this.Controls.Add(this.mRepeatTableHeaders);
            this.Controls.Add(this.mKeepTableRowsSolid);
            this.Controls.Add(this.mPageSizeLabel);
            this.Controls.Add(this.mPageSize);
            this.Controls.Add(this.mOrientationLabel);
            this.Controls.Add(this.mOrientation);
            this.Name = "RtfGroup";
            this.Size = new System.Drawing.Size(300, 195);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void mIncludeLinks_CheckedChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.IncludeLinks = mIncludeLinks.Checked;
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void mIncludeToc_CheckedChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.IncludeToc = mIncludeToc.Checked;
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void mIncludeTableCellBorders_CheckedChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.IncludeTableCellBorders = mIncludeTableCellBorders.Checked;
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void mRepeatTableHeaders_CheckedChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.RepeatTableHeaders = mRepeatTableHeaders.Checked;
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void mKeepTableRowsSolid_CheckedChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.KeepTableRowsSolid = mKeepTableRowsSolid.Checked;
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void mPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.PageSize = (string)mPageSize.SelectedItem;
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void mOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mOutput != null)
            {
                mOutput.Orientation = (string)mOrientation.SelectedItem;
                OnTextChanged(EventArgs.Empty);
            }
        }
    }
}
