namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// The property page of an XML instance source.
	/// </summary>
	public class XmlSourcePage : XsdSourcePage
	{
		public XmlSourcePage(XmlSource source)
			: base(source, "XML files (*.xml)|*.xml|All files (*.*)|*.*")
		{
		}
	}
}
