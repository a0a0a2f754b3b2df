using System;

namespace Jaltetor.TechWriter.Common {
  
  /// <summary>
  /// A simple key/value pair, the Property entries of a PropertyGroup. The parameterless constructor leaves both values null, which the
  /// two-argument constructor never allows.
  /// </summary>
  public class PropertyItem {

		// **************************************************
		// Member variables
		// **************************************************

		string mKey;
		string mValue;

		// **************************************************
		// Properties
		// **************************************************
		
		public string Key {
			get { return mKey; }
			set { mKey = value; }
		}
		
		public string Value {
			get { return mValue; }
			set { mValue = value; }
		}

		// **************************************************
		// Constructors
		// **************************************************
		
		public PropertyItem() {
    }
    
		/// <summary>
		/// Both arguments are required. An empty string is accepted, but null is rejected.
		/// </summary>
		public PropertyItem(string key, string value) {
			if (key == null) {
				throw new ArgumentNullException("key");
			}
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			mKey = key;
			mValue = value;
		}
	}
}
