namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// The property page of a DTD source.
	/// </summary>
	public class DtdSourcePage : XsdSourcePage
	{
		public DtdSourcePage(DtdSource source)
			: base(source, "DTD files (*.dtd)|*.dtd|All files (*.*)|*.*")
		{
		}
	}
}
