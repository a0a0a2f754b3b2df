using System;
using System.Xml.Serialization;
using System.Collections.Generic;


namespace Jaltetor.TechWriter.Schema
{
    /// <summary>
    /// Generated from schema of the same name in SimpleTypes list in the SchemaProject class.
    /// Represents an XML Schema simpleType.
    /// </summary>
    public class SchemaSimpleType : Common.IDescribable, IComparable
    {
        #region Fields

        string mLocalName = string.Empty;
        string mNamespace;
        Common.DocBookFragment mDescription;
        Common.DocBookFragment mRemarks;
        string mDefinition;
        bool mExclude;
        string mBaseType;
        SchemaDerivationType mDerivedBy;
        List<string> mRestrictions;
        List<SchemaEnumeration> mEnumerations;
        string mTitle;
        string mPrefix;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public SchemaSimpleType()
        {
            // Every list and fragment starts non-empty, and the local name empty (an anonymous
            // type), so a fresh instance never returns null from these getters.
            mEnumerations = new List<SchemaEnumeration>();
            mRestrictions = new List<string>();
            mDescription = new Common.DocBookFragment();
            mRemarks = new Common.DocBookFragment();
        }

        #region Properties

        /// <summary>
        /// The local name, without namespace prefix.
        /// </summary>
        public string LocalName
        {
            get {return mLocalName;}
            set {mLocalName = value;}
        }

        /// <summary>
        /// Gets or sets the namespace prefix.
        /// </summary>
        /// <value>The prefix.</value>
        public string Prefix
        {
            get {return mPrefix;}
            set {mPrefix = value;}
        }

        /// <summary>
        /// The namespace of the element.
        /// </summary>
        public string Namespace
        {
            get {return mNamespace;}
            set {mNamespace = value;}
        }

        /// <summary>
        /// Gets the fully qualified name.
        /// </summary>
        /// <value>The fully qualified name.</value>
        public string QualifiedName
        {
            get
            {
                // An empty namespace counts as no namespace. Otherwise the namespace itself, not
                // the prefix, goes before the local name, e.g. namespace "urn:a" and local name
                // "item" give "urn:a:item".
                if (mNamespace != null && mNamespace.Length > 0)
                {
                    return mNamespace + ':' + mLocalName;
                }
                // Falls back to Name, which is prefix:localName or null.
                return Name;
            }
        }

        /// <summary>
        /// Definition. Generated from attribute.
        /// </summary>
        public string Definition
        {
            get {return mDefinition;}
            set {mDefinition = value;}
        }

        /// <summary>
        /// The element name together with any prefix.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string Name
        {
            get
            {
                // Without a local name there is no name at all, even if a prefix is set. CompareTo
                // and ListToDictionary both depend on this null.
                if (mLocalName == null)
                {
                    return null;
                }
                else
                {
                    // Only a null prefix is left out; any other prefix is joined with ':'.
                    if (mPrefix != null)
                    {
                        return mPrefix + ':' + mLocalName;
                    }
                    else
                    {
                        return mLocalName;
                    }
                }
            }
        }

        /// <summary>
        /// Description. Generated from element.
        /// </summary>
        public Common.DocBookFragment Description
        {
            get {return mDescription;}
            set {mDescription = value;}
        }

        /// <summary>
        /// Gets or sets the remarks.
        /// </summary>
        public Common.DocBookFragment Remarks
        {
            get {return mRemarks;}
            set {mRemarks = value;}
        }

        /// <summary>
        /// Gets or sets the type of the base.
        /// </summary>
        /// <value>The type of the base.</value>
        public string BaseType
        {
            get { return mBaseType; }
            set { mBaseType = value; }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        [System.Xml.Serialization.XmlIgnore()]
        public string Title
        {
            get
            {
                // Until a title is set, it is built from Name on every read, so it follows later
                // name changes. Setting null brings the built title back, and because it is not
                // serialized, a reloaded object always starts from the built title.
                if (mTitle == null)
                {
                    return Common.Content.FormatItemTitle("Simple Types", Name);
                }
                return mTitle;
            }
            set { mTitle = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SchemaSimpleType"/> is exclude.
        /// </summary>
        /// <value><c>true</c> if exclude; otherwise, <c>false</c>.</value>
        [System.Xml.Serialization.XmlIgnore()]
        public bool Exclude
        {
            get { return mExclude; }
            set { mExclude = value; }
        }

        /// <summary>
        /// Gets or sets the type of the derived by.
        /// </summary>
        /// <value>The type of the derived by.</value>
        public SchemaDerivationType DerivedBy
        {
            get { return mDerivedBy; }
            set { mDerivedBy = value; }
        }

        /// <summary>
        /// Gets or sets the restrictions.
        /// </summary>
        /// <value>The restrictions.</value>
        [XmlElement(typeof(string), ElementName="Restriction")]
        public List<string> Restrictions
        {
            get { return mRestrictions; }
            set { mRestrictions = value; }
        }

        /// <summary>
        /// Gets or sets the enumerated values.
        /// </summary>
        [XmlElement(typeof(SchemaEnumeration), ElementName="Enumeration")]
        public List<SchemaEnumeration> Enumerations
        {
            get { return mEnumerations; }
            set { mEnumerations = value; }
        }

        /// <summary>
        /// Gets the name of the sort.
        /// </summary>
        /// <value>The name of the sort.</value>
        [System.Xml.Serialization.XmlIgnore()]
        public string SortName
        {
            get
            {
                // The local name sorts first and the namespace only breaks ties, while the prefix
                // plays no part. For example, local name "item" and namespace "urn:a" give
                // "item.urn:a". A null part becomes empty in the join.
                return mLocalName + "." + mNamespace;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Supports the IComparable interface.
        /// </summary>
        public int CompareTo (object obj)
        {
            if (obj == null)
            {
                throw new System.ArgumentNullException("obj");
            }
            SchemaSimpleType other = obj as SchemaSimpleType;
            if (other == null)
            {
                throw new System.ArgumentException("Must be of type SchemaSimpleType.", "obj");
            }
            // Name is checked, but the order comes from SortName. So any type with a local name
            // can be compared, and two types with the same local name and namespace compare equal
            // even if their prefixes differ.
            if ((Name == null) || (other.Name == null))
            {
                throw new System.InvalidOperationException("Cannot compare unnamed objects.");
            }
            // String.CompareTo uses the current culture, so the order can change with the culture
            // the program runs under.
            return SortName.CompareTo(other.SortName);
        }

        /// <summary>
        /// Converts a List collection into a Dictionary, using simple type name as key.
        /// </summary>
        public static Dictionary<string,SchemaSimpleType> ListToDictionary(List<SchemaSimpleType> simpleTypes)
        {
            if (simpleTypes == null)
            {
                throw new System.ArgumentNullException("simpleTypes");
            }

            Dictionary<string,SchemaSimpleType> result = new Dictionary<string, SchemaSimpleType>();

            // A null entry in the list throws NullReferenceException. A type without a local name
            // has a null Name, which the dictionary rejects with ArgumentNullException.
            foreach (SchemaSimpleType simpleType in simpleTypes)
            {
                // The key is prefix:localName, so the same local name under two different prefixes
                // gives two entries. A repeated key throws instead of being skipped, so no earlier
                // entry is silently replaced.
                if (!result.ContainsKey(simpleType.Name))
                {
                    result.Add(simpleType.Name, simpleType);
                }
                else
                {
                    throw new System.InvalidOperationException(
                        String.Format("Attempted to add more than one simple type with the same name, '{0}', to the collection.", simpleType.Name));
                }
            }

            return result;
        }

        #endregion

        #region IDescribable Members

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns></returns>
        public Common.IDescribable Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the Restrictions and Enumerations
            // lists and the Description and Remarks fragments with the original.
            // A change made to any of these through one object shows in both.
            return this.MemberwiseClone() as Jaltetor.TechWriter.Common.IDescribable;
        }

        #endregion
    }
}
