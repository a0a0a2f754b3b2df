/*
 * Describes one image by id, name, group, type, extension and pixel size, and copies that data to
 * and from a PropertyGroup. Save writes the id as the group's key and each field as a named item,
 * with sizes as invariant-culture numbers. Load reads the fields back by item name. Key joins the
 * encoded group and the name into one lookup string.
 */
using System;
using System.Globalization;

namespace Jaltetor.TechWriter.Common
{
    public class ImageFile
    {
        #region Fields

        private string mId = null;
        private string mName = null;
        private string mType = null;
        private string mGroup = null;
        private string mExtension = null;
        private int mHeight;
        private int mWidth;

        #endregion

        #region Constructors

        /// <summary>
        /// Only name and group are set here; id, type and extension stay null and both sizes zero
        /// until assigned or loaded.
        /// </summary>
        public ImageFile(string name, string group)
        {
            this.mName = name;
            this.mGroup = group;
        }

        public ImageFile(PropertyGroup properties)
        {
            this.Load(properties);
        }

        #endregion

        #region Properties

        public string Id
        {
            get
            {
                return this.mId;
            }
            set
            {
                this.mId = value;
            }
        }

        public string Name
        {
            get
            {
                return this.mName;
            }
            set
            {
                this.mName = value;
            }
        }

        /// <summary>
        /// Built as the group passed through Source.EncodeSourceName, then "#", then the unencoded
        /// name.
        /// </summary>
        public string Key
        {
            get
            {
                return Source.EncodeSourceName(mGroup) + "#" + mName;
            }
        }

        public string Type
        {
            get
            {
                return this.mType;
            }
            set
            {
                this.mType = value;
            }
        }

        public string Group
        {
            get
            {
                return this.mGroup;
            }
            set
            {
                this.mGroup = value;
            }
        }

        public int Height
        {
            get
            {
                return this.mHeight;
            }
            set
            {
                this.mHeight = value;
            }
        }

        public int Width
        {
            get
            {
                return this.mWidth;
            }
            set
            {
                this.mWidth = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Extension has no property, so it is only ever set by Load; writing it here lets it
        /// survive a Load/Save round trip.
        /// </summary>
        public void Save(PropertyGroup properties)
        {
            properties.Key = this.mId;

            properties.AddItem("name", this.mName);
            properties.AddItem("extension", this.mExtension);
            properties.AddItem("type", this.mType);
            properties.AddItem("group", this.mGroup);
            properties.AddItem("height", this.mHeight.ToString(CultureInfo.InvariantCulture));
            properties.AddItem("width", this.mWidth.ToString(CultureInfo.InvariantCulture));
        }

        public void Load(PropertyGroup properties)
        {
            this.mId = properties.Key;

            // Keys not listed are ignored, a missing key leaves its field as it was, and if a key
            // repeats the last value wins.
            foreach (PropertyItem item in properties.Items)
            {
                switch (item.Key)
                {
                    case "name":
                        this.mName = item.Value;
                        break;
                    case "extension":
                        this.mExtension = item.Value;
                        break;
                    case "type":
                        this.mType = item.Value;
                        break;
                    case "group":
                        this.mGroup = item.Value;
                        break;
                    case "height":
                        // Convert.ToInt32 gives 0 for a null value and throws FormatException for
                        // non-numeric text, which stops the load partway.
                        this.mHeight = Convert.ToInt32(item.Value);
                        break;
                    case "width":
                        this.mWidth = Convert.ToInt32(item.Value);
                        break;
                }
            }
        }

        #endregion
    }
}
