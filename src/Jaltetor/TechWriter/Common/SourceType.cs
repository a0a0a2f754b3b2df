using System;
using System.Drawing;

namespace Jaltetor.TechWriter.Common
{
    public class SourceType
    {
        private string mName;
        private string mDescription;
        private string mModel;
        private string mTag;
        private Bitmap mIcon;
        private Type mProviderType;

        public Type ProviderType
        {
            get { return mProviderType; }
            set { mProviderType = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        /// <summary>
        /// The kind of project the source belongs to, for example "Schema".
        /// </summary>
        public string Model
        {
            get { return mModel; }
            set { mModel = value; }
        }

        /// <summary>
        /// The element name the source is saved under in a project file.
        /// </summary>
        public string Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        public Bitmap Icon
        {
            get { return mIcon; }
            set { mIcon = value; }
        }

        /// <summary>
        /// ProviderType must be set before the Id is read.
        /// </summary>
        public string Id
        {
            get { return mProviderType.Name; }
        }
    }
}
