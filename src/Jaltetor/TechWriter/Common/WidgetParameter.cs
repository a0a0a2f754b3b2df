/*
 * Holds one widget parameter as plain settable properties, with no checks or defaults of its own:
 * the strings start null, and Mode starts as Display, the zero member of LayoutMode.
 */
namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// One f:param of a widget node: a column or setting of the widget.
    /// </summary>
    public class WidgetParameter
    {
        private string mLabel;
        private LayoutMode mMode;
        private string mName;
        private string mValue;
        private string mWidth;

        public string Label
        {
            get { return mLabel; }
            set { mLabel = value; }
        }

        public LayoutMode Mode
        {
            get { return mMode; }
            set { mMode = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        /// <summary>
        /// Kept as a string, so its unit and format are left to the code that reads it.
        /// </summary>
        public string Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }
    }
}
