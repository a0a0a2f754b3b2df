namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Encoding used when the HTML document is read back as a string.
	/// </summary>
	public enum EncodingType
	{
		Unicode,
		WindowsCurrent
	}
}
