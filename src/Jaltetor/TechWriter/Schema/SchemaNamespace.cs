using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Schema
{
    /// <summary>
    /// A namespace URI and the prefix it is shown with.
    /// </summary>
    public class SchemaNamespace
    {
        private string mNamespace = null;
        private string mPrefix = null;

        public string Namespace
        {
            get { return mNamespace; }
            set { mNamespace = value; }
        }

        public string Prefix
        {
            get { return mPrefix; }
            set { mPrefix = value; }
        }

        [XmlIgnore]
        public string Name
        {
            get { return mNamespace; }
        }
    }
}
