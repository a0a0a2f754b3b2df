/*
 * Holds one XML Schema element's identity, type, occurrence counts and DocBook documentation as
 * properties that XmlSerializer reads and writes; the ones marked XmlIgnore are computed or kept
 * out of the XML. Name, QualifiedName and SortName all start from the local name. For a local
 * element, one whose ParentName is set, each also appends a bracketed suffix built from Parent and
 * Path, so local elements with the same name in different parents get different strings.
 * ListToDictionary keys elements by Name and rejects repeats. ToReference builds a new, lighter
 * element marked as a reference, while Clone makes a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
    /// <summary>
    /// An XML Schema element: a particle of content models, and an item of the documentation.
    /// </summary>
    public class SchemaElement : SchemaParticle, IDescribable
    {
        /// <summary>
        /// A null local name makes Name null, and ListToDictionary would then fail in
        /// Dictionary.ContainsKey with an ArgumentNullException.
        /// </summary>
        private string mLocalName = null;
        private string mNamespace = null;
        private string mPrefix = null;
        private DocBookFragment mDescription = null;
        private DocBookFragment mRemarks = null;
        private DocBookFragment mExample = null;
        private string mTypeName = null;
        private string mBaseType = null;
        private SchemaDerivationType mDerivedBy;
        private string mDefaultValue = null;
        private string mDefinition = null;
        private string mHead = null;
        /// <summary>
        /// Both counts start at 1, the XML Schema default for minOccurs and maxOccurs, so an
        /// element with no explicit counts occurs exactly once.
        /// </summary>
        private int mMinOccurs = 1;
        private int mMaxOccurs = 1;
        private bool mIsAbstract = false;
        private bool mIsNillable = false;
        private bool mIsComplexType = false;
        private bool mIsReference = false;
        private bool mExclude = false;
        private SchemaCompositor mContentModel = null;
        private SchemaContentType mContentType;
        private List<SchemaAttribute> mAttributes = null;
        private List<string> mRestrictions = null;
        private List<SchemaEnumeration> mEnumerations = null;
        private string mPath = null;
        /// <summary>
        /// Only this field decides IsLocal; mParentType changes only the wording Parent produces.
        /// </summary>
        private string mParentName = null;
        private string mParentType = null;
        private string mTitle = null;

        public SchemaElement()
        {
            // A fresh element has empty lists and fragments rather than null ones, so callers can
            // add to them at once; the string fields stay null.
            mAttributes = new List<SchemaAttribute>();
            mEnumerations = new List<SchemaEnumeration>();
            mRestrictions = new List<string>();
            mDescription = new DocBookFragment();
            mRemarks = new DocBookFragment();
            mExample = new DocBookFragment();
        }

        /// <summary>
        /// An element is local when it has a parent; its name then carries the parent and path.
        /// </summary>
        [XmlIgnore]
        public bool IsLocal
        {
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

        [XmlIgnore]
        public string QualifiedName
        {
            get
            {
                // An empty namespace counts as no namespace, and the name then falls back to Name,
                // which uses the prefix instead of the namespace URI.
                if (mNamespace != null && mNamespace.Length > 0)
                {
                    // Path is appended straight after Parent with no separator, so any separator
                    // has to be part of Path itself; a null Parent or Path is concatenated as an
                    // empty string.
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

        [XmlIgnore]
        public override string Name
        {
            get
            {
                if (mLocalName == null)
                    return null;

                // For example, Prefix "po" and LocalName "item" give "po:item" for a global
                // element, and "po:item [" + Parent + Path + "]" for a local one.
                string name = mPrefix != null ? mPrefix + ':' + mLocalName : mLocalName;
                if (this.IsLocal)
                    return name + " [" + Parent + mPath + "]";
                else
                    return name;
            }
        }

        public override DocBookFragment Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        public DocBookFragment Example
        {
            get { return mExample; }
            set { mExample = value; }
        }

        public override int MinOccurs
        {
            get { return mMinOccurs; }
            set { mMinOccurs = value; }
        }

        /// <summary>
        /// int.MaxValue stands for unbounded.
        /// </summary>
        public override int MaxOccurs
        {
            get { return mMaxOccurs; }
            set { mMaxOccurs = value; }
        }

        public string DefaultValue
        {
            get { return mDefaultValue; }
            set { mDefaultValue = value; }
        }

        [XmlIgnore]
        public string Title
        {
            get
            {
                // Until a title is set, the title is rebuilt from Name under the "Elements"
                // heading on every read; setting it back to null restores this fallback.
                if (mTitle == null)
                    return Content.FormatItemTitle("Elements", Name);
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

        /// <summary>
        /// The head of the substitution group the element belongs to.
        /// </summary>
        public string Head
        {
            get { return mHead; }
            set { mHead = value; }
        }

        public bool IsAbstract
        {
            get { return mIsAbstract; }
            set { mIsAbstract = value; }
        }

        public bool IsNillable
        {
            get { return mIsNillable; }
            set { mIsNillable = value; }
        }

        public bool IsComplexType
        {
            get { return mIsComplexType; }
            set { mIsComplexType = value; }
        }

        public bool IsReference
        {
            get { return mIsReference; }
            set { mIsReference = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the exclusion out of the serialized XML, so it lasts only as long as
        /// this object does.
        /// </summary>
        [XmlIgnore]
        public bool Exclude
        {
            get { return mExclude; }
            set { mExclude = value; }
        }

        public SchemaCompositor ContentModel
        {
            get { return mContentModel; }
            set { mContentModel = value; }
        }

        public SchemaContentType ContentType
        {
            get { return mContentType; }
            set { mContentType = value; }
        }

        /// <summary>
        /// XmlElement on a list writes each item as a repeated sibling element named Attribute,
        /// with no wrapping element; Restrictions and Enumerations below work the same way.
        /// </summary>
        [XmlElement(ElementName = "Attribute", Type = typeof(SchemaAttribute))]
        public List<SchemaAttribute> Attributes
        {
            get { return mAttributes; }
            set { mAttributes = value; }
        }

        [XmlElement(ElementName = "Restriction", Type = typeof(string))]
        public List<string> Restrictions
        {
            get { return mRestrictions; }
            set { mRestrictions = value; }
        }

        [XmlElement(ElementName = "Enumeration", Type = typeof(SchemaEnumeration))]
        public List<SchemaEnumeration> Enumerations
        {
            get { return mEnumerations; }
            set { mEnumerations = value; }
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

        public string Path
        {
            get { return mPath; }
            set { mPath = value; }
        }

        [XmlIgnore]
        public string Parent
        {
            get
            {
                // Both parent fields are needed; with either one missing there is no parent
                // phrase, and the bracketed suffix then holds only Path.
                if ((mParentType == null) || (mParentName == null))
                    return null;

                // The matches are exact and case-sensitive; any other ParentType value, however it
                // is spelt, is read as "element".
                switch (mParentType)
                {
                    case "Complex Types":
                        return "type " + SchemaSource.GetLocalName(mParentName);
                    case "Element Group":
                        return "group " + SchemaSource.GetLocalName(mParentName);
                    default:
                        return "element " + SchemaSource.GetLocalName(mParentName);
                }
            }
        }

        [XmlIgnore]
        public override string SortName
        {
            get
            {
                // The prefix plays no part here, so the sort key puts the local name first and the
                // namespace last, e.g. "item.urn:x" for a global element.
                if (this.IsLocal)
                    return mLocalName + " [" + Parent + mPath + "]" + "." + mNamespace;
                else
                    return mLocalName + "." + mNamespace;
            }
        }

        public IDescribable Clone()
        {
            // MemberwiseClone is shallow: the clone shares the Attributes, Restrictions and
            // Enumerations lists, the three fragments and ContentModel with this element.
            return MemberwiseClone() as IDescribable;
        }

        /// <summary>
        /// A copy for a content model, which keeps its own occurrence counts: only the identity
        /// and type fields are copied.
        /// </summary>
        public SchemaElement ToReference()
        {
            // The new element starts from the constructor's defaults, so its occurrence counts are
            // 1 until the caller sets them. Prefix, the documentation, ContentModel and the lists
            // are not copied, so the copy's Name is the bare local name even where this element
            // has a prefix. The copy stays local when this element is, because ParentName,
            // ParentType and Path are carried over.
            SchemaElement rv = new SchemaElement();
            rv.IsReference = true;
            rv.LocalName = this.LocalName;
            rv.Namespace = this.Namespace;
            rv.ParentName = this.ParentName;
            rv.ParentType = this.ParentType;
            rv.Path = this.Path;
            rv.TypeName = this.TypeName;
            rv.DefaultValue = this.DefaultValue;

            return rv;
        }

        public static Dictionary<string, SchemaElement> ListToDictionary(List<SchemaElement> elements)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");

            Dictionary<string, SchemaElement> rv = new Dictionary<string, SchemaElement>();
            foreach (SchemaElement e in elements)
            {
                // Because the key is Name, two local elements named "item" under different parents
                // or paths are kept as separate entries. A second element with the same Name
                // throws, and the partly filled dictionary is discarded.
                if (!rv.ContainsKey(e.Name))
                    rv.Add(e.Name, e);
                else
                    throw new InvalidOperationException(String.Format("Attempted to add more than one element with the same name, '{0}', to the collection.", e.Name));
            }

            return rv;
        }
    }
}
