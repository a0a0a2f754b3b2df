using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// The options of a kind of project, shown on the main window's Options tab. Each project type
	/// has its own options tab.
	/// </summary>
	public class OptionsTab : UserControl
	{
		public virtual void Bind(ISettings project)
		{
		}

		public virtual void Unbind()
		{
		}
	}
}
