/*
 * A modal form that edits an image's description, alignment, and scaled width and height, each
 * size with its own unit. OriginalWidth and OriginalHeight fill the size label and supply the
 * proportion that locked scaling uses. The remaining values are read and written through
 * properties. When the lock box is checked, changing one size box sets the other through SetValue.
 * SetValue's mScaling flag stops the second box's ValueChanged handler from rescaling the first
 * one back.
 */
using System;
using System.Windows.Forms;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Edits an image's description, alignment and display size. A size of 0 means the image's own
	/// size. With the ratio locked, changing one side changes the other in the original proportion.
	/// </summary>
	public class ImagePropertiesDialog : Form
	{
		/// <summary>
		/// The combo boxes list these entries in the same order, so the setters can use the array
		/// index directly. An unknown value gives -1, which Math.Max turns into 0, the first entry.
		/// </summary>
		private static readonly string[] Units = { "px", "in", "cm", "pt" };
		private static readonly string[] Alignments = { "left", "center", "right" };

		private Label mDescriptionLabel;
		private TextBox mDescriptionBox;
		private Label mWidthLabel;
		private NumericUpDown mWidthBox;
		private ComboBox mWidthUnitsBox;
		private Label mHeightLabel;
		private NumericUpDown mHeightBox;
		private ComboBox mHeightUnitsBox;
		private CheckBox mLockRatioBox;
		private Label mAlignLabel;
		private ComboBox mAlignBox;
		private Label mOriginalLabel;
		private Button mOkButton;
		private Button mCancelButton;

		private int mOriginalHeight;
		private int mOriginalWidth;
		/// <summary>
		/// True while SetValue writes a box, so the ValueChanged event that the write raises does
		/// not rescale the other side.
		/// </summary>
		private bool mScaling;

		public ImagePropertiesDialog()
		{
			InitializeComponent();
			mWidthUnitsBox.Items.AddRange(Units);
			mHeightUnitsBox.Items.AddRange(Units);
			mAlignBox.Items.AddRange(Alignments);
			mWidthUnitsBox.SelectedIndex = 0;
			mHeightUnitsBox.SelectedIndex = 0;
			mAlignBox.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mDescriptionLabel = new System.Windows.Forms.Label();
			this.mDescriptionBox = new System.Windows.Forms.TextBox();
			this.mWidthLabel = new System.Windows.Forms.Label();
			this.mWidthBox = new System.Windows.Forms.NumericUpDown();
			this.mWidthUnitsBox = new System.Windows.Forms.ComboBox();
			this.mHeightLabel = new System.Windows.Forms.Label();
			this.mHeightBox = new System.Windows.Forms.NumericUpDown();
			this.mHeightUnitsBox = new System.Windows.Forms.ComboBox();
			this.mLockRatioBox = new System.Windows.Forms.CheckBox();
			this.mAlignLabel = new System.Windows.Forms.Label();
			this.mAlignBox = new System.Windows.Forms.ComboBox();
			this.mOriginalLabel = new System.Windows.Forms.Label();
			this.mOkButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mDescriptionLabel
			// 
			this.mDescriptionLabel.AutoSize = true;
			this.mDescriptionLabel.Location = new System.Drawing.Point(12, 15);
			this.mDescriptionLabel.Name = "mDescriptionLabel";
			this.mDescriptionLabel.Text = "Description:";
			// 
			// mDescriptionBox
			// 
			this.mDescriptionBox.Location = new System.Drawing.Point(100, 12);
			this.mDescriptionBox.Name = "mDescriptionBox";
			this.mDescriptionBox.Size = new System.Drawing.Size(260, 20);
			this.mDescriptionBox.TabIndex = 0;
			// 
			// mWidthLabel
			// 
			this.mWidthLabel.AutoSize = true;
			this.mWidthLabel.Location = new System.Drawing.Point(12, 45);
			this.mWidthLabel.Name = "mWidthLabel";
			this.mWidthLabel.Text = "Width:";
			// 
			// mWidthBox
			// 
			this.mWidthBox.DecimalPlaces = 2;
			this.mWidthBox.Location = new System.Drawing.Point(100, 42);
			this.mWidthBox.Maximum = new decimal(100000);
			this.mWidthBox.Name = "mWidthBox";
			this.mWidthBox.Size = new System.Drawing.Size(90, 20);
			this.mWidthBox.TabIndex = 1;
			this.mWidthBox.ValueChanged += new System.EventHandler(this.mWidthBox_ValueChanged);
			// 
			// mWidthUnitsBox
			// 
			this.mWidthUnitsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mWidthUnitsBox.Location = new System.Drawing.Point(196, 42);
			this.mWidthUnitsBox.Name = "mWidthUnitsBox";
			this.mWidthUnitsBox.Size = new System.Drawing.Size(60, 21);
			this.mWidthUnitsBox.TabIndex = 2;
			// 
			// mHeightLabel
			// 
			this.mHeightLabel.AutoSize = true;
			this.mHeightLabel.Location = new System.Drawing.Point(12, 72);
			this.mHeightLabel.Name = "mHeightLabel";
			this.mHeightLabel.Text = "Height:";
			// 
			// mHeightBox
			// 
			this.mHeightBox.DecimalPlaces = 2;
			this.mHeightBox.Location = new System.Drawing.Point(100, 69);
			this.mHeightBox.Maximum = new decimal(100000);
			this.mHeightBox.Name = "mHeightBox";
			this.mHeightBox.Size = new System.Drawing.Size(90, 20);
			this.mHeightBox.TabIndex = 3;
			this.mHeightBox.ValueChanged += new System.EventHandler(this.mHeightBox_ValueChanged);
			// 
			// mHeightUnitsBox
			// 
			this.mHeightUnitsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mHeightUnitsBox.Location = new System.Drawing.Point(196, 69);
			this.mHeightUnitsBox.Name = "mHeightUnitsBox";
			this.mHeightUnitsBox.Size = new System.Drawing.Size(60, 21);
			this.mHeightUnitsBox.TabIndex = 4;
			// 
			// mLockRatioBox
			// 
			this.mLockRatioBox.AutoSize = true;
			this.mLockRatioBox.Location = new System.Drawing.Point(100, 96);
			this.mLockRatioBox.Name = "mLockRatioBox";
			this.mLockRatioBox.TabIndex = 5;
			this.mLockRatioBox.Text = "Keep the proportions";
			// 
			// mAlignLabel
			// 
			this.mAlignLabel.AutoSize = true;
			this.mAlignLabel.Location = new System.Drawing.Point(12, 126);
			this.mAlignLabel.Name = "mAlignLabel";
			this.mAlignLabel.Text = "Alignment:";
			// 
			// mAlignBox
			// 
			this.mAlignBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.mAlignBox.Location = new System.Drawing.Point(100, 123);
			this.mAlignBox.Name = "mAlignBox";
			this.mAlignBox.Size = new System.Drawing.Size(90, 21);
			this.mAlignBox.TabIndex = 6;
			// 
			// mOriginalLabel
			// 
			this.mOriginalLabel.AutoSize = true;
			this.mOriginalLabel.Location = new System.Drawing.Point(12, 156);
			this.mOriginalLabel.Name = "mOriginalLabel";
			// 
			// mOkButton
			// 
			this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkButton.Location = new System.Drawing.Point(204, 180);
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.Size = new System.Drawing.Size(75, 23);
			this.mOkButton.TabIndex = 7;
			this.mOkButton.Text = "OK";
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Location = new System.Drawing.Point(285, 180);
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.Size = new System.Drawing.Size(75, 23);
			this.mCancelButton.TabIndex = 8;
			this.mCancelButton.Text = "Cancel";
			// 
			// ImagePropertiesDialog
			// 
			this.AcceptButton = this.mOkButton;
			this.CancelButton = this.mCancelButton;
			this.ClientSize = new System.Drawing.Size(374, 215);
			this.Controls.Add(this.mDescriptionLabel);
			this.Controls.Add(this.mDescriptionBox);
			this.Controls.Add(this.mWidthLabel);
			this.Controls.Add(this.mWidthBox);
			this.Controls.Add(this.mWidthUnitsBox);
			this.Controls.Add(this.mHeightLabel);
			this.Controls.Add(this.mHeightBox);
			this.Controls.Add(this.mHeightUnitsBox);
			this.Controls.Add(this.mLockRatioBox);
			this.Controls.Add(this.mAlignLabel);
			this.Controls.Add(this.mAlignBox);
			this.Controls.Add(this.mOriginalLabel);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mCancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImagePropertiesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Image Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public int OriginalHeight
		{
			set
			{
				mOriginalHeight = value;
				ShowOriginalSize();
			}
		}

		public int OriginalWidth
		{
			set
			{
				mOriginalWidth = value;
				ShowOriginalSize();
			}
		}

		public string Description
		{
			get { return mDescriptionBox.Text; }
			set { mDescriptionBox.Text = value; }
		}

		/// <summary>
		/// left, center or right; any other value shows as left.
		/// </summary>
		public string Align
		{
			get { return (string)mAlignBox.SelectedItem; }
			set { mAlignBox.SelectedIndex = Math.Max(0, Array.IndexOf(Alignments, value)); }
		}

		public double ScaledHeight
		{
			get { return (double)mHeightBox.Value; }
			set { SetValue(mHeightBox, value); }
		}

		public double ScaledWidth
		{
			get { return (double)mWidthBox.Value; }
			set { SetValue(mWidthBox, value); }
		}

		/// <summary>
		/// px, in, cm or pt; any other value shows as px.
		/// </summary>
		public string HeightUnits
		{
			get { return (string)mHeightUnitsBox.SelectedItem; }
			set { mHeightUnitsBox.SelectedIndex = Math.Max(0, Array.IndexOf(Units, value)); }
		}

		public string WidthUnits
		{
			get { return (string)mWidthUnitsBox.SelectedItem; }
			set { mWidthUnitsBox.SelectedIndex = Math.Max(0, Array.IndexOf(Units, value)); }
		}

		public bool LockRatio
		{
			set { mLockRatioBox.Checked = value; }
		}

		private void ShowOriginalSize()
		{
			mOriginalLabel.Text = string.Format("Original size: {0} x {1} px", mOriginalWidth, mOriginalHeight);
		}

		/// <summary>
		/// Sets a size box without rescaling the other side.
		/// </summary>
		private void SetValue(NumericUpDown box, double value)
		{
			mScaling = true;
			// The value is clamped to the box's range (0 to 100000 here) before it is assigned,
			// because NumericUpDown throws for values outside its range; for example, 250000
			// becomes 100000.
			box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, (decimal)value));
			mScaling = false;
		}

		private void mWidthBox_ValueChanged(object sender, EventArgs e)
		{
			if (mLockRatioBox.Checked && !mScaling && mOriginalWidth > 0)
			{
				// Example: with an original size of 400 x 300, typing a width of 200 gives a
				// height of 200 * 300 / 400 = 150. The mOriginalWidth check skips scaling while
				// the original width is 0.
				SetValue(mHeightBox, (double)mWidthBox.Value * mOriginalHeight / mOriginalWidth);
			}
		}

		private void mHeightBox_ValueChanged(object sender, EventArgs e)
		{
			if (mLockRatioBox.Checked && !mScaling && mOriginalHeight > 0)
			{
				// Example: with an original size of 400 x 300, typing a height of 150 gives a
				// width of 150 * 400 / 300 = 200.
				SetValue(mWidthBox, (double)mHeightBox.Value * mOriginalWidth / mOriginalHeight);
			}
		}
	}
}
