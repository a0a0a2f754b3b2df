namespace Jaltetor.TechWriter.Schema
{
    /// <summary>
    /// Extension of XmlInstanceObject to support hierarchic structure of compositors.
    /// </summary>
    internal class XmlInstanceGroup : XmlInstanceObject
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor needed by generic framework.
        /// </summary>
        internal XmlInstanceGroup()
            : base()
        {
        }
        #endregion
        #region Fields

        /// <summary>
        /// A group counts as occurring once unless set otherwise.
        /// </summary>
        decimal occurs = 1;
        bool isChoice = false;
        /// <summary>
        /// The tree uses first-child and next-sibling links, so a node holds only its first child
        /// and the rest hang off that child's Sibling chain.
        /// </summary>
        XmlInstanceGroup parent;
        XmlInstanceGroup sibling;
        XmlInstanceGroup child;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the occurs.
        /// </summary>
        /// <value>The occurs.</value>
        internal decimal Occurs
        {
            get { return this.occurs; }
            set { this.occurs = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is choice.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is choice; otherwise, <c>false</c>.
        /// </value>
        internal bool IsChoice
        {
            get { return this.isChoice; }
            set { this.isChoice = value; }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        internal XmlInstanceGroup Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }

        /// <summary>
        /// Gets or sets the sibling.
        /// </summary>
        /// <value>The sibling.</value>
        internal XmlInstanceGroup Sibling
        {
            get { return this.sibling; }
            set { this.sibling = value; }
        }

        /// <summary>
        /// Gets or sets the child.
        /// </summary>
        /// <value>The child.</value>
        internal XmlInstanceGroup Child
        {
            get { return this.child; }
            set { this.child = value; }
        }

        /// <summary>
        /// Gets the number of children.
        /// </summary>
        /// <value>The number of children.</value>
        internal int NoOfChildren
        {
            get
            {
                int result = 0;
                // The count walks the sibling chain, so each read costs time in proportion to the
                // number of children.
                XmlInstanceGroup obj = this.child;
                while (obj != null)
                {
                    result++;
                    obj = obj.Sibling;
                }
                return result;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the child.
        /// </summary>
        /// <param name="obj">The obj.</param>
        internal void AddChild(XmlInstanceGroup obj)
        {
            // A null argument throws NullReferenceException. The new node goes to the end of the
            // chain, so children keep the order in which they were added.
            obj.Parent = this;
            if (this.child == null)
            {
                this.child = obj;
            }
            else
            {
                XmlInstanceGroup last = null;
                XmlInstanceGroup current = this.child;
                // Walks to the last sibling, so appending costs time in proportion to the current
                // number of children.
                while (current != null)
                {
                    last = current;
                    current = current.Sibling;
                }
                last.Sibling = obj;
            }
        }

        /// <summary>
        /// Gets the child.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        internal XmlInstanceGroup GetChild(int index)
        {
            // Index is zero-based. A negative or too-large index returns null rather than
            // throwing.
            int pos = 0;
            XmlInstanceGroup obj = this.child;
            while (obj != null)
            {
                if (pos == index)
                {
                    return obj;
                }
                pos++;
                obj = obj.Sibling;
            }
            return null;
        }
        #endregion
    }
}
