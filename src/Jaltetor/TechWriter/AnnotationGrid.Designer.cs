namespace Jaltetor.TechWriter
{
    partial class AnnotationGrid
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mIntroLabel = new System.Windows.Forms.Label();
            this.mGrid = new System.Windows.Forms.DataGridView();
            this.mSourceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mTypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mOverridesColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mItemColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.mButtonPanel = new System.Windows.Forms.Panel();
            this.mReassignButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mGrid)).BeginInit();
            this.mButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mIntroLabel
            // 
            this.mIntroLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.mIntroLabel.Location = new System.Drawing.Point(0, 0);
            this.mIntroLabel.Name = "mIntroLabel";
            this.mIntroLabel.Padding = new System.Windows.Forms.Padding(3);
            this.mIntroLabel.Size = new System.Drawing.Size(390, 36);
            this.mIntroLabel.TabIndex = 0;
            this.mIntroLabel.Text = "These annotations name items that are no longer in their sources. Select one and" +
                " click Reassign to move it to the correct item.";
            // 
            // mGrid
            // 
            this.mGrid.AllowUserToAddRows = false;
            this.mGrid.AllowUserToDeleteRows = false;
            this.mGrid.AutoGenerateColumns = false;
            this.mGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.mGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.mSourceColumn,
            this.mTypeColumn,
            this.mOverridesColumn,
            this.mItemColumn});
            this.mGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mGrid.Location = new System.Drawing.Point(0, 36);
            this.mGrid.MultiSelect = false;
            this.mGrid.Name = "mGrid";
            this.mGrid.ReadOnly = true;
            this.mGrid.RowHeadersVisible = false;
            this.mGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.mGrid.Size = new System.Drawing.Size(390, 310);
            this.mGrid.TabIndex = 1;
            this.mGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.mGrid_CellDoubleClick);
            // 
            // mSourceColumn
            // 
            this.mSourceColumn.DataPropertyName = "Source";
            this.mSourceColumn.HeaderText = "Source";
            this.mSourceColumn.Name = "mSourceColumn";
            this.mSourceColumn.ReadOnly = true;
            // 
            // mTypeColumn
            // 
            this.mTypeColumn.DataPropertyName = "Type";
            this.mTypeColumn.HeaderText = "Item Type";
            this.mTypeColumn.Name = "mTypeColumn";
            this.mTypeColumn.ReadOnly = true;
            // 
            // mOverridesColumn
            // 
            this.mOverridesColumn.DataPropertyName = "Overrides";
            this.mOverridesColumn.HeaderText = "Overrides";
            this.mOverridesColumn.Name = "mOverridesColumn";
            this.mOverridesColumn.ReadOnly = true;
            // 
            // mItemColumn
            // 
            this.mItemColumn.DataPropertyName = "Item";
            this.mItemColumn.HeaderText = "Mismatched Item";
            this.mItemColumn.Name = "mItemColumn";
            this.mItemColumn.ReadOnly = true;
            // 
            // mButtonPanel
            // 
            this.mButtonPanel.Controls.Add(this.mReassignButton);
            this.mButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mButtonPanel.Location = new System.Drawing.Point(0, 346);
            this.mButtonPanel.Name = "mButtonPanel";
            this.mButtonPanel.Size = new System.Drawing.Size(390, 35);
            this.mButtonPanel.TabIndex = 2;
            // 
            // mReassignButton
            // 
            this.mReassignButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mReassignButton.Location = new System.Drawing.Point(302, 6);
            this.mReassignButton.Name = "mReassignButton";
            this.mReassignButton.Size = new System.Drawing.Size(85, 23);
            this.mReassignButton.TabIndex = 0;
            this.mReassignButton.Text = "&Reassign...";
            this.mReassignButton.UseVisualStyleBackColor = true;
            this.mReassignButton.Click += new System.EventHandler(this.mReassignButton_Click);
            // 
            // AnnotationGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mGrid);
            this.Controls.Add(this.mButtonPanel);
            this.Controls.Add(this.mIntroLabel);
            this.Name = "AnnotationGrid";
            this.Size = new System.Drawing.Size(390, 381);
            ((System.ComponentModel.ISupportInitialize)(this.mGrid)).EndInit();
            this.mButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label mIntroLabel;
        private System.Windows.Forms.DataGridView mGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn mSourceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn mTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn mOverridesColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn mItemColumn;
        private System.Windows.Forms.Panel mButtonPanel;
        private System.Windows.Forms.Button mReassignButton;
    }
}
