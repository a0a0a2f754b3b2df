/*
 * Holds one W3C schema attribute's naming, typing, parent context, documentation, restrictions and
 * enumerations, and builds display, title and sort strings from them. An attribute counts as local
 * whenever ParentName is set, and its names then gain a suffix built from Parent and Path.
 * ListToDictionary keys attributes by Name, ToReference produces a slim copy whose Name is built
 * from the same fields, and FromReference uses that Name to find the full attribute in the map.
 * CompareTo orders attributes by SortName, not by Name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
    /// <summary>
    /// Represents an abstracted schema attribute.
    /// </summary>
    /// <remarks>
    /// This class is an abstract representation of attributes found in 
    /// W3C style schemas. It includes support for attributes that name 
    /// a global type as well as local typed and untyped attributes.
    /// </remarks>
    public class SchemaAttribute : IDescribable, IComparable
    {
        /// <summary>
        /// A null local name makes Name null, so the attribute cannot be keyed by ListToDictionary
        /// or looked up by FromReference, and CompareTo rejects it.
        /// </summary>
        private string mLocalName = null;
        private string mNamespace = null;
        private DocBookFragment mDescription = null;
        private DocBookFragment mRemarks = null;
        private string mTypeName = null;
        private string mDefaultValue = null;
        private bool mRequired = false;
        private bool mIsReference = false;
        private bool mExclude = false;
        private List<string> mRestrictions = null;
        private List<SchemaEnumeration> mEnumerations = null;
        private string mPath = null;
        private string mParentName = null;
        private string mParentType = null;
        private string mBaseType = null;
        private SchemaDerivationType mDerivedBy;
        private string mDefinition = null;
        private string mTitle = null;
        private string mPrefix = null;

        public SchemaAttribute()
        {
            // The lists and fragments start empty rather than null, so callers and XML
            // deserialization can add items without null checks.
            mEnumerations = new List<SchemaEnumeration>();
            mRestrictions = new List<string>();
            mDescription = new DocBookFragment();
            mRemarks = new DocBookFragment();
        }

        [XmlIgnore]
        public bool IsLocal
        {
            // Only ParentName decides locality. If ParentType is null, Parent is null and the name
            // suffix still appears with an empty parent part, for example "id [/a]".
            get { return mParentName != null; }
        }

        public string LocalName
        {
            get { return mLocalName; }
            set { mLocalName = value; }
        }

        public string Prefix
        {
            get { return mPrefix; }
            set { mPrefix = value; }
        }

        public string Namespace
        {
            get { return mNamespace; }
            set { mNamespace = value; }
        }

        /// <summary>
        /// The namespace qualified name of the attribute.
        /// </summary>
        public string QualifiedName
        {
            get
            {
                // A non-empty namespace URI takes the place of the prefix here. A null or empty
                // namespace falls back to Name, which may still carry the prefix.
                if (mNamespace != null && mNamespace.Length > 0)
                {
                    if (this.IsLocal)
                        return mNamespace + ':' + mLocalName + " [" + Parent + mPath + "]";
                    else
                        return mNamespace + ':' + mLocalName;
                }
                else
                {
                    return Name;
                }
            }
        }

        /// <summary>
        /// The name of the attribute minus the namespace qualification.
        /// </summary>
        public virtual string Name
        {
            get
            {
                if (mLocalName == null)
                    return null;

                // Example: prefix "x", local name "id", Parent yielding P and Path "/a" give "x:id
                // [P/a]". The same attribute without a parent name gives "x:id".
                if (mPrefix != null)
                {
                    if (this.IsLocal)
                        return mPrefix + ':' + mLocalName + " [" + Parent + mPath + "]";
                    else
                        return mPrefix + ':' + mLocalName;
                }
                else
                {
                    if (this.IsLocal)
                        return mLocalName + " [" + Parent + mPath + "]";
                    else
                        return mLocalName;
                }
            }
        }

        public DocBookFragment Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        public string DefaultValue
        {
            get { return mDefaultValue; }
            set { mDefaultValue = value; }
        }

        public bool Required
        {
            get { return mRequired; }
            set { mRequired = value; }
        }

        [XmlIgnore]
        public string Title
        {
            get
            {
                // An explicit title wins. Otherwise the title is formatted from Name under
                // "Attributes", so it changes whenever the prefix, the parent fields or the path
                // change.
                if (mTitle == null)
                    return Content.FormatItemTitle("Attributes", Name);
                else
                    return mTitle;
            }
            set { mTitle = value; }
        }

        public string TypeName
        {
            get { return mTypeName; }
            set { mTypeName = value; }
        }

        public bool IsReference
        {
            get { return mIsReference; }
            set { mIsReference = value; }
        }

        [XmlIgnore]
        public bool Exclude
        {
            get { return mExclude; }
            set { mExclude = value; }
        }

        public string ParentName
        {
            get { return mParentName; }
            set { mParentName = value; }
        }

        public string ParentType
        {
            get { return mParentType; }
            set { mParentType = value; }
        }

        public string BaseType
        {
            get { return mBaseType; }
            set { mBaseType = value; }
        }

        public SchemaDerivationType DerivedBy
        {
            get { return mDerivedBy; }
            set { mDerivedBy = value; }
        }

        public string Definition
        {
            get { return mDefinition; }
            set { mDefinition = value; }
        }

        [XmlIgnore]
        public string Parent
        {
            get
            {
                // Both parent fields must be set for a parent description to exist.
                if ((mParentType == null) || (mParentName == null))
                    return null;

                // Only the two exact strings below are recognized. Any other ParentType value is
                // described as an element.
                switch (mParentType)
                {
                    case "Complex Types":
                        // Only the local-name result of the parent's name is shown. The parent's
                        // prefix or namespace never appears in the text.
                        return "type " + SchemaSource.GetLocalName(mParentName);
                    case "Attribute Group":
                        return "group " + SchemaSource.GetLocalName(mParentName);
                    default:
                        return "element " + SchemaSource.GetLocalName(mParentName);
                }
            }
        }

        public string Path
        {
            get { return mPath; }
            set { mPath = value; }
        }

        /// <summary>
        /// With XmlElement on a list, each restriction is written as its own "Restriction" element
        /// directly inside the attribute, with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "Restriction", Type = typeof(string))]
        public List<string> Restrictions
        {
            get { return mRestrictions; }
            set { mRestrictions = value; }
        }

        /// <summary>
        /// Enumerations are written the same way, as repeated "Enumeration" elements.
        /// </summary>
        [XmlElement(ElementName = "Enumeration", Type = typeof(SchemaEnumeration))]
        public List<SchemaEnumeration> Enumerations
        {
            get { return mEnumerations; }
            set { mEnumerations = value; }
        }

        [XmlIgnore]
        public string SortName
        {
            get
            {
                // SortName starts with the bare local name and ignores the prefix. Attributes
                // therefore sort by local name first, then by parent context, and last by
                // namespace.
                if (this.IsLocal)
                    return mLocalName + " [" + Parent + mPath + "]" + "." + mNamespace;
                else
                    return mLocalName + "." + mNamespace;
            }
        }

        public IDescribable Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the restriction and enumeration
            // lists and both documentation fragments with the original.
            return MemberwiseClone() as IDescribable;
        }

        public static Dictionary<string, SchemaAttribute> ListToDictionary(List<SchemaAttribute> attributes)
        {
            if (attributes == null)
                throw new ArgumentNullException("attributes");

            Dictionary<string, SchemaAttribute> rv = new Dictionary<string, SchemaAttribute>();
            // Keys come from Name, so the same local name under different parents or paths yields
            // distinct keys. An exact repeat stops the whole build with an exception instead of
            // overwriting the earlier entry.
            foreach (SchemaAttribute a in attributes)
            {
                if (!rv.ContainsKey(a.Name))
                    rv.Add(a.Name, a);
                else
                {
                    throw new InvalidOperationException(String.Format("Attempted to add more than one attribute with the same name, '{0}', to the collection.", a.Name));
                }
            }

            return rv;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Null and non-attribute arguments are rejected rather than sorted to one end.
            if (obj == null)
                throw new ArgumentNullException("obj");

            SchemaAttribute compareTo = obj as SchemaAttribute;
            if (compareTo == null)
                throw new ArgumentException("Must be of type SchemaAttribute.", "obj");

            // Attributes with a null Name are refused even though the ordering itself uses
            // SortName, which could still be built from the remaining fields.
            if (Name == null || compareTo.Name == null)
                throw new InvalidOperationException("Cannot compare unnamed objects.");

            // The result is the culture-sensitive string comparison of the two SortName values.
            return this.SortName.CompareTo(compareTo.SortName);
        }

        #endregion

        /// <summary>
        /// Clones the attribute and makes the clone a reference attribute.
        /// </summary>
        public SchemaAttribute ToReference()
        {
            // Only identity and type fields are copied; Required, descriptions, restrictions and
            // enumerations stay at their defaults. The prefix is copied, so the reference's Name
            // matches the map keys of ListToDictionary.
            SchemaAttribute rv = new SchemaAttribute();
            rv.IsReference = true;
            rv.Prefix = this.Prefix;
            rv.LocalName = this.LocalName;
            rv.Namespace = this.Namespace;
            rv.ParentName = this.ParentName;
            rv.ParentType = this.ParentType;
            rv.Path = this.Path;
            rv.TypeName = this.TypeName;
            // DerivedBy, BaseType, Definition, Title and Exclude are also left at their defaults,
            // so the reference is only good for lookup and must be resolved through FromReference.
            rv.DefaultValue = this.DefaultValue;

            return rv;
        }

        /// <summary>
        /// Queries for a matching attribute using the reference.
        /// </summary>
        /// <param name="attribute">Attribute reference.  See <see cref="ToReference"/>.</param>
        /// <param name="attributeMap">Map of attributes.  See <see cref="ListToDictionary"/>.</param>
        public static SchemaAttribute FromReference(SchemaAttribute attribute, Dictionary<string, SchemaAttribute> attributeMap)
        {
            if (attribute == null)
                throw new ArgumentNullException("attribute");
            if (attributeMap == null)
                throw new ArgumentNullException("attributeMap");

            // The lookup depends on the reference's Name being built the same way as the map keys.
            // A reference made from a differently placed attribute (other parent or path) misses.
            if (attributeMap.ContainsKey(attribute.Name))
            {
                return attributeMap[attribute.Name];
            }

            // A missing match yields null rather than an exception, so callers must check for it.
            return null;
        }
    }
}
