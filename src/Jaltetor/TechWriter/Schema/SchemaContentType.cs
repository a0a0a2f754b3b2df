namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// The content an element or complex type allows; the names and order are those of XmlSchemaContentType.
	/// </summary>
	public enum SchemaContentType
	{
		TextOnly,
		Empty,
		ElementOnly,
		Mixed
	}
}
