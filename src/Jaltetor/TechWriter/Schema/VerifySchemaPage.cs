using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// Loads a source and shows the items found in it, or the reason it does not load.
	/// </summary>
	public class VerifySchemaPage : UserControl
	{
		private Label mResultLabel;
		private ListBox mItemList;
		private SchemaSource mSource;

		public VerifySchemaPage(SchemaSource source)
		{
			InitializeComponent();
			mSource = source;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.mResultLabel = new System.Windows.Forms.Label();
			this.mItemList = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// mResultLabel
			// 
			this.mResultLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.mResultLabel.Name = "mResultLabel";
			this.mResultLabel.Size = new System.Drawing.Size(400, 40);
			// 
			// mItemList
			// 
			this.mItemList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mItemList.Name = "mItemList";
			// 
			// VerifySchemaPage
			// 
			this.Controls.Add(this.mItemList);
			this.Controls.Add(this.mResultLabel);
			this.Name = "VerifySchemaPage";
			this.Size = new System.Drawing.Size(400, 200);
			this.Text = "Verify";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// True once the source has loaded.
		/// </summary>
		public bool Verified
		{
			get { return mItemList.Items.Count > 0 || mResultLabel.Tag != null; }
		}

		/// <summary>
		/// Loads the source for the project and lists its elements; a source that does not load
		/// shows why.
		/// </summary>
		public void Verify(ISettings settings)
		{
			mItemList.Items.Clear();
			mResultLabel.Tag = null;
			try
			{
				List<IDescribable> items = mSource.Verify(settings);
				foreach (IDescribable item in items)
				{
					mItemList.Items.Add(item.Name);
				}
				mResultLabel.Text = string.Format("{0} loaded: {1} elements found.", mSource.Name, items.Count);
				mResultLabel.Tag = items;
			}
			catch (DataException ex)
			{
				mResultLabel.Text = "The source could not be loaded: " + ex.Message;
			}
			catch (InvalidOperationException ex)
			{
				mResultLabel.Text = "The source could not be loaded: " + ex.Message;
			}
		}
	}
}
