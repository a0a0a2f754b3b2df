using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Picks an image of the project's image cache, or imports an image file into it.
	/// </summary>
	public partial class InsertImageDialog : Form
	{
		ImageCache mImageCache;

		public InsertImageDialog(ISettings project)
		{
			InitializeComponent();
			mImageCache = project.ImageCache;
			FillImageList(null);
		}

		/// <summary>
		/// The cache key of the chosen image, or null.
		/// </summary>
		public string SelectedImage
		{
			get { return mImageList.SelectedItem as string; }
		}

		private void FillImageList(string selectedKey)
		{
			string[] keys = mImageCache.GetAllImageKeys();
			Array.Sort(keys);
			mImageList.Items.Clear();
			mImageList.Items.AddRange(keys);
			mImageList.SelectedItem = selectedKey;
			UpdatePreview();
		}

		private void UpdatePreview()
		{
			Image old = mPreview.Image;
			mPreview.Image = null;
			if (old != null)
			{
				old.Dispose();
			}
			if (SelectedImage != null)
			{
				// Read through a stream and copied, so that the cached file is not kept open.
				using (FileStream stream = File.OpenRead(mImageCache.GetImagePath(SelectedImage)))
				using (Image image = Image.FromStream(stream))
				{
					mPreview.Image = new Bitmap(image);
				}
			}
			mOkayButton.Enabled = SelectedImage != null;
		}

		private void mImportButton_Click(object sender, EventArgs e)
		{
			if (mOpenFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				string key;
				using (Bitmap image = new Bitmap(mOpenFileDialog.FileName))
				{
					key = mImageCache.PutImage(image, Path.GetFileName(mOpenFileDialog.FileName), "Imported Images");
				}
				FillImageList(key);
			}
		}

		private void mImageList_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdatePreview();
		}

		private void mImageList_DoubleClick(object sender, EventArgs e)
		{
			if (SelectedImage != null)
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
}
