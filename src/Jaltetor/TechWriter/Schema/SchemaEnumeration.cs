/*
 * Holds one enumerated value and its DocBook description. Title falls back to the value itself,
 * Exclude is always false, and ListToDictionary keys values by Name and throws on a repeat.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
    /// <summary>
    /// One enumerated value of a simple type, attribute or element, with its description.
    /// </summary>
    public class SchemaEnumeration : IDescribable
    {
        private string mName = null;
        private DocBookFragment mDescription = null;
        private string mTitle = null;

        public SchemaEnumeration()
        {
            // The description starts as an empty fragment rather than null; the value and title
            // stay null until set.
            mDescription = new DocBookFragment();
        }

        /// <summary>
        /// The enumerated value.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public DocBookFragment Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        [XmlIgnore]
        public string Title
        {
            get { return mTitle == null ? mName : mTitle; }
            set { mTitle = value; }
        }

        [XmlIgnore]
        public bool Exclude
        {
            get { return false; }
        }

        public IDescribable Clone()
        {
            // The copy is shallow and shares the Description fragment with the original.
            return MemberwiseClone() as IDescribable;
        }

        public static Dictionary<string, SchemaEnumeration> ListToDictionary(List<SchemaEnumeration> enumerations)
        {
            if (enumerations == null)
                throw new ArgumentNullException("enumerations");

            Dictionary<string, SchemaEnumeration> rv = new Dictionary<string, SchemaEnumeration>();
            foreach (SchemaEnumeration e in enumerations)
            {
                // Keys are compared with the dictionary's default, case-sensitive comparer, so "A"
                // and "a" are different values; a null Name makes ContainsKey throw
                // ArgumentNullException.
                if (!rv.ContainsKey(e.Name))
                    rv.Add(e.Name, e);
                else
                    throw new InvalidOperationException(String.Format("Attempted to add more than one enumeration with the same value, '{0}', to the collection.", e.Name));
            }

            return rv;
        }
    }
}
