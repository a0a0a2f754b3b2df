namespace Jaltetor.TechWriter.Common {
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections.Generic;

/// <summary>
/// Keeps each source's annotations three ways: a list per source name, a key lookup per source
/// name, and one shared lookup holding only the annotations of global sources. Every change must
/// touch all three so they stay in step.
/// </summary>
public class AnnotationCache {

	private Dictionary<string, Annotation> mGlobalCache;

	private Dictionary<string, Dictionary<string, Annotation>> mSourceCache;

	private Dictionary<string, List<Annotation>> mList;

	public AnnotationCache() {
		mGlobalCache = new Dictionary<string, Annotation>();
		mSourceCache = new Dictionary<string, Dictionary<string, Annotation>>();
		mList = new Dictionary<string, List<Annotation>>();
	}

	/// <summary>
	/// Throws if the source name was already added, or if two annotations share a key within the
	/// list. Across global sources the first annotation with a key is the shared one. Add each
	/// source once, before any other call for it.
	/// </summary>
	public void Add(List<Annotation> list, Source source) {
		Dictionary<string, Annotation> cache = new Dictionary<string, Annotation>();
		foreach (Annotation annotation in list) {
			cache.Add(annotation.Key, annotation);
			if (source.IsGlobal && !mGlobalCache.ContainsKey(annotation.Key)) {
				mGlobalCache.Add(annotation.Key, annotation);
			}
		}
		mSourceCache.Add(source.Name, cache);
		mList.Add(source.Name, list);
	}

	/// <summary>
	/// The property node's own name must be an AnnotationType member, or Enum.Parse throws. Its
	/// parent's name becomes the item type and the parent's Name child becomes the item name.
	/// </summary>
	private Annotation GetAnnotationReference(XPathNavigator property) {
		XPathNavigator itemValue = property.Clone();
		itemValue.MoveToParent();
		AnnotationType annotationType = (AnnotationType) Enum.Parse(typeof(AnnotationType), property.LocalName);
		return new Annotation(itemValue.LocalName, itemValue.SelectSingleNode("Name").TypedValue as string, annotationType);
	}

	/// <summary>
	/// The source's own entry wins over a global one with the same key. Throws if the source was
	/// never added.
	/// </summary>
	private Annotation GetAnnotationByReference(Annotation reference, Source source) {
		Dictionary<string, Annotation> cache = mSourceCache[source.Name];
		if (cache.ContainsKey(reference.Key)) {
			return cache[reference.Key];
		}
		else if (mGlobalCache.ContainsKey(reference.Key)) {
			return mGlobalCache[reference.Key];
		}
		return null;
	}

	public void RemoveAnnotation(XPathNavigator property, Source source) {
		Annotation reference = GetAnnotationReference(property);

		// CACHE UPDATE: Maintain cache coherency
		Annotation value = GetAnnotationByReference(reference, source);
		if (value != null) {
			List<Annotation> list = mList[source.Name];
			// Removes from the source's list and lookup even when the match came from the global
			// lookup, where those removals find nothing.
			list.Remove(value);

			Dictionary<string, Annotation> cache = mSourceCache[source.Name];
			cache.Remove(value.Key);

			// The shared lookup loses only this very annotation, and then so do the list and
			// lookup of the global source that holds it.
			if (mGlobalCache.ContainsKey(value.Key) && mGlobalCache[value.Key] == value) {
				mGlobalCache.Remove(value.Key);
				foreach (string name in mList.Keys) {
					if (mList[name].Remove(value)) {
						mSourceCache[name].Remove(value.Key);
					}
				}
			}
		}
	}

	// Process: Adds an annotation if one does not already exist. Returns the annotation existing or newly added.
	private Annotation PutAnnotation(XPathNavigator property, Source source) {
		Annotation reference = GetAnnotationReference(property);

		// CACHE UPDATE: Maintain cache coherency
		Annotation value = GetAnnotationByReference(reference, source);
		if (value == null) {
			value = reference;
			// A new annotation is placed in the list, the source lookup and, for a global source,
			// the shared lookup. Lookups then find the same object the list holds.
			mList[source.Name].Add(value);
			mSourceCache[source.Name].Add(value.Key, value);
			if (source.IsGlobal) {
				mGlobalCache.Add(value.Key, value);
			}
		}
		return value;
	}

	public void SetAnnotation(XPathNavigator property, Source source, DocBookFragment xml) {
		Annotation value = PutAnnotation(property, source);
		value.Xml = xml;
	}

	public void SetAnnotation(XPathNavigator property, Source source, string text) {
		Annotation value = PutAnnotation(property, source);
		value.Text = text;
	}

	public Annotation GetAnnotation(XPathNavigator property, Source source) {
		Annotation reference = GetAnnotationReference(property);
		return GetAnnotationByReference(reference, source);
	}
}
}
