using System;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// A wildcard particle (xs:any): any element of the given namespaces.
	/// </summary>
	public class SchemaAny : SchemaParticle
	{
		private Int32 mMinOccurs = 1;
		private Int32 mMaxOccurs = 1;
		private string mNamespace;

		[XmlIgnore]
		public override string Name
		{
			get
			{
				return "Any";
			}
		}

		[XmlIgnore]
		public override DocBookFragment Description
		{
			get
			{
				return new DocBookFragment("Any element from the namespaces " + mNamespace + ".");
			}
			set
			{
			}
		}

		public override Int32 MinOccurs
		{
			get
			{
				return mMinOccurs;
			}
			set
			{
				mMinOccurs = value;
			}
		}

		public override Int32 MaxOccurs
		{
			get
			{
				return mMaxOccurs;
			}
			set
			{
				mMaxOccurs = value;
			}
		}

		/// <summary>
		/// ##any, ##other, ##local, ##targetNamespace or a list of namespace URIs.
		/// </summary>
		public string Namespace
		{
			get
			{
				return mNamespace;
			}
			set
			{
				mNamespace = value;
			}
		}
	}
}
