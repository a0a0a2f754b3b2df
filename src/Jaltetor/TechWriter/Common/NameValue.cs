using System;

namespace Jaltetor.TechWriter.Common {
  
  /// <summary>
  /// A simple name/value pair. The parameterless constructor leaves both values null, which the
  /// two-argument constructor never allows.
  /// </summary>
  public class NameValue {

		// **************************************************
		// Member variables
		// **************************************************

		string mName;
		string mValue;

		// **************************************************
		// Properties
		// **************************************************
		
		public string Name {
			get { return mName; }
			set { mName = value; }
		}
		
		public string Value {
			get { return mValue; }
			set { mValue = value; }
		}

		// **************************************************
		// Constructors
		// **************************************************
		
		public NameValue() {
    }
    
		/// <summary>
		/// Both arguments are required. An empty string is accepted, but null is rejected.
		/// </summary>
		public NameValue(string name, string value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			mName = name;
			mValue = value;
		}
	}
}
