namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// The syntax a source's comments are written in. Html is the default, since a schema's documentation holds markup.
	/// </summary>
	public enum CommentModel
	{
		Html,
		HtmlEncoded,
		JavaDoc,
		JavaDocEncoded,
		PlainText,
		XmlComments
	}
}
