using System.Collections.Generic;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Schema;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// The language text of the product: the default text map, and custom language files that
	/// replace part of it.
	/// </summary>
	public static class ProductConfiguration
	{
		public static SortedDictionary<string, string> GetDefaultLanguageText()
		{
			return SchemaSource.GetLanguageText(null);
		}

		/// <summary>
		/// Loads a custom language file over the default text.
		/// </summary>
		/// <exception cref="System.ApplicationException">The file is not a valid language file.</exception>
		public static SortedDictionary<string, string> LoadCustomLanguage(string file)
		{
			return Content.LoadCustomTextMap(GetDefaultLanguageText(), file);
		}
	}
}
