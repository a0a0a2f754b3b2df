/*
 * A dialog that shows one number box, limited to 1 to 100, for each column width passed to its
 * constructor. GetColumns returns the edited widths in the same order. The boxes are created in
 * code, so the number of columns is fixed once the dialog is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Edits a table's column widths, in percent of the table width.
	/// </summary>
	public class TablePropertiesDialog : Form
	{
		private Label mWidthsLabel;
		private FlowLayoutPanel mColumnsPanel;
		private Button mOkButton;
		private Button mCancelButton;
		private List<NumericUpDown> mColumnBoxes = new List<NumericUpDown>();

		public TablePropertiesDialog(List<int> columns)
		{
			InitializeComponent();

			for (int i = 0; i < columns.Count; i++)
			{
				NumericUpDown box = new NumericUpDown();
				box.Minimum = 1;
				box.Maximum = 100;
				box.Width = 60;
				// Each width is clamped first, since NumericUpDown rejects values outside 1 to
				// 100; for example, 0 shows as 1 and 150 shows as 100.
				box.Value = Math.Max(1, Math.Min(100, columns[i]));
				mColumnBoxes.Add(box);
				mColumnsPanel.Controls.Add(box);
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mWidthsLabel = new System.Windows.Forms.Label();
			this.mColumnsPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.mOkButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mWidthsLabel
			// 
			this.mWidthsLabel.AutoSize = true;
			this.mWidthsLabel.Location = new System.Drawing.Point(12, 12);
			this.mWidthsLabel.Name = "mWidthsLabel";
			this.mWidthsLabel.Text = "Column widths (% of the table width):";
			// 
			// mColumnsPanel
			// 
			this.mColumnsPanel.AutoScroll = true;
			this.mColumnsPanel.Location = new System.Drawing.Point(12, 34);
			this.mColumnsPanel.Name = "mColumnsPanel";
			this.mColumnsPanel.Size = new System.Drawing.Size(348, 62);
			this.mColumnsPanel.TabIndex = 0;
			// 
			// mOkButton
			// 
			this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkButton.Location = new System.Drawing.Point(204, 106);
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.Size = new System.Drawing.Size(75, 23);
			this.mOkButton.TabIndex = 1;
			this.mOkButton.Text = "OK";
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(285, 106);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 2;
			this.mCancelButton.Text = "Cancel";
			// 
			// TablePropertiesDialog
			// 
			this.AcceptButton = this.mOkButton;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(374, 141);
			this.Controls.Add(this.mWidthsLabel);
			this.Controls.Add(this.mColumnsPanel);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mCancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TablePropertiesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Table Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// The widths as entered, one per column, left to right.
		/// </summary>
		public List<int> GetColumns()
		{
			List<int> columns = new List<int>();
			foreach (NumericUpDown box in mColumnBoxes)
			{
				columns.Add((int)box.Value);
			}
			return columns;
		}
	}
}
