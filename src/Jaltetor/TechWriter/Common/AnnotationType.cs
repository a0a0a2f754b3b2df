namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// The kind of text an annotation holds; the names are those of the annotated properties.
	/// </summary>
	public enum AnnotationType
	{
		None,
		Title,
		Description,
		Remarks,
		Example
	}
}
