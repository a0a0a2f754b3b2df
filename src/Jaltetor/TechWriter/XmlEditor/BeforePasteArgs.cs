namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Summary description for BeforePasteArgs.
	/// </summary>
	public class BeforePasteArgs
	{
		/// <summary>
		/// Stays false unless a handler sets Cancel.
		/// </summary>
		private bool mCancel;

		public BeforePasteArgs()
		{
		}

		public bool Cancel
		{
			get { return mCancel; } 
			set { mCancel = value; }
		}
	}
}
