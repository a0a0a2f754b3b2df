using System;
using System.IO;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;

namespace Jaltetor.TechWriter.Tests
{
	/// <summary>
	/// The test data, a scratch folder, and a project holding the sources a user adds.
	/// </summary>
	static class Fixtures
	{
		public static string Data(string file)
		{
			return Path.Combine(Path.GetDirectoryName(typeof(Fixtures).Assembly.Location), "Data", file);
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// The licence provider keeps the first licence for the whole process; this forgets it.
		/// </summary>
		public static void ForgetLicense()
		{
			typeof(TechWriterLicenseProvider).GetField("mLicense", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>
		/// Lets the forms handle what is waiting for them.
		/// </summary>
		public static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(1);
			}
		}

		public static TechWriterLicense Trial()
		{
			return new TechWriterLicense("", "", LicenseType.Trial, 1);
		}

		/// <summary>
		/// Creates the source the way the add-source wizard does, and loads it.
		/// </summary>
		public static SchemaSource AddSource(SchemaProject project, Type sourceType, string file)
		{
			SchemaSource source = (SchemaSource)SourceFactory.CreateSourceProvider(SchemaSourceFactory.GetSourceTypes()[sourceType.Name]);
			source.SchemaPath = Data(file);
			source.Name = source.SuggestName();
			source.Verify(project);
			project.Sources.Add(source);
			return source;
		}

		/// <summary>
		/// A project saved in a scratch folder with the shop schema.
		/// </summary>
		public static SchemaProject ShopProject(out string folder)
		{
			folder = NewFolder();
			SchemaProject project = new SchemaProject();
			project.Path = Path.Combine(folder, "shop.twp");
			AddSource(project, typeof(XsdSource), "shop.xsd");
			return project;
		}
	}
}
