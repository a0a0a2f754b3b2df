/*
 * Binds the schema documentation check boxes to a SchemaProject and stretches their group boxes
 * when the tab is resized. Bind attaches each box's Checked property to a named project property
 * so a toggle is written straight into the project. An option click then walks up to the enclosing
 * MainForm and calls its UpdateProject. The Layout handler records the starting tab width, box
 * width and right-column left edge once, and the Resize handler scales everything from those
 * values.
 */
using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;

namespace Jaltetor.TechWriter
{
	public partial class SchemaOptionsTab : OptionsTab
	{
		/// <summary>
		/// Baseline geometry is captured once; a tab width of zero means nothing has been recorded
		/// yet.
		/// </summary>
		private int mOriginalTabWidth;
		private int mOriginalBoxWidth;
		private int mOriginalBoxLeft;
		private SchemaProject mProject;

		public SchemaOptionsTab()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// If no Layout event recorded the baseline during InitializeComponent, record it here
			// so Resize has values to work from.
			if (mOriginalTabWidth == 0)
				SchemaOptionsTab_Layout(this, null);
		}

		private void OptionsTab_Resize(object sender, EventArgs e)
		{
			// Resizes that arrive before the baseline exists are ignored.
			if (mOriginalTabWidth != 0)
			{
				// Every box gets half of the width change, and the right-column boxes shift by the
				// same half. For example, a tab widened from 637 to 737 gives a delta of 100: each
				// box becomes 306 + 50 wide and the right column moves from 320 to 370. Integer
				// division drops an odd pixel, so a delta of 101 also gives 50. All six widths
				// come from the element box's starting width, not from each box's own.
				int widthDelta = Width - mOriginalTabWidth;
				mOtherOptionBox.Width = mOriginalBoxWidth + (widthDelta / 2);
				mElementOptionBox.Width = mOriginalBoxWidth + (widthDelta / 2);
				mContentModelOptionBox.Width = mOriginalBoxWidth + (widthDelta / 2);
				mComplexTypeOptionBox.Width = mOriginalBoxWidth + (widthDelta / 2);
				mSimpleTypeOptionBox.Width = mOriginalBoxWidth + (widthDelta / 2);
				mAttributeOptionBox.Width = mOriginalBoxWidth + (widthDelta / 2);

				mComplexTypeOptionBox.Left = mOriginalBoxLeft + (widthDelta / 2);
				mAttributeOptionBox.Left = mOriginalBoxLeft + (widthDelta / 2);
				mSimpleTypeOptionBox.Left = mOriginalBoxLeft + (widthDelta / 2);
			}
		}

		#region Binding

		public override void Unbind()
		{
			mProject = null;
		}

		public override void Bind(ISettings project)
		{
			mProject = project as SchemaProject;

			// Each member string must name a public property on the project, and the compiler does
			// not check these names. The ReferencedBy boxes bind to properties ending in
			// References.
			BindField(mIncludeNamespaceDefinition, "Checked", mProject,
				"IncludeNamespaceDefinition");
			BindField(mIncludeNamespacePrefix, "Checked", mProject,
				"IncludeNamespacePrefix");
			BindField(mIncludePrefixOnObjects, "Checked", mProject,
				"IncludePrefixOnObjects");
			BindField(mIncludeSchemaRemarks, "Checked", mProject,
				"IncludeSchemaRemarks");
			BindField(mIncludeSchemaComments, "Checked", mProject,
				"IncludeSchemaComments");
			BindField(mIncludeElementComments, "Checked", mProject,
				"IncludeElementComments");
			BindField(mIncludeElementType, "Checked", mProject,
				"IncludeElementType");
			BindField(mIncludeElementEnumerations, "Checked", mProject,
				"IncludeElementEnumerations");
			BindField(mIncludeElementDefinition, "Checked", mProject,
				"IncludeElementDefinition");
			BindField(mIncludeElementRestrictions, "Checked", mProject,
				"IncludeElementRestrictions");
			BindField(mIncludeElementReferencedBy, "Checked", mProject,
				"IncludeElementReferences");
			BindField(mIncludeElementDefault, "Checked", mProject,
				"IncludeElementDefault");
			BindField(mIncludeElementExample, "Checked", mProject,
				"IncludeElementExample");
			BindField(mIncludeElementRemarks, "Checked", mProject,
				"IncludeElementRemarks");
			BindField(mIncludeContentModelComments, "Checked", mProject,
				"IncludeContentModelComments");
			BindField(mIncludeContentModelType, "Checked", mProject,
				"IncludeContentModelType");
			BindField(mIncludeContentModelOccurs, "Checked", mProject,
				"IncludeContentModelOccurs");
			BindField(mIncludeContentModelCompositor, "Checked", mProject,
				"IncludeContentModelCompositor");
			BindField(mIncludeContentModelDefault, "Checked", mProject,
				"IncludeContentModelDefault");
			BindField(mSortNonSequencedContents, "Checked", mProject,
				"SortNonSequencedContents");
			BindField(mIncludeElementNillable, "Checked", mProject,
				"IncludeElementNillable");
			BindField(mIncludeComplexTypeComments, "Checked", mProject,
				"IncludeComplexTypeComments");
			BindField(mIncludeComplexTypeBaseType, "Checked", mProject,
				"IncludeComplexTypeBaseType");
			BindField(mIncludeComplexTypeDefinition, "Checked", mProject,
				"IncludeComplexTypeDefinition");
			BindField(mIncludeComplexTypeReferencedBy, "Checked", mProject,
				"IncludeComplexTypeReferences");
			BindField(mIncludeComplexTypeRemarks, "Checked", mProject,
				"IncludeComplexTypeRemarks");
			BindField(mIncludeSimpleTypeComments, "Checked", mProject,
				"IncludeSimpleTypeComments");
			BindField(mIncludeSimpleTypeBaseType, "Checked", mProject,
				"IncludeSimpleTypeBaseType");
			BindField(mIncludeSimpleTypeEnumerations, "Checked", mProject,
				"IncludeSimpleTypeEnumerations");
			BindField(mIncludeSimpleTypeDefinition, "Checked", mProject,
				"IncludeSimpleTypeDefinition");
			BindField(mIncludeSimpleTypeRestrictions, "Checked", mProject,
				"IncludeSimpleTypeRestrictions");
			BindField(mIncludeSimpleTypeReferencedBy, "Checked", mProject,
				"IncludeSimpleTypeReferences");
			BindField(mIncludeSimpleTypeRemarks, "Checked", mProject,
				"IncludeSimpleTypeRemarks");
			BindField(mIncludeAttributeComments, "Checked", mProject,
				"IncludeAttributeComments");
			BindField(mIncludeAttributeType, "Checked", mProject,
				"IncludeAttributeType");
			BindField(mIncludeAttributeDefault, "Checked", mProject,
				"IncludeAttributeDefault");
			BindField(mIncludeAttributeRequired, "Checked", mProject,
				"IncludeAttributeRequired");
			BindField(mIncludeAttributeEnumerations, "Checked", mProject,
				"IncludeAttributeEnumerations");
			BindField(mIncludeAttributeDefinition, "Checked", mProject,
				"IncludeAttributeDefinition");
			BindField(mIncludeAttributeRestrictions, "Checked", mProject,
				"IncludeAttributeRestrictions");
			BindField(mIncludeAttributeReferencedBy, "Checked", mProject,
				"IncludeAttributeReferences");
			BindField(mIncludeAttributeRemarks, "Checked", mProject,
				"IncludeAttributeRemarks");
			BindField(mOmitAttributeTopics, "Checked", mProject,
				"OmitAttributeTopics");
		}

		/// <summary>
		/// Clearing first lets Bind run again for another project without adding a second Checked
		/// binding, which would throw.
		/// </summary>
		private void BindField(Control control, string property,
			object source, string member)
		{
			control.DataBindings.Clear();
			// OnPropertyChanged writes the new value to the project as soon as Checked changes, so
			// the project already holds it when the Click handler runs.
			control.DataBindings.Add(property, source, member, false,
				DataSourceUpdateMode.OnPropertyChanged);
		}

		private void OnOptionClick(object sender, EventArgs e)
		{
			UpdateProject();
		}

		private void UpdateProject()
		{
			// The tab must sit somewhere under a MainForm, matched by exact type, when an option
			// is clicked.
			Control parent = Parent;
			while (parent.GetType() != typeof(MainForm))
				parent = parent.Parent;

			((MainForm) parent).UpdateProject();
		}
		#endregion

		private void SchemaOptionsTab_Layout(Object sender,
			LayoutEventArgs e)
		{
			// Only the first layout pass is recorded, so later layouts after resizing do not
			// overwrite the baseline.
			if (mOriginalTabWidth == 0)
			{
				mOriginalTabWidth = Width;
				mOriginalBoxWidth = mElementOptionBox.Width;
				// The right-column left edge is read from the simple type box, which shares x =
				// 320 with the complex type and attribute boxes.
				mOriginalBoxLeft = mSimpleTypeOptionBox.Left;
			}
		}
	}
}
