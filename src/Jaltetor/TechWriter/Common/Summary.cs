using System.Collections.Generic;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// The header of a group of items, such as all the elements of a source. It is described and
    /// annotated like an item, and lists the items of its group.
    /// </summary>
    public class Summary : IDescribable
    {
        #region Members

        private string mName;
        private string mTitle;
        private DocBookFragment mDescription;
        private List<IDescribable> mItems;

        #endregion

        #region Constructors

        /// <summary>
        /// A null description gives an empty fragment, and null items an empty list.
        /// </summary>
        public Summary(string description, string title, string name, List<IDescribable> items)
        {
            this.mDescription = description == null ? new DocBookFragment() : new DocBookFragment(description);
            this.mTitle = title;
            this.mName = name;
            this.mItems = items == null ? new List<IDescribable>() : items;
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get
            {
                return this.mName;
            }
        }

        public string Title
        {
            get
            {
                return this.mTitle;
            }
            set
            {
                this.mTitle = value;
            }
        }

        public DocBookFragment Description
        {
            get
            {
                return this.mDescription;
            }
            set
            {
                this.mDescription = value;
            }
        }

        public bool Exclude
        {
            get
            {
                return false;
            }
        }

        public List<IDescribable> Items
        {
            get
            {
                return this.mItems;
            }
        }

        #endregion

        #region Methods

        public IDescribable Clone()
        {
            return (IDescribable)this.MemberwiseClone();
        }

        #endregion
    }
}
