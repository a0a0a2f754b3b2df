/*
 * Wraps one string for data binding, either on its own or tied by reflection to a named property
 * of a source object. Setting Text then writes the value back to that property.
 */
namespace Jaltetor.TechWriter.Common
{
    public class StringBinder
	{
        private object mSource;
        private string mText;
        private System.Reflection.PropertyInfo mPropertyInfo;

        public StringBinder()
        {
            mText = string.Empty;
        }

        public StringBinder(string text)
        {
            mText = text != null ? text : string.Empty;
        }

        /// <summary>
        /// member must name a readable public property; if its value is null or not a string, the
        /// starting text is empty.
        /// </summary>
        public StringBinder(object source, string member)
        {
            mSource = source;
            mPropertyInfo = source.GetType().GetProperty(member);
            string val = mPropertyInfo.GetValue(mSource, null) as string;
            mText = val != null ? val : string.Empty;
        }

        public string Text
        {
            get { return mText; }
            set {
                mText = value;
                if (mSource != null)
                {
                    mPropertyInfo.SetValue(mSource, value, null);
                }
            }
        }
    }
}
