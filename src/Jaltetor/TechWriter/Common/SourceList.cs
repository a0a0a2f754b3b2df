/*
 * Supplies a property grid with a fixed drop-down of source names. The choices come from
 * Settings.Sources of the Content object being edited, and because the values are exclusive, the
 * user can pick only from that list.
 */
using System;
using System.ComponentModel;

namespace Jaltetor.TechWriter.Common {

	public class SourceList : StringConverter {

		// **************************************************
		// Public methods
		// **************************************************

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			if (context == null) {
				throw new ArgumentNullException("context");
			}
			// The edited instance must be a Content; any other type throws InvalidCastException.
			Content content = (Content)context.Instance;

			return new TypeConverter.StandardValuesCollection(content.Settings.Sources);
		}
    
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			return true;
		}
	}
}
