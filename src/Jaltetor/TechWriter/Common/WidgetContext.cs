using System.Xml.XPath;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// What a widget is bound to: the objects it selects, the caches that resolve them and their
    /// annotations, and their source.
    /// </summary>
    public class WidgetContext
    {
        private XPathNavigator mNavigator;
        private string mSelect;
        private ObjectCache mObjectCache;
        private Source mSource;
        private AnnotationCache mAnnotationCache;

        public XPathNavigator Navigator
        {
            get { return mNavigator; }
            set { mNavigator = value; }
        }

        public string Select
        {
            get { return mSelect; }
            set { mSelect = value; }
        }

        public ObjectCache ObjectCache
        {
            get { return mObjectCache; }
            set { mObjectCache = value; }
        }

        /// <summary>
        /// Setting the source builds the annotation cache over its annotations.
        /// </summary>
        public Source Source
        {
            get { return mSource; }
            set
            {
                mSource = value;
                mAnnotationCache = new AnnotationCache();
                if (value != null)
                {
                    mAnnotationCache.Add(value.Annotations, value);
                }
            }
        }

        public AnnotationCache AnnotationCache
        {
            get { return mAnnotationCache; }
        }
    }
}
