/*
 * Event data holding the new ready-state string, set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Summary description for ReadyStateChangedEventArgs.
	/// </summary>
	public class ReadyStateChangedEventArgs : EventArgs
	{

		private string mReadyState;

		public ReadyStateChangedEventArgs(string readystateVal)
		{
			mReadyState = readystateVal;
		}

		public string ReadyState
		{
			get { return mReadyState; }
		}

	}
}
