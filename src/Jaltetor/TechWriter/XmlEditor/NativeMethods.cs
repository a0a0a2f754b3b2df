using System;
using System.Windows.Forms;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// The window calls the editor makes. Mono has no user32, so each is answered from Windows
	/// Forms' own state: the focused control, the modifier keys and Control.Focus.
	/// </summary>
	internal static class NativeMethods
	{
		public const int S_OK = 0;

		public const int WM_SETFOCUS = 0x0007;

		/// <summary>
		/// Handle of the control with the keyboard focus in the active form, or zero.
		/// </summary>
		public static IntPtr GetFocus()
		{
			Control control = Form.ActiveForm;
			while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
			{
				control = ((ContainerControl)control).ActiveControl;
			}
			return control != null && control.Focused ? control.Handle : IntPtr.Zero;
		}

		/// <summary>
		/// Only WM_SETFOCUS is acted on: the window's control takes the focus.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			Control control = Control.FromHandle(hWnd);
			if (msg == WM_SETFOCUS && control != null)
			{
				control.Focus();
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Negative while the key is down. Only the modifier keys are known.
		/// </summary>
		public static short GetKeyState(int virtualKey)
		{
			Keys modifier;
			switch ((Keys)virtualKey)
			{
				case Keys.ControlKey:
					modifier = Keys.Control;
					break;
				case Keys.ShiftKey:
					modifier = Keys.Shift;
					break;
				case Keys.Menu:
					modifier = Keys.Alt;
					break;
				default:
					return 0;
			}
			return (Control.ModifierKeys & modifier) == modifier ? (short)-128 : (short)0;
		}
	}
}
