using System.Collections.Generic;
using System.Xml;

namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// What the tabs, sources and outputs read of an open project.
	/// </summary>
	public interface ISettings
	{
		List<Annotation> Annotations { get; }

		List<Source> Sources { get; }

		string Language { get; }

		string Name { get; }

		string Title { get; }

		string Path { get; }

		string OutputPath { get; }

		List<Output> Outputs { get; }

		ImageCache ImageCache { get; }

		CoverPage CoverPage { get; }

		HeaderFooter HeaderFooter { get; }

		XmlDocument GetOutputStyles();
	}
}
