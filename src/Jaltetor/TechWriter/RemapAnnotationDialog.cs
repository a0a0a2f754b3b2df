/*
 * Shows a mismatched annotation's source, type, overrides and item in read-only boxes bound to the
 * given item, and offers the item's describable pairs in a drop-down for choosing the correct one.
 * After the dialog closes with OK, the caller reads CorrectItem. The first Layout event records
 * the form's starting size and control positions, and each later Resize shifts the buttons and
 * widens the boxes by how far the form has grown.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
    public partial class RemapAnnotationDialog : Form
    {
        /// <summary>
        /// Zero means the starting sizes are not captured yet, so Resize does nothing until the
        /// first Layout has run.
        /// </summary>
        int mOriginalHeight = 0;
        int mOriginalWidth = 0;
        int mOriginalBoxWidth = 0;
        int mOriginalButtonTop = 0;
        int mOriginalCancelButtonLeft = 0;
        int mOriginalOkayButtonLeft = 0;

        public RemapAnnotationDialog( AnnotationGridItem item )
        {
            InitializeComponent();

            BindField( mSource, "Text", item, "Source" );
            BindField( mType, "Text", item, "Type" );
            BindField( mOverrides, "Text", item, "Overrides" );
            BindField( mMismatchedItem, "Text", item, "Item" );

            // DisplayMember is set before DataSource so that the list shows each pair's Name from
            // the start.
            List<DescribablePair> pairs = item.GetDescribableItems();
            mCorrectItem.DisplayMember = "Name";
            mCorrectItem.DataSource = pairs;
        }

        // These are exposed just to make it easy for the caller to extract the data
        public DescribablePair CorrectItem
        {
            // Null when nothing is selected.
            get { return mCorrectItem.SelectedItem as DescribablePair; }
        }

        private void BindField( Control control, string property, object source, string member )
        {
            // Clearing first stops Add from throwing if the same property was already bound.
            control.DataBindings.Clear();
            control.DataBindings.Add( property, source, member, false, DataSourceUpdateMode.OnPropertyChanged );
        }

        private void mOkayButton_Click( object sender, System.EventArgs e )
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void mCancelButton_Click( object sender, System.EventArgs e )
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void RemapAnnotationDialog_Resize( object sender, System.EventArgs e )
        {
            if ( mOriginalHeight != 0 )
            {
            // size of form: we move our buttons along with the change in form size.
            // e.g. form taller -> move buttons down
            int sizeDelta = Height - mOriginalHeight;

            // For example, a form 40 pixels taller than at first moves the buttons from 198 down
            // to 238.
            mCancelButton.Top = mOriginalButtonTop + sizeDelta;
            mOkayButton.Top = mOriginalButtonTop + sizeDelta;

            sizeDelta = Width - mOriginalWidth;

            mMismatchedItem.Width = mOriginalBoxWidth + sizeDelta;
            mSource.Width = mOriginalBoxWidth + sizeDelta;
            mType.Width = mOriginalBoxWidth + sizeDelta;
            mOverrides.Width = mOriginalBoxWidth + sizeDelta;
            mCorrectItem.Width = mOriginalBoxWidth + sizeDelta;

            // For example, a form 30 pixels wider moves OK from 264 to 294, which keeps its right
            // margin.
            mCancelButton.Left = mOriginalCancelButtonLeft + sizeDelta;
            mOkayButton.Left = mOriginalOkayButtonLeft + sizeDelta;
            }
        }

        private void RemapAnnotationDialog_Layout( object sender, LayoutEventArgs e )
        {
            // Only the first Layout records sizes, so later layouts caused by resizing never
            // overwrite the baseline.
            if ( mOriginalHeight == 0 )
            {
            // stash the original sizing information
            mOriginalHeight = Height;
            mOriginalWidth = Width;
            mOriginalBoxWidth = mMismatchedItem.Width;
            mOriginalCancelButtonLeft = mCancelButton.Left;
            mOriginalOkayButtonLeft = mOkayButton.Left;
            mOriginalButtonTop = mOkayButton.Top;
            }
        }
    }

}
