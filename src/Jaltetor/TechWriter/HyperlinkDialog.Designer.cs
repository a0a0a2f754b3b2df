namespace Jaltetor.TechWriter
{
    partial class HyperlinkDialog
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
            this.mAddressLabel = new System.Windows.Forms.Label();
            this.mAddressBox = new System.Windows.Forms.TextBox();
            this.mTopicLabel = new System.Windows.Forms.Label();
            this.mTopicTree = new System.Windows.Forms.TreeView();
            this.mOkayButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mAddressLabel
            // 
            this.mAddressLabel.AutoSize = true;
            this.mAddressLabel.Location = new System.Drawing.Point(12, 15);
            this.mAddressLabel.Name = "mAddressLabel";
            this.mAddressLabel.Size = new System.Drawing.Size(48, 13);
            this.mAddressLabel.TabIndex = 0;
            this.mAddressLabel.Text = "&Address:";
            // 
            // mAddressBox
            // 
            this.mAddressBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mAddressBox.Location = new System.Drawing.Point(70, 12);
            this.mAddressBox.Name = "mAddressBox";
            this.mAddressBox.Size = new System.Drawing.Size(302, 20);
            this.mAddressBox.TabIndex = 1;
            this.mAddressBox.TextChanged += new System.EventHandler(this.mAddressBox_TextChanged);
            // 
            // mTopicLabel
            // 
            this.mTopicLabel.AutoSize = true;
            this.mTopicLabel.Location = new System.Drawing.Point(12, 44);
            this.mTopicLabel.Name = "mTopicLabel";
            this.mTopicLabel.Size = new System.Drawing.Size(157, 13);
            this.mTopicLabel.TabIndex = 2;
            this.mTopicLabel.Text = "Or link to a &topic of the project:";
            // 
            // mTopicTree
            // 
            this.mTopicTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTopicTree.HideSelection = false;
            this.mTopicTree.Location = new System.Drawing.Point(15, 63);
            this.mTopicTree.Name = "mTopicTree";
            this.mTopicTree.Size = new System.Drawing.Size(357, 200);
            this.mTopicTree.TabIndex = 3;
            this.mTopicTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mTopicTree_AfterSelect);
            // 
            // mOkayButton
            // 
            this.mOkayButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mOkayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkayButton.Enabled = false;
            this.mOkayButton.Location = new System.Drawing.Point(216, 275);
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
            this.mCancelButton.Location = new System.Drawing.Point(297, 275);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 5;
            this.mCancelButton.Text = "Cancel";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // HyperlinkDialog
            // 
            this.AcceptButton = this.mOkayButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(384, 310);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOkayButton);
            this.Controls.Add(this.mTopicTree);
            this.Controls.Add(this.mTopicLabel);
            this.Controls.Add(this.mAddressBox);
            this.Controls.Add(this.mAddressLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 250);
            this.Name = "HyperlinkDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Link";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label mAddressLabel;
        private System.Windows.Forms.TextBox mAddressBox;
        private System.Windows.Forms.Label mTopicLabel;
        private System.Windows.Forms.TreeView mTopicTree;
        private System.Windows.Forms.Button mOkayButton;
        private System.Windows.Forms.Button mCancelButton;
    }
}
