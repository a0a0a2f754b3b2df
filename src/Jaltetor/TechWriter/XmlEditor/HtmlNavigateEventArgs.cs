/*
 * Carries a navigation target string to handlers, fixed at construction.
 */
namespace Jaltetor.TechWriter.XmlEditor
{
	public class HtmlNavigateEventArgs
	{
		private string target;

		public HtmlNavigateEventArgs(string target)
		{
			this.target = target;
		}

		public string Target
		{
			get { return target; }
		}
	}
}
