using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// Asks for the number of rows and columns of a new table.
	/// </summary>
	public partial class InsertTableDialog : Form
	{
		public InsertTableDialog()
		{
			InitializeComponent();
		}

		public int Rows
		{
			get { return (int)mRowsBox.Value; }
		}

		public int Columns
		{
			get { return (int)mColumnsBox.Value; }
		}
	}
}
