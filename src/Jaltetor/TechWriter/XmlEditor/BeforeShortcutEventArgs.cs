/*
 * Carries the pressed key combination to a handler, which can set Cancel, false by default, to
 * stop the shortcut.
 */
using System.Windows.Forms;

namespace Jaltetor.TechWriter.XmlEditor
{
	public class BeforeShortcutEventArgs
	{
		private bool mCancel;
		private Keys mKey;

		public BeforeShortcutEventArgs(Keys key)
		{
			mKey = key;
		}

		public Keys Key
		{
			get { return mKey; }
		}

		public bool Cancel
		{
			get { return mCancel; }
			set { mCancel = value; }
		}
	}
}
