using System;
using System.Windows.Forms;
using mshtml;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Hosts the editing engine's document inside the editor control: creates it, shows its window
	/// in the control, keeps the control listening to that window and closes it again.
	/// </summary>
	internal class XmlEditorSite : IHTMLEditDesigner, IDisposable
	{
		private XmlEditorControl mControl;
		private EditDocument mDocument;

		/// <summary>
		/// True once the document's window has the focus and the control listens to it; the
		/// control clears it before loading new content.
		/// </summary>
		internal bool mFullyActive;

		public XmlEditorSite(XmlEditorControl control)
		{
			mControl = control;
		}

		public object Document
		{
			get { return mDocument; }
		}

		/// <summary>
		/// The window that has the document's keyboard input: the focused block, or the document
		/// window itself.
		/// </summary>
		public IntPtr DocumentHandle
		{
			get { return mDocument == null ? IntPtr.Zero : mDocument.WindowHandle; }
		}

		public void CreateDocument()
		{
			mDocument = new EditDocument();
			mDocument.Window.Dock = DockStyle.Fill;
			mDocument.WindowHandleChanged += new EventHandler(Document_WindowHandleChanged);
			mControl.ContextMenuStripChanged += new EventHandler(Control_ContextMenuStripChanged);
		}

		/// <summary>
		/// Shows the document's window in the control; the control's context menu is the one the
		/// document offers.
		/// </summary>
		public void ActivateDocument()
		{
			if (mDocument == null)
			{
				return;
			}
			if (mDocument.Window.Parent != mControl)
			{
				mControl.Controls.Add(mDocument.Window);
			}
			mDocument.Window.ContextMenuStrip = mControl.ContextMenuStrip;
			mControl.setupWndProc();
		}

		/// <summary>
		/// The engine's accelerators (clipboard, undo, select all, delete, tab) are the keys the
		/// focused block handles itself, and it has already had them; nothing is left to do.
		/// </summary>
		public void TranslateAccelerator(MSG msg)
		{
		}

		public void CloseDocument()
		{
			if (mDocument == null)
			{
				return;
			}
			mControl.releaseWndProc();
			mControl.ContextMenuStripChanged -= new EventHandler(Control_ContextMenuStripChanged);
			mControl.Controls.Remove(mDocument.Window);
			mDocument.Close();
			mDocument = null;
			mFullyActive = false;
		}

		public void Dispose()
		{
			CloseDocument();
		}

		private void Document_WindowHandleChanged(object sender, EventArgs e)
		{
			mControl.setupWndProc();
			mFullyActive = true;
		}

		private void Control_ContextMenuStripChanged(object sender, EventArgs e)
		{
			mDocument.Window.ContextMenuStrip = mControl.ContextMenuStrip;
		}
	}
}
