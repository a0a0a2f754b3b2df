using System;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Summary description for UpdateUIEventArgs.
	/// </summary>
	public class UpdateUIEventArgs : EventArgs
	{
		/// <summary>
		/// Null until a caller assigns CurrentElement. The constructor leaves it unset.
		/// </summary>
		private mshtml.IHTMLElement mCurrentElement;

		
		public UpdateUIEventArgs()
		{
		}

		/// <summary>
		/// This is the current element that we are in
		/// </summary>
		public mshtml.IHTMLElement CurrentElement
		{
			get { return mCurrentElement; }
			set { mCurrentElement = value; }
		}
	}
}
