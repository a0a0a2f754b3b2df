/*
 * Declares the editor control's state, grouped into document hosting, loading and editing options.
 * The class also implements the document's event interface so the control itself can be registered
 * as the event sink.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using mshtml;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// The editor's state. The control receives the document's events (only selection changes are
	/// acted on).
	/// </summary>
	public partial class XmlEditorControl : HTMLDocumentEvents2
	{
		// Document hosting
		private XmlEditorSite site;
		private HTMLDocument m_htmldoc;
		/// <summary>
		/// The connection point, together with the cookie its Advise call returns, is what Unadvise
		/// needs in order to stop the document's events.
		/// </summary>
		private IConnectionPoint icp;
		private int cookie;
		private IntPtr mDocumentHandle;
		/// <summary>
		/// Listens to the document window and forwards its key downs, mouse downs and double clicks
		/// to this control.
		/// </summary>
		private HandleWndProc mNativeDocWindow;
		private NativeWindow mNativeWindow;
		private Timer ActivateTimer;
		private bool bNeedsActivation;
		private bool mCreating;
		private bool mIsWin98;

		// Loading
		private string url;
		private string sDocument;
		private ImageCache mImageCache;
		private string mDocumentTitle;
		private string mReadyState;
		private bool bLoadDocumentWhenReady;
		private int iLoadAttempts;
		private bool mAlwaysLoadAnsi;
		/// <summary>
		/// Chooses whether the document is read back as a string as Unicode or in the current
		/// Windows encoding.
		/// </summary>
		private EncodingType mDocumentEncoding;

		// Editing options
		private bool mDesignMode;
		private XmlComposeSettings mComposeSettings;
		private bool bSetComposeSettingsWhenReady;
		private bool mIsContextMenuEnabled;
		private bool mAllowActivation;
		private bool mLinksNewWindow;
		private bool mEnableActiveContent;
		private string mOptionKeyPath;
		private IHTMLElement mCurrentElement;
	}
}
