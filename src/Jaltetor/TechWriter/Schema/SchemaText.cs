/*
 * Stands for character data in a content model: its name and description are fixed, and only its
 * occurrence counts, which start at 1, can be changed.
 */
using System;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// Character data (#PCDATA) in a content model.
	/// </summary>
	public class SchemaText : SchemaParticle
	{
		private Int32 mMinOccurs = 1;
		private Int32 mMaxOccurs = 1;

		[XmlIgnore]
		public override string Name
		{
			get
			{
				return "Text";
			}
		}

		[XmlIgnore]
		public override DocBookFragment Description
		{
			get
			{
				return new DocBookFragment("Character data.");
			}
			// Assignments are ignored, and each read builds a new fragment, so changes made to a
			// returned description are not kept.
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
	}
}
