namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// The property page of a JSON instance source.
	/// </summary>
	public class JsonSourcePage : XsdSourcePage
	{
		public JsonSourcePage(JsonSource source)
			: base(source, "JSON files (*.json)|*.json|All files (*.*)|*.*")
		{
		}
	}
}
