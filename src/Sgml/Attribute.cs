using System;

namespace Sgml
{
    /// <summary>
    /// The Attribute is an internal class that tracks dynamic attributes,
    /// it has the following attributes: Name, QuoteChar, DtdType and Value.
    /// When an attribute value is not specified the default schema value is used.
    /// This is tracked using the DtdType and IsDefault members.
    /// </summary>
    class Attribute
    {
        internal string Name;
        internal AttDef DtdType;  // null means undefined attribute.
        internal char QuoteChar;
        private string m_literalValue;

        /// <summary>
        /// This is used to reuse one instance for a new attribute. Clearing DtdType keeps a
        /// previous attribute's definition from supplying a default.
        /// </summary>
        public void Reset(string name, string value, char quote)
        {
            Name = name;
            m_literalValue = value;
            QuoteChar = quote;
            DtdType = null;
        }
        /// <summary>
        /// The current value of this attribute, can be null if it is an unspecified
        /// default attribute.
        /// </summary>
        public string Value
        {
            // A literal value has priority. If there is none, the default from the definition is
            // used. If there is neither, the value is null.
            get { if (m_literalValue != null) return m_literalValue; if (DtdType != null) return DtdType.Default; return null; }
        }
        /// <summary>
        /// True if this attribute is unspecified, and the value comes from the default schema value.
        /// </summary>
        public bool IsDefault
        {
            get { return m_literalValue == null; }
        }
    }
}
