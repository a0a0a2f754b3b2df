namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// An item that can be documented: it has a name, a title and a description, can be left out
	/// of the documentation, and can be copied so that annotations apply to the copy.
	/// </summary>
	public interface IDescribable
	{
		string Name { get; }

		string Title { get; set; }

		DocBookFragment Description { get; set; }

		bool Exclude { get; }

		IDescribable Clone();
	}
}
