/*
 * A keyed group of key/value items that serializes as a list of Property elements. AddItem builds
 * each item, appends it and returns it.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Common
{
    public class PropertyGroup
    {
        #region Members

        private string mKey;

        private Collection<PropertyItem> mItems;

        #endregion

        #region Constructors

        public PropertyGroup()
        {
            this.mItems = new Collection<PropertyItem>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The property has no setter, so XmlSerializer fills the existing collection when loading,
        /// which is why the constructor must create it.
        /// </summary>
        [XmlElement(typeof(PropertyItem), ElementName = "Property")]
        public Collection<PropertyItem> Items
        {
            get
            {
                return this.mItems;
            }
        }

        public string Key
        {
            get
            {
                return this.mKey;
            }
            set
            {
                this.mKey = value;
            }
        }

        #endregion

        #region Methods

        public PropertyItem AddItem(string key, string value)
        {
            PropertyItem i = new PropertyItem();
            i.Key = key;
            i.Value = value;
            this.mItems.Add(i);
            return i;
        }

        #endregion

    }
}
