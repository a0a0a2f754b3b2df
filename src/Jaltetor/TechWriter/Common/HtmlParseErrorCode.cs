namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// The kinds of error found while parsing HTML.
	/// </summary>
	public enum HtmlParseErrorCode
	{
	}
}
