namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// Whether a filter keeps or removes the items it matches.
	/// </summary>
	public enum FilterType
	{
		Include,
		Exclude
	}
}
