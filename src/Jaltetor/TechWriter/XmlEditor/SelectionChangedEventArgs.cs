/*
 * Event data naming the element now selected; ElementName stays null until the sender sets it.
 */
namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Summary description for SelectionChangedEventArgs.
	/// </summary>
	public class SelectionChangedEventArgs
	{
		public SelectionChangedEventArgs()
		{
		}

		private string mElementName;
		
		public string ElementName
		{
			get 
			{
				return mElementName;
			}
			set
			{
				mElementName = value;
			}
		}
	}
}
