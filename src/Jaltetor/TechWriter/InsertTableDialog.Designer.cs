namespace Jaltetor.TechWriter
{
    partial class InsertTableDialog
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
            this.mRowsLabel = new System.Windows.Forms.Label();
            this.mRowsBox = new System.Windows.Forms.NumericUpDown();
            this.mColumnsLabel = new System.Windows.Forms.Label();
            this.mColumnsBox = new System.Windows.Forms.NumericUpDown();
            this.mOkayButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.mRowsBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColumnsBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mRowsLabel
            // 
            this.mRowsLabel.AutoSize = true;
            this.mRowsLabel.Location = new System.Drawing.Point(12, 16);
            this.mRowsLabel.Name = "mRowsLabel";
            this.mRowsLabel.Size = new System.Drawing.Size(37, 13);
            this.mRowsLabel.TabIndex = 0;
            this.mRowsLabel.Text = "&Rows:";
            // 
            // mRowsBox
            // 
            this.mRowsBox.Location = new System.Drawing.Point(80, 14);
            this.mRowsBox.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.mRowsBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.mRowsBox.Name = "mRowsBox";
            this.mRowsBox.Size = new System.Drawing.Size(60, 20);
            this.mRowsBox.TabIndex = 1;
            this.mRowsBox.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // mColumnsLabel
            // 
            this.mColumnsLabel.AutoSize = true;
            this.mColumnsLabel.Location = new System.Drawing.Point(12, 44);
            this.mColumnsLabel.Name = "mColumnsLabel";
            this.mColumnsLabel.Size = new System.Drawing.Size(50, 13);
            this.mColumnsLabel.TabIndex = 2;
            this.mColumnsLabel.Text = "&Columns:";
            // 
            // mColumnsBox
            // 
            this.mColumnsBox.Location = new System.Drawing.Point(80, 42);
            this.mColumnsBox.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.mColumnsBox.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.mColumnsBox.Name = "mColumnsBox";
            this.mColumnsBox.Size = new System.Drawing.Size(60, 20);
            this.mColumnsBox.TabIndex = 3;
            this.mColumnsBox.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // mOkayButton
            // 
            this.mOkayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkayButton.Location = new System.Drawing.Point(26, 78);
            this.mOkayButton.Name = "mOkayButton";
            this.mOkayButton.Size = new System.Drawing.Size(75, 23);
            this.mOkayButton.TabIndex = 4;
            this.mOkayButton.Text = "OK";
            this.mOkayButton.UseVisualStyleBackColor = true;
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Location = new System.Drawing.Point(107, 78);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(75, 23);
            this.mCancelButton.TabIndex = 5;
            this.mCancelButton.Text = "Cancel";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // InsertTableDialog
            // 
            this.AcceptButton = this.mOkayButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ClientSize = new System.Drawing.Size(194, 113);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOkayButton);
            this.Controls.Add(this.mColumnsBox);
            this.Controls.Add(this.mColumnsLabel);
            this.Controls.Add(this.mRowsBox);
            this.Controls.Add(this.mRowsLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertTableDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Table";
            ((System.ComponentModel.ISupportInitialize)(this.mRowsBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mColumnsBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label mRowsLabel;
        private System.Windows.Forms.NumericUpDown mRowsBox;
        private System.Windows.Forms.Label mColumnsLabel;
        private System.Windows.Forms.NumericUpDown mColumnsBox;
        private System.Windows.Forms.Button mOkayButton;
        private System.Windows.Forms.Button mCancelButton;
    }
}
