using System;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Raised when the editor's document is missing or not ready for an operation.
	/// </summary>
	public class XmlEditorException : Exception
	{
		public XmlEditorException(string message) : base(message)
		{
		}
	}
}
