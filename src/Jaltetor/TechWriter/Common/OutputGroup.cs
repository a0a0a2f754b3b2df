/*
 * Lets a user edit an output's settings: the control fills itself with one property grid bound to
 * the output it is given. The typed subclasses add nothing but fix which output type their
 * constructor accepts. Each edit made in the grid is passed on as the control's TextChanged event,
 * so a parent watching TextChanged learns that the output changed.
 */
using System.Windows.Forms;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// The property control of an output: a property grid over the output's settings.
    /// </summary>
    public class OutputGroup : UserControl
    {
        private PropertyGrid mGrid;

        public OutputGroup(Output output)
        {
            mGrid = new PropertyGrid();
            mGrid.Dock = DockStyle.Fill;
            mGrid.ToolbarVisible = false;
            // Properties are listed by name alone, not grouped by category.
            mGrid.PropertySort = PropertySort.Alphabetical;
            mGrid.SelectedObject = output;
            // The grid has already written the new value into the output when this fires; the
            // event args are empty and say nothing of which property changed.
            mGrid.PropertyValueChanged += delegate { OnTextChanged(System.EventArgs.Empty); };
            Controls.Add(mGrid);
            // Starting size only; the docked grid follows whatever size the parent gives the
            // control.
            Size = new System.Drawing.Size(400, 240);
        }
    }

    public class PdfGroup : OutputGroup
    {
        public PdfGroup(PdfOutput output) : base(output) { }
    }

    public class XpsGroup : OutputGroup
    {
        public XpsGroup(XpsOutput output) : base(output) { }
    }

    public class HtmlGroup : OutputGroup
    {
        public HtmlGroup(HtmlOutput output) : base(output) { }
    }

    public class Help1Group : OutputGroup
    {
        public Help1Group(Help1Output output) : base(output) { }
    }

    public class DocBookGroup : OutputGroup
    {
        public DocBookGroup(DocBookOutput output) : base(output) { }
    }

    public class RtfGroup : OutputGroup
    {
        public RtfGroup(RtfOutput output) : base(output) { }
    }
}
