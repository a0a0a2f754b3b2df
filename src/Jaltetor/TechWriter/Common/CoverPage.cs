/*
 * Holds a cover page as three DocBookFragment parts (top, middle and bottom), each exposed through
 * a read/write property. The constructor gives every part its own new, empty fragment, so a fresh
 * cover page has no null section; a section is null only if null is assigned through its setter.
 */
namespace Jaltetor.TechWriter.Common {
  public class CoverPage {

		// **************************************************
		// Member variables
		// **************************************************

		DocBookFragment mTopSection;
    DocBookFragment mMiddleSection;
    DocBookFragment mBottomSection;

		// **************************************************
		// Properties
		// **************************************************

    public DocBookFragment TopSection {
      get { return mTopSection; }
      set { mTopSection = value; }
    }
    
    public DocBookFragment MiddleSection {
      get { return mMiddleSection; }
      set { mMiddleSection = value; }
    }
    
    public DocBookFragment BottomSection {
      get { return mBottomSection; }
      set { mBottomSection = value; }
    }

		// **************************************************
		// Constructors
		// **************************************************

		public CoverPage() {
			mTopSection = new DocBookFragment();
			mMiddleSection = new DocBookFragment();
			mBottomSection = new DocBookFragment();
		}
	}
}
