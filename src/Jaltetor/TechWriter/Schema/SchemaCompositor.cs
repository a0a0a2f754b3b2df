using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
	/// <summary>
	/// A SchemaCompositor object represents a sequence, choice or all
	/// element in a data type.
	/// </summary>

	public class SchemaCompositor : SchemaParticle
	{
		#region Fields

		private SchemaCompositorType mCompositorType;
		private Int32 mMinOccurs;
		private Int32 mMaxOccurs;
		private List<SchemaParticle> mParticles;
		private string mHeadName;
		private string mHeadPrefix;
		private SchemaContentType mContentType;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an instance of the SchemaCompositor class.
		/// </summary>

		public SchemaCompositor()
		{
			mParticles = new List<SchemaParticle>();
		}

		#endregion

		#region Parsable properties

		/// <summary>
		/// Gets the element name, choice or all.
		/// </summary>

		[XmlIgnore]
		public override string Name
		{
			get
			{
				// None has no schema keyword, so the name is null instead of "None".
				if (mCompositorType == SchemaCompositorType.None)
				{
					return null;
				}

				// The enum name itself, such as "Sequence", serves as the display name.
				return mCompositorType.ToString();
			}
		}

		/// <summary>
		/// Gets the common description of a sequence, choice or all.
		/// </summary>

		[XmlIgnore]
		public override DocBookFragment Description
		{
			get
			{
				switch (mCompositorType)
				{
					case SchemaCompositorType.None:
						// A compositor of type None gets no generated description.
						return null;

					case SchemaCompositorType.All:
						return new DocBookFragment(
							"Contains all of the components below in any order.");

					case SchemaCompositorType.Choice:
						return new DocBookFragment(
							"Contains a choice of one of the components " +
								"below for each occurrence.");

					case SchemaCompositorType.Sequence:
						return new DocBookFragment(
							"Contains the components sequenced in the " +
								"order given below.");

					default:
						// Any enum value added later must get a case here, or reading Description
						// will throw.
						throw new InvalidOperationException(
							"Unknown content type: " + mCompositorType.ToString());
				}
			}
			// The description is always derived from the compositor type, so assigned values are
			// discarded.
			set
			{
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the compositor type (all, choice or sequence).
		/// </summary>

		public SchemaCompositorType CompositorType
		{
			get
			{
				return mCompositorType;
			}
			set
			{
				mCompositorType = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum number of occurrences permitted.
		/// </summary>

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

		/// <summary>
		/// Gets or sets the maximum number of occurrences permitted.
		/// </summary>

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
		/// Gets or sets the head name of the ID=ANYREF containment DataType,
		/// or null value.
		/// </summary>

		public string HeadName
		{
			get
			{
				return mHeadName;
			}
			set
			{
				mHeadName = value;
			}
		}

		/// <summary>
		/// Gets or sets the head prefix of the ID=ANYREF containment DataType,
		/// or null value.
		/// </summary>

		public string HeadPrefix
		{
			get
			{
				return mHeadPrefix;
			}
			set
			{
				mHeadPrefix = value;
			}
		}

		/// <summary>
		/// Gets the head of the ID=ANREF containment DataType, the prefix and
		/// name appended, or null value.
		/// </summary>

		[XmlIgnore]
		public string Head
		{
			get
			{
				if (mHeadName == null)
				{
					return null;
				}

				// An empty prefix is treated the same as a null prefix, so it never yields a
				// leading colon.
				if (mHeadPrefix != null && mHeadPrefix.Length > 0)
				{
					// For example, prefix "x" and name "item" give "x:item".
					return mHeadPrefix + ":" + mHeadName;
				}

				return mHeadName;
			}
		}

		/// <summary>
		/// Gets or sets the component particle list.
		/// </summary>

		[XmlArrayItem(typeof(SchemaCompositor), ElementName = "Compositor")]
		[XmlArrayItem(typeof(SchemaText), ElementName = "Text")]
		[XmlArrayItem(typeof(SchemaAny), ElementName = "Any")]
		[XmlArrayItem(typeof(SchemaElement), ElementName = "Element")]
		public List<SchemaParticle> Particles
		{
			get
			{
				return mParticles;
			}
			set
			{
				// Assigning null here is not checked, and the Unwrap and Remap walks in JsonSource
				// enumerate this list without a null test.
				mParticles = value;
			}
		}

		/// <summary>
		/// Gets or sets the content type of the particle.
		/// </summary>

		public SchemaContentType ContentType
		{
			get
			{
				return mContentType;
			}
			set
			{
				mContentType = value;
			}
		}
	}
}
