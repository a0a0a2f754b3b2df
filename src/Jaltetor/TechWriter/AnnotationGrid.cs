using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Lists the annotations whose items are no longer in their sources, and reassigns one to an
	/// item through the RemapAnnotationDialog.
	/// </summary>
	public partial class AnnotationGrid : UserControl
	{
		List<Annotation>[] mMismatchedAnnotations = null;
		List<AnnotationGridItem> mItems = new List<AnnotationGridItem>();

		public AnnotationGrid()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Shows the mismatched annotations, one list per source in the order of project.Sources.
		/// A reassigned annotation is removed from its list.
		/// </summary>
		public void Bind(ISettings project, List<Annotation>[] mismatchedAnnotations)
		{
			mMismatchedAnnotations = mismatchedAnnotations;
			mItems = new List<AnnotationGridItem>();
			for (int index = 0; index < mismatchedAnnotations.Length; index++)
			{
				foreach (Annotation annotation in mismatchedAnnotations[index])
				{
					mItems.Add(new AnnotationGridItem(project.Sources[index], annotation));
				}
			}
			mGrid.DataSource = null;
			mGrid.DataSource = mItems;
			mReassignButton.Enabled = mItems.Count > 0;
		}

		/// <summary>
		/// Asks for the item to move the selected annotation to.
		/// </summary>
		private void Reassign()
		{
			if (mGrid.CurrentRow == null || mGrid.CurrentRow.Index >= mItems.Count)
			{
				return;
			}
			AnnotationGridItem item = mItems[mGrid.CurrentRow.Index];
			RemapAnnotationDialog dialog = new RemapAnnotationDialog(item);
			if (dialog.ShowDialog() == DialogResult.OK && dialog.CorrectItem != null)
			{
				item.Reassign(dialog.CorrectItem);
				foreach (List<Annotation> annotations in mMismatchedAnnotations)
				{
					annotations.Remove(item.Annotation);
				}
				mItems.Remove(item);
				mGrid.DataSource = null;
				mGrid.DataSource = mItems;
				mReassignButton.Enabled = mItems.Count > 0;
				UpdateProject();
			}
		}

		/// <summary>
		/// Lets the parent MainForm know that the project has changed.
		/// </summary>
		private void UpdateProject()
		{
			Control parent = this.Parent;
			while ((parent.GetType() != typeof(MainForm)))
			{
				parent = parent.Parent;
			}
			((MainForm)parent).UpdateProject();
		}

		private void mReassignButton_Click(object sender, EventArgs e)
		{
			Reassign();
		}

		private void mGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				Reassign();
			}
		}
	}
}
