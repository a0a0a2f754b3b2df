/*
 * Holds the left, center and right sections of a page header and a page footer as six DocBook
 * fragments, each read and replaced through its own property.
 */
namespace Jaltetor.TechWriter.Common {
  /// <summary>
  /// Holds the three header and three footer sections. Each starts as an empty fragment, not null.
  /// </summary>
  public class HeaderFooter {

		// **************************************************
		// Member variables
		// **************************************************

		DocBookFragment mHeaderLeft;
		/// <summary>
		/// Apart from the constructor, these fields change only through the matching property
		/// setters below.
		/// </summary>
		DocBookFragment mHeaderCenter;
		DocBookFragment mHeaderRight;
		DocBookFragment mFooterLeft;
		DocBookFragment mFooterCenter;
		DocBookFragment mFooterRight;

		// **************************************************
		// Properties
		// **************************************************

    public DocBookFragment HeaderLeft {
      // Setters store whatever they are given, null included, so a section that was replaced may
      // no longer hold a fragment.
      get { return mHeaderLeft; }
      set { mHeaderLeft = value; }
    }
    
    public DocBookFragment HeaderCenter {
      get { return mHeaderCenter; }
      set { mHeaderCenter = value; }
    }
    
    public DocBookFragment HeaderRight {
      get { return mHeaderRight; }
      set { mHeaderRight = value; }
    }

    public DocBookFragment FooterLeft {
      get { return mFooterLeft; }
      set { mFooterLeft = value; }
    }
    
    public DocBookFragment FooterCenter {
      get { return mFooterCenter; }
      set { mFooterCenter = value; }
    }
    
    public DocBookFragment FooterRight {
      get { return mFooterRight; }
      set { mFooterRight = value; }
    }

		// **************************************************
		// Constructors
		// **************************************************

		public HeaderFooter() {
			// Each section gets its own fragment instance, so changing one section's fragment in
			// place leaves the other five as they were.
			mHeaderLeft = new DocBookFragment();
			mHeaderCenter = new DocBookFragment();
			mHeaderRight = new DocBookFragment();
			mFooterLeft = new DocBookFragment();
			mFooterCenter = new DocBookFragment();
			mFooterRight = new DocBookFragment();
		}
	}
}
