namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// How a type or element is derived from its base; the names are those of XmlSchemaDerivationMethod.
	/// </summary>
	public enum SchemaDerivationType
	{
		None,
		Extension,
		Restriction,
		List,
		Union,
		Substitution
	}
}
