namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// How a widget column is bound in a template.
	/// </summary>
	public enum LayoutMode
	{
		Display,
		Edit,
		Design
	}
}
