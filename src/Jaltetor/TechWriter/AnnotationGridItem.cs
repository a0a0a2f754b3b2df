using System;
using System.Collections.Generic;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
	/// <summary>
	/// One row of the mismatched annotations list: an annotation of a source whose item is no
	/// longer in that source.
	/// </summary>
	public class AnnotationGridItem
	{
		Source mSource;
		Annotation mAnnotation;

		public AnnotationGridItem(Source source, Annotation annotation)
		{
			mSource = source;
			mAnnotation = annotation;
		}

		public Annotation Annotation
		{
			get { return mAnnotation; }
		}

		public string Source
		{
			get { return mSource.Name; }
		}

		public string Type
		{
			get { return mAnnotation.ItemType; }
		}

		/// <summary>
		/// What the annotation replaces: Title, Description, Remarks or Example.
		/// </summary>
		public string Overrides
		{
			get { return mAnnotation.AnnotationType.ToString(); }
		}

		public string Item
		{
			get { return IsSubItem ? mAnnotation.ParentName + " / " + mAnnotation.ItemName : mAnnotation.ItemName; }
		}

		bool IsSubItem
		{
			get { return !String.IsNullOrEmpty(mAnnotation.ParentName); }
		}

		/// <summary>
		/// The items of the source that the annotation can be moved to: the items of its type or,
		/// for a sub-item, the sub-items of that type of every item of the parent's type.
		/// </summary>
		public List<DescribablePair> GetDescribableItems()
		{
			List<DescribablePair> pairs = new List<DescribablePair>();
			if (IsSubItem)
			{
				foreach (IDescribable parent in mSource.GetTopLevelItems(mAnnotation.ParentType))
				{
					foreach (IDescribable item in mSource.GetSubItems(parent, mAnnotation.ParentType, mAnnotation.ItemType))
					{
						pairs.Add(new DescribablePair(parent, item));
					}
				}
			}
			else
			{
				foreach (IDescribable item in mSource.GetTopLevelItems(mAnnotation.ItemType))
				{
					pairs.Add(new DescribablePair(null, item));
				}
			}
			return pairs;
		}

		/// <summary>
		/// Moves the annotation to the item. An annotation of the same kind that the item already
		/// had is dropped, so the moved one is the one that applies.
		/// </summary>
		public void Reassign(DescribablePair pair)
		{
			mAnnotation.ItemName = pair.Item.Name;
			if (pair.Parent != null)
			{
				mAnnotation.ParentName = pair.Parent.Name;
			}
			mSource.Annotations.RemoveAll(delegate(Annotation other)
			{
				return other != mAnnotation && other.Key == mAnnotation.Key;
			});
		}
	}
}
