using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// An item that an annotation can be reassigned to, with the item it belongs to when it is a
	/// sub-item (an enumeration value of an element, for example).
	/// </summary>
	public class DescribablePair
	{
		IDescribable mParent;
		IDescribable mItem;

		/// <summary>
		/// The parent is null for a top-level item.
		/// </summary>
		public DescribablePair(IDescribable parent, IDescribable item)
		{
			mParent = parent;
			mItem = item;
		}

		public IDescribable Parent
		{
			get { return mParent; }
		}

		public IDescribable Item
		{
			get { return mItem; }
		}

		/// <summary>
		/// The item's name, after its parent's name for a sub-item: "color / red".
		/// </summary>
		public string Name
		{
			get { return mParent == null ? mItem.Name : mParent.Name + " / " + mItem.Name; }
		}
	}
}
