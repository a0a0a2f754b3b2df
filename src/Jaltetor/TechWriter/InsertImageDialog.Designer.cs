namespace Jaltetor.TechWriter
{
    partial class InsertImageDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mImageLabel = new System.Windows.Forms.Label();
            this.mImageList = new System.Windows.Forms.ListBox();
            this.mPreview = new System.Windows.Forms.PictureBox();
            this.mImportButton = new System.Windows.Forms.Button();
            this.mOkayButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.mPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // mImageLabel
            // 
            this.mImageLabel.AutoSize = true;
            this.mImageLabel.Location = new System.Drawing.Point(12, 9);
            this.mImageLabel.Name = "mImageLabel";
            this.mImageLabel.Size = new System.Drawing.Size(146, 13);
            this.mImageLabel.TabIndex = 0;
            this.mImageLabel.Text = "&Images of the project:";
            // 
            // mImageList
            // 
            this.mImageList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.mImageList.IntegralHeight = false;
            this.mImageList.Location = new System.Drawing.Point(15, 28);
            this.mImageList.Name = "mImageList";
            this.mImageList.Size = new System.Drawing.Size(200, 220);
            this.mImageList.TabIndex = 1;
            this.mImageList.SelectedIndexChanged += new System.EventHandler(this.mImageList_SelectedIndexChanged);
            this.mImageList.DoubleClick += new System.EventHandler(this.mImageList_DoubleClick);
            // 
            // mPreview
            // 
            this.mPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mPreview.Location = new System.Drawing.Point(225, 28);
            this.mPreview.Name = "mPreview";
            this.mPreview.Size = new System.Drawing.Size(220, 220);
            this.mPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.mPreview.TabIndex = 2;
            this.mPreview.TabStop = false;
            // 
            // mImportButton
            // 
            this.mImportButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.mImportButton.Location = new System.Drawing.Point(15, 260);
            this.mImportButton.Name = "mImportButton";
            this.mImportButton.Size = new System.Drawing.Size(85, 23);
            this.mImportButton.TabIndex = 3;
            this.mImportButton.Text = "I&mport...";
            this.mImportButton.UseVisualStyleBackColor = true;
            this.mImportButton.Click += new System.EventHandler(this.mImportButton_Click);
            // 
            // mOkayButton
            // 
            this.mOkayButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOkayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkayButton.Enabled = false;
            this.mOkayButton.Location = new System.Drawing.Point(289, 260);
            this.mOkayButton.Name = "mOkayButton";
            this.mOkayButton.Size = new System.Drawing.Size(75, 23);
            this.mOkayButton.TabIndex = 4;
            this.mOkayButton.Text = "OK";
            this.mOkayButton.UseVisualStyleBackColor = true;
            // 
            // mCancelButton
            // 
            this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Location = new System.Drawing.Point(370, 260);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 5;
            this.mCancelButton.Text = "Cancel";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mOpenFileDialog
            // 
            this.mOpenFileDialog.Filter = "Images (*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp|All files (*.*)|*.*";
            this.mOpenFileDialog.Title = "Import an image";
            // 
            // InsertImageDialog
            // 
            this.AcceptButton = this.mOkayButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(457, 295);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOkayButton);
            this.Controls.Add(this.mImportButton);
            this.Controls.Add(this.mPreview);
            this.Controls.Add(this.mImageList);
            this.Controls.Add(this.mImageLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 250);
            this.Name = "InsertImageDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Image";
            ((System.ComponentModel.ISupportInitialize)(this.mPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label mImageLabel;
        private System.Windows.Forms.ListBox mImageList;
        private System.Windows.Forms.PictureBox mPreview;
        private System.Windows.Forms.Button mImportButton;
        private System.Windows.Forms.Button mOkayButton;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.OpenFileDialog mOpenFileDialog;
    }
}
