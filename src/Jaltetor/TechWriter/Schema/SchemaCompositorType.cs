namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// How the particles of a content model are composed.
	/// </summary>
	public enum SchemaCompositorType
	{
		None,
		Sequence,
		Choice,
		All
	}
}
