/*
 * Describes a filter as an item type, a name pattern and a FilterType. From these it derives two
 * values that are left out of XML serialization: an anchored, upper-cased regular expression built
 * from the pattern, and a composite key. ListToDictionary indexes a list of filters by that key,
 * so two filters with the same item type, pattern and filter type cannot go into one dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Common
{
    public class Filter
    {
        private FilterType mFilterType;
        private string mItemType;
        private string mPattern;

        public FilterType FilterType
        {
            get { return mFilterType; }
            set { mFilterType = value; }
        }

        public string ItemType
        {
            get { return mItemType; }
            set { mItemType = value; }
        }

        public string Pattern
        {
            get { return mPattern; }
            set { mPattern = value; }
        }

        [XmlIgnoreAttribute()]
        public string RegularExpressionPattern
        {
            // Turns the wildcard pattern into an upper-cased regex anchored at both ends; for
            // example, "Foo.*Bar" becomes "^FOO\..*BAR$". Only brackets, parentheses and dots are
            // escaped, "*" becomes ".*", and every other character is copied as is. A null Pattern
            // throws here.
            get {
                StringBuilder buffer = new StringBuilder();
                buffer.Append('^');
                foreach (char ch in Pattern.ToUpper().ToCharArray()) {
                    switch (ch) {
                        case '[':
                            buffer.Append(@"\[");
                            break;
                        case ']':
                            buffer.Append(@"\]");
                            break;
                        case '(':
                            buffer.Append(@"\(");
                            break;
                        case ')':
                            buffer.Append(@"\)");
                            break;
                        case '.':
                            buffer.Append(@"\.");
                            break;
                        case '*':
                            buffer.Append(@".*");
                            break;
                        default:
                            buffer.Append(ch);
                            break;
                    }
                }
                buffer.Append('$');
                return buffer.ToString();
            }
        }

        [XmlIgnoreAttribute()]
        public string Key
        {
            get
            {
                // If either part is null there is no key. Otherwise the key has the form
                // "ItemType|Pattern|FilterType", where the last part is the enum's name and the
                // pattern keeps its original case.
                if (mItemType == null || mPattern == null)
                {
                    return null;
                }
                else
                {
                    return mItemType + "|" + mPattern + "|" + mFilterType;
                }
            }
        }

        public static Dictionary<string, Filter> ListToDictionary(List<Filter> filters) {
          if (filters == null) {
            throw new ArgumentNullException("filters");
          }
          Dictionary<string, Filter> results = new Dictionary<string, Filter>();
          foreach (Filter f in filters) {
            // Add throws ArgumentException on a duplicate key and ArgumentNullException when a
            // filter's Key is null.
            results.Add(f.Key, f);
          }
          return results;
        }
    }
}
