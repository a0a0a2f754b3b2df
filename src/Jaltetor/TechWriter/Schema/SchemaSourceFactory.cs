/*
 * Builds, once per process, a registry of the four schema source kinds (XSD, XML instance, DTD,
 * JSON instance), each with its icon read from an embedded resource. The registry is keyed by each
 * entry's Id, and callers pick an entry from it and hand it back to create the matching provider
 * by reflection.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	public class SchemaSourceFactory
	{
		/// <summary>
		/// Filled by a static initializer, so the whole map, icons included, is built on first use
		/// of the class.
		/// </summary>
		static Dictionary<string, SourceType> mSourceTypes = InitializeTypes();

		static Dictionary<string, SourceType> InitializeTypes()
		{
            Dictionary<string, SourceType> map = new Dictionary<string, SourceType>();

			// XSD
			SourceType ss = new SourceType();
			ss.Name = "XSD";
			ss.Description = "XML Schema Definition.";
			ss.Model = "Schema";
			ss.ProviderType = typeof(XsdSource);
			ss.Tag = "XsdSource";
			LoadIcon(ss, "XsdSource.png");
            // Dictionary.Add throws if two entries share an Id.
            map.Add(ss.Id, ss);

			// XML
			ss = new SourceType();
			ss.Name = "XML Instance";
			ss.Description = "Infer the XML Schema from an XML Instance.";
			ss.Model = "Schema";
			ss.ProviderType = typeof(XmlSource);
			ss.Tag = "XmlSource";
			LoadIcon(ss, "XmlSource.png");
			map.Add(ss.Id, ss);

            // DTD
            ss = new SourceType();
            ss.Name = "XML DTD";
            ss.Description = "Document Type Definition.";
            ss.Model = "Schema";
            ss.ProviderType = typeof(DtdSource);
            ss.Tag = "DtdSource";
            LoadIcon(ss, "DtdSource.png");
            map.Add(ss.Id, ss);

            // JSON
			ss = new SourceType();
			ss.Name = "JSON Instance";
			ss.Description = "Infer the XML Schema from a JSON Instance.";
			ss.Model = "Schema";
			ss.ProviderType = typeof(JsonSource);
			ss.Tag = "JsonSource";
			LoadIcon(ss, "JsonSource.png");
			map.Add(ss.Id, ss);

			return map;
		}

		static void LoadIcon(SourceType sourceType, string iconFile)
		{
			Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			// Resource names take the form namespace plus Icons folder plus file name.
			Stream file = thisExe.GetManifestResourceStream("Jaltetor.TechWriter.Schema.Icons." + iconFile);
			sourceType.Icon = new System.Drawing.Bitmap(file);
		}

       /// <summary>
       /// Returns the shared dictionary itself, so changes made by a caller are seen by every later
       /// caller.
       /// </summary>
       public static Dictionary<string, SourceType> GetSourceTypes()
		{
            return mSourceTypes;
		}

		public static Source CreateSourceProvider(SourceType sourceType)
		{
			// Only a public parameterless constructor is found; otherwise this method returns
			// null.
			ConstructorInfo constructor = sourceType.ProviderType.GetConstructor( Type.EmptyTypes );

			if (constructor != null)
			{
				// The "as" cast also yields null if the created object is not a Source.
				return constructor.Invoke(null) as Source;
			}

			return null;
		}
	}
}
