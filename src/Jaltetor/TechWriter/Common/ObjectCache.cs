/*
 * Holds named IDescribable objects grouped by type name, both per source and in one global pool
 * fed only by sources marked global. Add must have run for a source and type before GetObject or
 * Dereference can find anything there. Lookups try the source's own objects first and then fall
 * back to the global pool. Dereference turns reference elements in XML into the serialized XML of
 * the object they name, using Serialize.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// Summary description for ObjectCache.
	/// </summary>
	public class ObjectCache
	{
		/// <summary>
		/// Type name to object name to object, merged from every global source.
		/// </summary>
		private Dictionary<string, Dictionary<string, IDescribable>> mGlobalCache;
		/// <summary>
		/// Source name to type name to that source's own list.
		/// </summary>
		private Dictionary<string, Dictionary<string, Dictionary<string, IDescribable>>> mSourceCache;

		public ObjectCache()
		{
			mGlobalCache = new Dictionary<string, Dictionary<string, IDescribable>>();
			mSourceCache = new Dictionary<string, Dictionary<string, Dictionary<string, IDescribable>>>();
		}

		public void Add(string type, Dictionary<string, IDescribable> list, Source source)
		{
			//get the cache
			if (source.IsGlobal)
			{
				if (mGlobalCache.ContainsKey(type))
				{
					Dictionary<string, IDescribable> innerObjectCache = mGlobalCache[type];
					// The first global source that defines a name keeps it.
					foreach (string key in list.Keys)
					{
						if (!innerObjectCache.ContainsKey(key))
						{
							innerObjectCache.Add(key, list[key]);
						}
					}
				}
				else
				{
					// A copy, so that later global sources do not add to this source's own list.
					mGlobalCache.Add(type, new Dictionary<string, IDescribable>(list));
				}
			}

			//get the cache for the source
			Dictionary<string, Dictionary<string, IDescribable>> objectCache;
			if (mSourceCache.ContainsKey(source.Name))
			{
				objectCache = mSourceCache[source.Name];
			}
			else
			{
				objectCache = new Dictionary<string, Dictionary<string, IDescribable>>();
				mSourceCache.Add(source.Name, objectCache);
			}
			// Stores the caller's dictionary itself, not a copy; adding the same type twice for
			// one source throws ArgumentException.
			objectCache.Add(type, list);
		}

    public IDescribable GetObject(string name, string type, Source source)
    {
      // Throws KeyNotFoundException if the source, the type under it, or the name in both caches
      // is missing.
      Dictionary<string, Dictionary < string, IDescribable>> fullSourceObjectCache = mSourceCache[source.Name];

      if (fullSourceObjectCache[type].ContainsKey(name))
      {
        return fullSourceObjectCache[type][name];
      }
      else
      {
        return mGlobalCache[type][name];
      }
    }

    public XPathNavigator Dereference(XPathNavigator node, Source source)
    {
      // Plain text content is read as a bare name, and the type key is the element name plus "s",
      // so <Widget>a</Widget> looks up "a" under "Widgets".
      if (!node.InnerXml.StartsWith("<"))
      {
        IDescribable item = this.GetObject(node.TypedValue as string, string.Format("{0}s", node.LocalName), source);
        return this.Serialize(item);
      }
      else
      {
        XPathNavigator isReferenceNavigator = node.SelectSingleNode("IsReference");
        // A structured element counts as a reference only when IsReference is true; otherwise, or
        // without a Name child, the node is returned unchanged.
        if (isReferenceNavigator != null && isReferenceNavigator.ValueAsBoolean)
        {
          XPathNavigator nameNavigator = node.SelectSingleNode("Name");
          if (nameNavigator != null)
          {
            IDescribable item = this.GetObject(nameNavigator.TypedValue as string, string.Format("{0}s", node.LocalName), source);
            return this.Serialize(item);
          }
        }
        return node;
      }
    }



    public string GetObjectId(XPathNavigator node)
    {
        XPathNavigator nameNav = node.SelectSingleNode("Name");
        // Builds the same type-plus-s key form that Dereference uses, for example "Widgets:a"; the
        // node needs a Name child.
        return node.LocalName + "s:" + nameNav.TypedValue;
    }

		public XPathNavigator Serialize(IDescribable item)
		{
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
			// Uses the runtime type, so derived classes are written with their own members.
			XmlSerializer serializer = new XmlSerializer(item.GetType());
			serializer.Serialize(xmlWriter, item);
			xmlWriter.Close();

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(stringWriter.ToString());

			// Reparsed into a document so the caller gets a navigator positioned on the root
			// element.
			return xmlDoc.CreateNavigator().SelectSingleNode("/*");
		}

  }
}
