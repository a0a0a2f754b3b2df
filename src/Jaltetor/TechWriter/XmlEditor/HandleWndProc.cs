using System.Windows.Forms;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Listens to the document window so its keys and clicks reach the editor control: key downs
	/// go through the control's WndProc (shortcuts, and marking the text changed), mouse downs and
	/// double clicks become the control's own events. The document window handles every message
	/// itself as well.
	/// </summary>
	internal class HandleWndProc : NativeWindow
	{
		internal const int WM_KEYDOWN = 0x0100;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int WM_RBUTTONDOWN = 0x0204;

		public XmlEditorControl thecontrol;

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_KEYDOWN:
					thecontrol.InvokeWndProc(ref m);
					break;
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
					int lParam = m.LParam.ToInt32();
					thecontrol.InvokeOnMouseDown(new MouseEventArgs(m.Msg == WM_LBUTTONDOWN ? MouseButtons.Left : MouseButtons.Right,
						1, (short)(lParam & 0xFFFF), (short)(lParam >> 16), 0));
					break;
				case WM_LBUTTONDBLCLK:
					thecontrol.InvokeOnDoubleClick();
					break;
			}
		}
	}
}
