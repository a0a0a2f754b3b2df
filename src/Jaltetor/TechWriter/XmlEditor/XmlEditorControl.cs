/*
 * Hosts an MSHTML document in a Windows Forms control and uses it to edit DocBook XML. ImportXml
 * turns DocBook into HTML with an embedded stylesheet and loads it; ExportXml serializes the
 * edited body, reshapes lists, tables and image references, and runs the reverse stylesheet.
 * initMshtml builds the site and document and registers for property notifications, so that
 * OnChanged can run ReadyStateChangeActions, which finishes deferred loads and setup once the
 * document reports complete. Editing helpers send command ids through execCommand or rewrite the
 * DOM directly, and WndProc filters the keys that reach the document.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

using mshtml;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.XmlEditor
{
  [ComVisible(true)]
public partial class XmlEditorControl : Control , IPropertyNotifySink
	{
    /// <summary>
    /// Compiled once per process by the static constructor and shared by every editor instance;
    /// ImportXml and PasteAndScrub read the import transform, ExportXml reads the export one.
    /// </summary>
    private static XslCompiledTransform mImportXmlTransform;
    private static XslCompiledTransform mExportXmlTransform;

    static XmlEditorControl()
    {
      mImportXmlTransform = LoadTransform("DocBookToHtml.xslt");
      mExportXmlTransform = LoadTransform("HtmlToDocBook.xslt");
    }

    /// <summary>
    /// Loads a stylesheet embedded as a manifest resource whose name is the namespace prefix plus
    /// the file name, so "DocBookToHtml.xslt" is looked up as
    /// "Jaltetor.TechWriter.XmlEditor.DocBookToHtml.xslt".
    /// </summary>
    static XslCompiledTransform LoadTransform(string stylesheet)
    {

      XslCompiledTransform transform = new XslCompiledTransform();
      Assembly asm = Assembly.GetExecutingAssembly();
      Stream stylesheetStream = asm.GetManifestResourceStream("Jaltetor.TechWriter.XmlEditor." + stylesheet);
      // The first argument turns off the XSLT document() function and the second turns on embedded
      // script blocks, so the stylesheets may hold script but cannot pull in other documents.
      XsltSettings xsltSettings = new XsltSettings(false, true);
      transform.Load(new XmlTextReader(stylesheetStream), xsltSettings, null);

      // The stream is only needed while Load reads it, so it is closed before the compiled
      // transform is returned.
      stylesheetStream.Close();
      return transform;

    }

		private System.ComponentModel.Container components;

		/// <summary>
		/// Sets field defaults before InitializeComponent creates ActivateTimer, then forces the
		/// window handle to exist while mCreating is true.
		/// </summary>
		public XmlEditorControl()
		  {
		    cookie = -1;
		    mReadyState = String.Empty;
		    mDocumentEncoding = EncodingType.Unicode;
		    mLinksNewWindow = true;
		    url = String.Empty;
		    sDocument = String.Empty;
		    mIsContextMenuEnabled = true;
		    mAllowActivation = true;
		    mDocumentHandle = IntPtr.Zero;
		    mCreating = true;
		    mEnableActiveContent = true;
		    InitializeComponent();
		    // Goes through the property setter, so the context menu ends up off even though the
		    // field was set to true a few lines earlier.
		    IsContextMenuEnabled = false;
		    
       // first see what OS level we're running
       mIsWin98 = Environment.OSVersion.Platform == PlatformID.Win32Windows;

      // OnHandleCreated fires inside this call but skips initMshtml because mCreating is still
      // true; the document is built later, in OnParentChanged or on a later handle creation.
      CreateControl();
      mCreating = false;
			}

    /// <summary>
    /// These Invoke helpers let code outside the class raise the protected mouse, double-click and
    /// message handlers of this control.
    /// </summary>
    internal void InvokeOnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      this.OnMouseDown(e);
    }

    internal void InvokeOnDoubleClick()
    {
      this.OnDoubleClick(EventArgs.Empty);
    }

    internal void InvokeWndProc(ref Message msg)
    {   
      // Rebuilds the message with this control's own handle, so WndProc treats a message taken
      // from another window as if it had arrived here.
      Message message = Message.Create(this.Handle, msg.Msg, msg.WParam, msg.LParam);
      WndProc(ref message);
    }

		/// <summary>
		/// Runs initMshtml only for handles created after construction, such as a recreated handle;
		/// initMshtml returns at once if a document already exists.
		/// </summary>
		protected override void OnHandleCreated(System.EventArgs e)
		{
		  if (!mCreating) 
		  {
        initMshtml();
		  }
		  base.OnHandleCreated(e);
		}

		/// <summary>
		/// Tears down the document whenever the handle goes away, so a later handle creation builds
		/// a fresh one.
		/// </summary>
		protected override void OnHandleDestroyed(System.EventArgs e) 
		{
		  CleanupControl();
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Returning false means Windows Forms never treats keys as dialog or command keys here;
		/// every keystroke reaches WndProc and the document.
		/// </summary>
		public override bool PreProcessMessage(ref System.Windows.Forms.Message message) 
		{
			return false;
		}

		#region WndProcHandler

		protected override void WndProc(ref System.Windows.Forms.Message m) 
		{
			#region Process Control ChildKeys
			switch (m.Msg) 
			{
        #region Process WM_MOUSEACTIVATE
				// Mouse activation: in design mode the message is swallowed, and at run time focus
				// is pulled to the control unless it, or the document window, already holds it.
				case 0x00000021:
				  if (site != null) 
				  {
				    if (DesignMode)
				    {
				      return;
				    }

            // The handle that had focus goes as the wParam of WM_SETFOCUS, the way Windows reports
            // the window losing focus.
            IntPtr hWndFocus = NativeMethods.GetFocus();
							
            // The document's window handle is read from the site each time and cached in
            // mDocumentHandle, so it stays current after the document is recreated.
            mDocumentHandle = site.DocumentHandle;
            if (!this.Focused & hWndFocus != this.Handle & hWndFocus != mDocumentHandle) 
            {
              NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETFOCUS, (int)hWndFocus, 0);
            }
				  }
				  break;
        #endregion
				  

        #region Process WM_KEYDOWN
				// Key handling order: Tab and Delete go to the site's TranslateAccelerator and
				// then to the base handler; Escape, F1 to F12 or any key while the selection is
				// not editable is swallowed; Ctrl combinations run the shortcuts below; any other
				// key marks the text changed and falls through to the base handler.
				case HandleWndProc.WM_KEYDOWN:
          // Process special keys for shortcuts processing
          Keys key = (Keys)m.WParam.ToInt32();
          
          
          // Process shortcut combinations
          if (key == Keys.Tab || key == Keys.Delete)
          {
            // The Windows Forms message is copied field by field into the MSG struct that
            // TranslateAccelerator takes; the same copy is repeated for each clipboard, undo and
            // find shortcut below.
            MSG msg = new MSG();
            msg.hwnd = m.HWnd;
            msg.message = m.Msg;
            msg.wParam = m.WParam;
            msg.lParam = m.LParam;
            site.TranslateAccelerator(msg);
          }
          
          else if (key == Keys.Escape || key == Keys.F1 || key == Keys.F2 
            || key == Keys.F3 || key == Keys.F4 || key == Keys.F5 
            || key == Keys.F6 || key == Keys.F7 || key == Keys.F8 
            || key == Keys.F9 || key == Keys.F10 || key == Keys.F11 
            || key == Keys.F12 || !IsSelectionEditable())
          {
            return;
          }

          else
          {

            // GetKeyState returns a negative value while a key is held down, so this reads whether
            // Ctrl was down for this keystroke.
            if (NativeMethods.GetKeyState((int) Keys.ControlKey) < 0)
            {
              if (NativeMethods.GetKeyState((int) Keys.ShiftKey) < 0)
              {
                // ctrl-shift-b = bulleted list
                if (key == Keys.B)
                {
                  // Ctrl+Shift+B and Ctrl+Shift+N flip the current list state; the setters only
                  // send the toggling command when the state differs.
                  this.SelectionBullets = !(this.SelectionBullets);
                  return;
                }

                // ctrl-shift-n = numbered list
                if (key == Keys.N)
                {
                  this.SelectionNumbering = !(this.SelectionNumbering);
                  return;
                }
              }
              else
              {
                // ctrl-k = insert link
                if (key == Keys.K)
                {
                  // Ctrl+K and Ctrl+S do no editing themselves; they only raise events for the
                  // host, and are swallowed even when nobody subscribes.
                  if (InsertLinkEvent != null)
                  {
                    InsertLinkEvent(this, new System.EventArgs());
                  }
                  return;
                }

                // ctrl-s = save
                if (key == Keys.S)
                {
                  if (SaveFileEvent != null)
                  {
                    SaveFileEvent(this, new System.EventArgs());
                  }
                  return;
                }

                // Ctrl+M and Ctrl+J indent and outdent, and Ctrl+D clears formatting and links;
                // each helper checks editability itself.
                if (key == Keys.M)
                {
                  Indent();
                  return;
                }

                if (key == Keys.J)
                {
                  Outdent();
                  return;
                }

                if (key == Keys.D)
                {
                  this.ClearSelectionFormatting();
                  return;
                }

                //ctrl-b = bold
                if (key == Keys.B)
                {
                  this.SetSelectionBold();
                  return;
                }

                //ctrl-i = italic
                if (key == Keys.I)
                {
                  this.SetSelectionItalic();
                  return;
                }

                //ctrl-c copy
                if (key == Keys.C)
                {
                  // Ctrl+C, V, X, Y, Z, A, F and P are all handed to the site's
                  // TranslateAccelerator instead of being run here, and each returns so the base
                  // handler never sees them.
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }

                //ctrl-v paste
                if (key == Keys.V)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }

                //ctrl-x cut
                if (key == Keys.X)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }

                //ctrl-y redo
                if (key == Keys.Y)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }

                //ctrl-z undo
                if (key == Keys.Z)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }

                //ctrl-a select all
                if (key == Keys.A)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }

                //ctrl-f find/replace
                if (key == Keys.F)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }
                
                if (key == Keys.P)
                {
                  MSG msg = new MSG();
                  msg.hwnd = m.HWnd;
                  msg.message = m.Msg;
                  msg.wParam = m.WParam;
                  msg.lParam = m.LParam;
                  this.site.TranslateAccelerator(msg);
                  return;
                }
              }
              // Any other Ctrl combination, with or without Shift, is swallowed here and never
              // reaches the base handler.
              return;
            }
            else
            {
              // A plain key in an editable selection marks the nearest annotated element and
              // raises TextChanged before the key goes on to the base handler.
              this.InvokeTextChanged();
            }
          }
				  break;
        #endregion

			}
			#endregion
			base.WndProc(ref m);
		}

		#endregion


    /// <summary>
    /// Builds the document the first time the control gets a parent, once the handle exists; the
    /// Disposing check stops a rebuild while the control is being torn down.
    /// </summary>
    protected override void OnParentChanged(System.EventArgs e) 
		{
      if (site == null && !Disposing) // Mono's Dispose closes the site before leaving the parent
      {
        initMshtml();
      }
      base.OnParentChanged(e);
		}

    protected override void OnVisibleChanged(System.EventArgs e)
    {
      // When the document was created while the control was hidden, activation is postponed until
      // the control becomes visible and then done by the timer tick.
      if (Visible && bNeedsActivation)
      {
        ActivateTimer.Enabled = true;
      }
      base.OnVisibleChanged(e);
    }
    
		/// <summary>
		/// In the designer no document is created, so the client area is painted white to wipe out
		/// rectangles left while dragging.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent) 
		{
      // Only need this in design mode because otherwise the xmleditor is always on top.
      // Get windows forms to call WM_PAINT and clean up the rectangle's dragged around 
      // the form while designing.
      if (this.DesignMode) 
      {
        pevent.Graphics.FillRectangle(System.Drawing.Brushes.White,this.ClientRectangle);
      }

      base.OnPaint (pevent);
		}

    /// <summary>
    /// Subclasses the document's own window through a HandleWndProc, releasing any earlier one
    /// first so two NativeWindow objects never hold the same handle.
    /// </summary>
    internal void setupWndProc()
    {
      if (mNativeDocWindow != null) 
      {
        mNativeDocWindow.ReleaseHandle();
      }
      // thecontrol gives the NativeWindow a way back to this control before it starts getting
      // messages for the document window.
      mNativeDocWindow = new HandleWndProc();
      mNativeDocWindow.thecontrol = this;
      mNativeDocWindow.AssignHandle(site.DocumentHandle);
    }

    /// <summary>
    /// Undoes setupWndProc; calling it twice is harmless because the field is nulled after the
    /// first release.
    /// </summary>
    internal void releaseWndProc()
    {
      if (mNativeDocWindow != null) 
      {
        mNativeDocWindow.ReleaseHandle();
        mNativeDocWindow = null;
      }
    }

    /// <summary>
    /// Creates and wires the MSHTML document: site, activation, design mode, property-notify sink,
    /// initial URL, initial content and default font, in that order.
    /// </summary>
    private void initMshtml()
    {
      if (this.DesignMode) 
      {
        return;
      }

      // isCreated is true while a site with a document exists, so repeated calls from
      // OnParentChanged or OnHandleCreated do not build a second document.
      if (isCreated)
      {
        return;
      }

      if (!this.IsHandleCreated)
      {
        // Reading Handle forces the window to be created, because the site needs a real window to
        // host the document.
        IntPtr h = Handle;
      }
      
      site = new XmlEditorSite(this);
      
      site.CreateDocument();
      
      // A hidden control cannot activate the document now, so the timer does it at the first tick,
      // or again when OnVisibleChanged sees the control become visible.
      if (Visible) 
      {
        site.ActivateDocument();
      } else 
      {
        bNeedsActivation = true;
        ActivateTimer.Enabled = true;
      }

      // The typed document is cached in m_htmldoc, which execCommand, ImportXml and the property
      // helpers all rely on.
      m_htmldoc = (HTMLDocument)site.Document;
      
      if (mDesignMode) 
      {
        m_htmldoc.designMode = "On";
      }

      // Registering as a property-notify sink is what later lets OnChanged see ready-state
      // changes; without it deferred loads never finish.
      SetDocEvents();
      
      // A URL stored earlier by LoadUrl is loaded now; otherwise the document starts on
      // about:blank.
      if (url != String.Empty) 
      {
        LoadUrl(url);
      } else 
      {
        LoadUrl("About:Blank");
      }

      // XML stored by an earlier ImportXml is loaded again; in design mode with nothing stored, an
      // empty DocBook article is loaded so there is something to edit.
      if (sDocument != String.Empty)
      {
        ImportXml(sDocument, mImageCache, mDocumentTitle);
      }
      else if (mDesignMode)
      {
        ImportXml("<d:article xmlns:d='http://docbook.org/ns/docbook'/>", mImageCache, mDocumentTitle);
      }

      // The single & evaluates both sides, so DefaultComposeSettings, and through it
      // mComposeSettings, is always created here.
      if (mDesignMode & DefaultComposeSettings.Enabled) 
      {
        setDefaultFont();
      }
    }


    /// <summary>
    /// The timer interval is 1 ms and ActivateTimer_Tick switches it off at once, so each enabling
    /// gives one prompt activation.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ActivateTimer = new System.Windows.Forms.Timer(this.components);
      // 
      // ActivateTimer
      // 
      this.ActivateTimer.Interval = 1;
      this.ActivateTimer.Tick += new System.EventHandler(this.ActivateTimer_Tick);
      
    }

    /// <summary>
    /// Disposal order: components and timer, the connection-point advice, the COM references on
    /// this object, the site, then the native window.
    /// </summary>
    protected override void Dispose(bool disposing) 
    {
      if (disposing) 
      {
        if (components != null) 
        {
          components.Dispose();
        }
        // cookie is -1 when no connection is advised, so Unadvise is only called for a live
        // connection.
        if (cookie != -1) 
        {
          icp.Unadvise(cookie);
          cookie = -1;
        }

        // GetIDispatchForObject adds a reference; Release returns the remaining count, and the
        // loop keeps releasing until it reaches zero, dropping every reference still held on this
        // control's COM wrapper.
        IntPtr sinkPtr = System.Runtime.InteropServices.Marshal.GetIDispatchForObject(this);
        int SinkCnt = Marshal.Release(sinkPtr);

        while (SinkCnt > 0) 
        {
          SinkCnt = Marshal.Release(sinkPtr);
        }

        if (site != null) 
        {
          site.Dispose();
        }
        
        if (mNativeWindow != null) 
        {
          mNativeWindow.ReleaseHandle();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Closes and disposes the document through the site and clears site and m_htmldoc, so
    /// isCreated becomes false and initMshtml can build a new document.
    /// </summary>
    public void CleanupControl()
    {
      if (isCreated) 
      {
        if (cookie != -1) 
        {
          icp.Unadvise(cookie);
          cookie = -1;
        }
        site.CloseDocument();
        site.Dispose();
        site = null;
        m_htmldoc = null;
      }
    }

    #region Event Handler Hack-A-Rama
    public event HtmlNavigateEventHandler Navigate;
    public event BeforeNavigateEventHandler BeforeNavigate;
    public event ReadyStateChangedHandler ReadyStateChanged;
    public event UpdateUIHandler UpdateUI;
    public event HtmlKeyPressHandler HtmlKeyPress;
    public event HtmlEventHandler HtmlEvent;
    public event BeforeShortcutEventHandler BeforeShortcut;
    public event BeforePasteHandler BeforePaste;
    public event System.EventHandler InsertLinkEvent;
    public event System.EventHandler SaveFileEvent;
    public event SelectionChangedHandler SelectionChanged;

    #endregion

    /// <summary>
    /// Pastes DocBook XML from the clipboard: it rewrites image references, optionally imports
    /// outside images into the cache, converts the XML to HTML with the import transform, and
    /// inserts it either as table rows or as HTML at the selection.
    /// </summary>
    public void PasteAndScrub()
    {
      string xml = XmlClipboard.FromClipboard();

      XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
      nsmgr.AddNamespace("a", "http://www.w3.org/1999/xlink");
      nsmgr.AddNamespace("d", "http://docbook.org/ns/docbook");
      XmlDocument xDoc = new XmlDocument();
      // With no resolver, loading the clipboard XML does not fetch external DTDs or entities.
      xDoc.XmlResolver = null;
      xDoc.LoadXml(xml);
      // The cache folder as a file URI is the prefix that marks images already in this editor's
      // cache.
      string localuri = new Uri(mImageCache.CacheFolder).AbsoluteUri;

      // find all the images that have a fileref that starts with the correct base (this editor instance's imagecache folder)
      XmlNodeList xNdList = xDoc.SelectNodes("//d:imagedata[starts-with(@fileref,'" + localuri + "')]", nsmgr);
      if (xNdList != null && xNdList.Count > 0)
      {
        foreach (XmlNode xNd in xNdList) 
        {
          // Strips a cached image's URI to its bare file name, for example a file URI ending in
          // "pic1.png" becomes "pic1.png".
          string file = new Uri(xNd.Attributes["fileref"].Value).LocalPath; 
          xNd.Attributes["fileref"].Value = System.IO.Path.GetFileName(file);
        }
      }
      
      // find all the images that start with file:// which we might want to import
      xNdList = xDoc.SelectNodes("//d:imagedata[starts-with(@fileref,'file://')]", nsmgr);
      if (xNdList != null && xNdList.Count > 0)
      {
        // Cancel abandons the whole paste, No drops every outside image from the pasted XML, and
        // Yes copies each image into the "Imported Images" group of the cache.
        DialogResult answer = MessageBox.Show("The content you are pasting contains images.  Would you like to import those images into your project?","TechWriter", MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
        if (answer == DialogResult.Cancel)
          return;
        if (answer == DialogResult.No)
        {
          foreach (XmlNode xNd in xNdList) 
          {
            // remove the image entirely
            xNd.ParentNode.RemoveChild(xNd);
          }
        }
        else
        {
          // walk all the images and import them
          foreach (XmlNode xNd in xNdList) 
          {
            string file = new Uri(xNd.Attributes["fileref"].Value).LocalPath; 
            string filename = Path.GetFileName(file);
            Bitmap bitmap = Image.FromFile(file) as Bitmap;
            // A name clash in the group is resolved by a new GUID keeping the extension, for
            // example "chart.png" becomes a GUID followed by ".png".
            if (mImageCache.Contains(filename,"Imported Images"))
            {
              Guid g = Guid.NewGuid();
              filename = g.ToString() + Path.GetExtension(filename);
            }
            // PutImage returns a cache key; the fileref is then set to the Id of the cached file
            // for that key, not to the key itself.
            string key = mImageCache.PutImage(bitmap,filename,"Imported Images");
            bitmap.Dispose();
            xNd.Attributes["fileref"].Value = mImageCache.GetImageFile(key).Id;
          }
        }
      }

      // The rewritten XML is serialized again and read through a fresh reader so the import
      // transform sees the changed filerefs.
      xml = xDoc.InnerXml;
      XmlReaderSettings xRdrSettings = new XmlReaderSettings();      
      XmlReader xRdr = XmlReader.Create(new StringReader(xml), xRdrSettings);
      StringWriter sw = new StringWriter();
      XmlTextWriter xtw = new XmlTextWriter(sw);
      XsltArgumentList xslArgs = new XsltArgumentList();
      // The stylesheet gets the cache folder URI as its imageFolder parameter, the same value
      // ImportXml passes.
      xslArgs.AddParam("imageFolder","",new Uri(mImageCache.CacheFolder).AbsoluteUri);

      mImportXmlTransform.Transform(xRdr,xslArgs,xtw);
      xRdr.Close();
      xtw.Close();

      // Non-breaking space characters in the transform output are written as the &nbsp; entity
      // before the HTML reaches the document.
      string content = sw.ToString().Replace("\x00A0","&nbsp;");
      
      mshtml.IHTMLTxtRange r = Document.selection.createRange() as IHTMLTxtRange;
      // Output that begins with a table row is treated as rows to paste into the table at the
      // caret instead of as ordinary HTML.
      if (content.StartsWith("<tr>"))
      {
        mshtml.IHTMLTableRow r2 = FindCurrentRow() as IHTMLTableRow;
        mshtml.IHTMLTable t1 = FindCurrentTable() as IHTMLTable;
        
        // When the caret is not in a row nothing is pasted, and the method still returns before
        // pasteHTML.
        if (r2 != null)
        {
          XmlDocument xdoc = new XmlDocument();
          // The rows are wrapped in a fragment element because the transform output has several
          // top-level tr elements and LoadXml needs a single root.
          xdoc.LoadXml("<fragment>" + content + "</fragment>");
          XmlNodeList rows = xdoc.SelectNodes("/fragment/tr");
          // First one empty row per pasted row is inserted below the caret row, each time from the
          // same current row.
          foreach (var row in rows)
          {
            this.InsertRowsBelow();
          }
          foreach (XmlNode row in rows)
          {
            // Then r2 steps to the row after the previous one and each pasted cell's markup goes
            // into the cell at the same index; for example three pasted rows fill the three rows
            // right below the caret.
            r2 = t1.rows.item(r2.rowIndex+1,r2.rowIndex+1) as IHTMLTableRow;
            XmlNodeList columns = row.SelectNodes("td");
            for (int ix =0;ix < columns.Count;ix++)
            {
              // Pasted cells beyond the target row's cell count are dropped.
              if (ix < r2.cells.length)
              {
                IHTMLElement c = r2.cells.item(ix,ix) as IHTMLElement;
                c.innerHTML = columns[ix].InnerXml;  
              }
            }
          }
        }
        return;
      }
      
      // For ordinary content the HTML replaces the current text selection.
      r.pasteHTML(content);
    }
    
    /// <summary>
    /// Walks up from the active element to the nearest ancestor that carries an a-type attribute
    /// (getAttribute gives DBNull when it is absent), gives it the class "bind-editable-annotated",
    /// then raises TextChanged.
    /// </summary>
    public void InvokeTextChanged()
    {
      mshtml.IHTMLElement el = this.Document.activeElement;
      while (el != null && el.getAttribute("a-type",0) == System.DBNull.Value)
      {
        el = el.parentElement;
      }
      if (el != null) el.className = "bind-editable-annotated";
      EventArgs e = new EventArgs();
      this.OnTextChanged(e);
    }
    
    /// <summary>
    /// The Invoke and On methods below raise the matching events only when a handler is attached,
    /// so calling them with no subscribers does nothing.
    /// </summary>
    public void InvokeUpdateUI(IHTMLElement el)
    {
      if (UpdateUI != null)
      {
        UpdateUIEventArgs ev = new UpdateUIEventArgs();
        ev.CurrentElement = el;
        UpdateUI(this,ev);
      }
    }
    
    public void InvokeSelectionChanged(string elementName)
    {
      if (SelectionChanged != null)
      {
        SelectionChangedEventArgs ev = new SelectionChangedEventArgs();
        ev.ElementName = elementName;
        SelectionChanged(this,ev);
      }
    }
    
  	public void InvokeReadyStateChanged(string newReadyState)
    {
      if (ReadyStateChanged != null)
      {
        ReadyStateChangedEventArgs ev = new ReadyStateChangedEventArgs(newReadyState);
        ReadyStateChanged(this,ev);
      }
    }

    public void InvokeHtmlKeyPress(ref mshtml.IHTMLEventObj eventObj)
    {
      if (HtmlKeyPress != null)
      {
        HtmlKeyPressEventArgs ev = new HtmlKeyPressEventArgs(ref eventObj);
        HtmlKeyPress(this,ev);
      }
    }

    /// <summary>
    /// DISPID 0 is the default member of a COM-visible object, so a COM caller that invokes this
    /// control itself runs this method.
    /// </summary>
    [DispId(0)]
    public void InvokeHtmlEvent()
    {
      if (HtmlEvent != null)
      {
        // The event details are read from the document window's current event object at the moment
        // of the call.
        IHTMLEventObj e = ((IHTMLDocument2)m_htmldoc).parentWindow.@event;
        HtmlEventArgs ev = new HtmlEventArgs(e);
        HtmlEvent(this,ev);
      }
    }
    
    public void InvokeNavigate(string target)
    {
      if (Navigate != null) 
      {
        Navigate(this,new HtmlNavigateEventArgs(target));
      }
    }

    public void OnBeforeShortcut(BeforeShortcutEventArgs e)
    {
      if (BeforeShortcut != null)
      {
        BeforeShortcut(this,e);
      }
    }

    public void OnBeforeNavigate (BeforeNavigateEventArgs e)
    {
      if (BeforeNavigate != null) 
      {
        BeforeNavigate(this,e);
      }
    }
    
    public void OnBeforePaste(BeforePasteArgs e)
    {
      if (BeforePaste != null)
      {
        BeforePaste(this,e);
      }
    }
    
    /// <summary>
    /// Runs on every ready-state notification; only the step to "complete" does deferred work, but
    /// ReadyStateChanged is raised for every state.
    /// </summary>
    private void ReadyStateChangeActions()
    {
      
      if (m_htmldoc == null)
      {
        return;
      }
      // The state is cached in mReadyState so OnChanged can tell whether an unspecified property
      // change altered it.
      mReadyState = m_htmldoc.readyState;
      if (mReadyState == "complete")
      {
        // A deferred ImportXml is completed by calling it with an empty string, which tells
        // ImportXml to reuse the stored document, image cache and title.
        if (bLoadDocumentWhenReady)
        {
          ImportXml(String.Empty,mImageCache,mDocumentTitle);
        }
        else if (this.IsDesignMode)
        {
          // The edit designer is only attached when no deferred load is pending; a pending load
          // takes this branch's place.
          SetEditDesigner();
        }
        if (bSetComposeSettingsWhenReady)
        {
          this.setDefaultFont();
        }
        // The HTMLDocumentEvents2 connection is made once the document is complete.
        SetHTMLEvents();
      }

      InvokeReadyStateChanged(mReadyState);
    }

    /// <summary>
    /// Puts the document in design mode and registers the site as an edit designer with the
    /// document's edit services, reached through IServiceProvider.QueryService.
    /// </summary>
    public void SetEditDesigner()
    {
      m_htmldoc.designMode = "On";

      IServiceProvider serviceProvider = (IServiceProvider)m_htmldoc;
      Guid SID_EditServices = new Guid("3050f663-98b5-11cf-bb82-00aa00bdce0b");
      Guid SID_EditHost = new Guid(0x3050F7F9, 0x98B5, 0x11CF, 0xBB, 0x82,0x00, 0xAA, 0x00, 0xBD, 0xCE, 0x0B);

      IntPtr editServicesPointer = IntPtr.Zero;
      IHTMLEditDesigner editDesigner = (IHTMLEditDesigner)site;
      
      if (serviceProvider != null)
      {
        
        serviceProvider.QueryService(ref SID_EditHost, ref SID_EditServices, out editServicesPointer);
        
        IHTMLEditServices editServices;
        editServices = (IHTMLEditServices)Marshal.GetObjectForIUnknown(editServicesPointer);
        
        editServices.AddDesigner(editDesigner);
        // QueryService handed out a referenced pointer, so it is released once the runtime wrapper
        // has been made from it.
        Marshal.Release(editServicesPointer);
        
      }
      
    }

    private void SetDocEvents()
		{
			// attach event handlers for onpropchange and readystatechange event notifications
			SetPropertyNotifyEvent();
		}

    /// <summary>
    /// Connects this control to the document's property-notify connection point and keeps the point
    /// and cookie in icp and cookie, which CleanupControl and Dispose use to Unadvise.
    /// </summary>
    private void SetPropertyNotifyEvent()
    {
      if (m_htmldoc != null)
      {
        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer container;
        Guid guid;
        container = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_htmldoc;
        guid = new Guid("{9BFBBC02-EFF1-101A-84ED-00AA00341D07}"); // IPropertyNotifySink
        container.FindConnectionPoint(ref guid, out icp);
        icp.Advise(this,out cookie);
      }
    }
    
    /// <summary>
    /// Advises the document's HTMLDocumentEvents2 connection point, storing into the same icp and
    /// cookie fields used by SetPropertyNotifyEvent.
    /// </summary>
    private void SetHTMLEvents()
		{
		  if (m_htmldoc != null)
		  {
		    System.Runtime.InteropServices.ComTypes.IConnectionPointContainer container;
		    Guid guid;
		    container = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)m_htmldoc;
		    guid = typeof( HTMLDocumentEvents2 ).GUID;
		    container.FindConnectionPoint(ref guid , out icp );
		    icp.Advise(this,out cookie);
		  }
		}

    /// <summary>
    /// Sends a numeric command to the document through IOleCommandTarget.Exec; returns false
    /// without sending when there is no document or when checkReadystate is set and the document is
    /// not complete, and true only when Exec returns S_OK.
    /// </summary>
    private bool execCommand(int iCommand, object argument, bool bPromptUser, bool checkReadystate)
    {
      object pvaIn;
      object[] pvaOut;
      
      if (m_htmldoc == null)
      {
        return false;
      }
      // Check the ready state first before we try to do anything to the document
      if (checkReadystate && this.ReadyState != "complete")
      {
        return false;
      }
      IOleCommandTarget commandTarget;
      // Get an instance of the IOleCommandTarget Interface
      commandTarget = (IOleCommandTarget)m_htmldoc;
      if (commandTarget == null)
      {
        throw new Jaltetor.TechWriter.XmlEditor.XmlEditorException("Cannot get COM command target");
      }
      
      Guid guidCmdGroup;
      guidCmdGroup = new Guid("DE4BA900-59CA-11CF-9592-444553540000");
	  
      int intCmdExecOpt;
	  
      // See if we're supposed to prompt user before performing the command
      if (bPromptUser)
      {
        // Execution option 1 is passed when the user is to be prompted and 2 otherwise.
        intCmdExecOpt = 1;
	  }
      else
      {
        intCmdExecOpt = 2;
      }
	  
      pvaIn = argument;
      pvaOut = null;

      // Invoke the command
      int hr;
      // The single argument is wrapped in a one-element array and no output array is requested.
      hr = commandTarget.Exec(ref guidCmdGroup, iCommand, intCmdExecOpt, new object[]{pvaIn}, pvaOut);
      return hr == NativeMethods.S_OK;
    }

    /// <summary>
    /// Asks QueryStatus about one command and turns its flags into a CommandStatus, checking the
    /// 0x4 bit first, then 0x2, then 0x1.
    /// </summary>
    private CommandStatus GetCommandInfo(int command)
    {
      //the next few lines are setup
      IOleCommandTarget commandTarget;

      commandTarget = (IOleCommandTarget) m_htmldoc;
      if (commandTarget == null)
      {
        throw new XmlEditorException("Cannot get COM command target");
      }
      Guid guidCmdGroup = new Guid("DE4BA900-59CA-11CF-9592-444553540000");
      OLECMD rgCmds = new OLECMD();
      rgCmds.cmdID = command;
      int hr = commandTarget.QueryStatus(ref guidCmdGroup, 1, rgCmds, 0);

      if (hr == NativeMethods.S_OK)
      {
        // For example flags 0x7 give EnabledAndToggledOn, 0x3 give Enabled, 0x1 give Disabled and
        // 0 give Unsupported; a failed QueryStatus gives Unknown.
        if ((rgCmds.cmdf & 0x0004) == 0x0004)
        {
          // The command is supported, can be invoked on the target and is toggled on
          return CommandStatus.EnabledAndToggledOn;
        }
        else if ((rgCmds.cmdf & 0x0002) == 0x0002)
        {
          // The command is supported and can be invoked on the target
          return CommandStatus.Enabled;
        }
        else if ((rgCmds.cmdf & 0x0001) == 0x0001)
        {
          // The command is supported but can not be invoked on the target
          return CommandStatus.Disabled;
        }

        return CommandStatus.Unsupported;
      }

      return CommandStatus.Unknown;
    }

    /// <summary>
    /// Enabled and EnabledAndToggledOn both count as enabled; every other status, Unknown included,
    /// counts as not enabled.
    /// </summary>
    private bool isCommandEnabled(int command)
    {
      CommandStatus result = GetCommandInfo(command);

      if (result == CommandStatus.Enabled | result == CommandStatus.EnabledAndToggledOn)
      {
        return true;
      }
      else
      {
        return false;
      }
    }
    
    private bool isCreated
    {
      get 
      {
        return site != null && site.Document != null;
      }
    }
    
    /// <summary>
    /// Fires once: the timer switches itself off first, then activates the document if a site still
    /// exists.
    /// </summary>
    private void ActivateTimer_Tick(object sender, System.EventArgs e)
    {
      ActivateTimer.Enabled = false;
      if (site != null) 
      {
        site.ActivateDocument();
      }
    }
    
    /// <summary>
    /// Handles a shortcut key after letting BeforeShortcut subscribers cancel it through the event
    /// args.
    /// </summary>
    private void doShortCut(Keys Key)
    {

      BeforeShortcutEventArgs args = new BeforeShortcutEventArgs(Key);
      OnBeforeShortcut(args);
      if (args.Cancel)
      { return; }

      
      // The first switch covers commands that do not change text; the second covers editing
      // commands and raises TextChanged after each.
      switch (Key)
      {
        //ctrl-a ' select all
        case Keys.A:
          this.SelectAll();
          break;

        //ctrl-c ' copy
        case Keys.C:
          this.Copy();
          break;

        //ctrl-p ' print
        case Keys.P:
          this.Print(false);
          break;

        //ctrl-f ' find
        case Keys.F:
          this.ShowFindDialog();
          break;
          

          //ctrl-b ' bold
        case Keys.B:
          break;
      }

      switch (Key)
      {
        //ctrl-[
        case Keys.OemOpenBrackets:
          ((DispHTMLDocument)this.Document).execCommand("Outdent",false,null);
          this.InvokeTextChanged();
          break;

        //ctrl-]
        case Keys.OemCloseBrackets:
          ((DispHTMLDocument)this.Document).execCommand("Indent",false,null);
          this.InvokeTextChanged();
          break;
         
        //ctrl-b
        case Keys.B:
          this.SetSelectionBold();
          this.InvokeTextChanged();
          break;

        //ctrl-i
        case Keys.I:
          this.SetSelectionItalic();
          this.InvokeTextChanged();
          break;

        //ctrl-v
        case Keys.V:
          this.Paste();
          this.InvokeTextChanged();
          break;

        //ctrl-x
        case Keys.X:
          this.Cut();
          this.InvokeTextChanged();
          break;

        //ctrl-del
        case Keys.Delete:
          this.DeleteSelection();
          this.InvokeTextChanged();
          break;

        //ctrl-y
        case Keys.Y:
          this.Redo();
          this.InvokeTextChanged();
          break;

        //ctrl-z
        case Keys.Z:
          this.Undo();
          this.InvokeTextChanged();
          break;
      }
    }

    /// <summary>
    /// Packs a color as red + green*256 + blue*65536, for example red 255, green 128, blue 0 gives
    /// 255 + 32768 = 33023.
    /// </summary>
    private static uint GetCsColor(Color col)
    {
      return (uint)(col.R + col.G*256 + col.B*256*256);
    }
    
    /// <summary>
    /// Applies the compose settings' font to the document; it returns false outside design mode,
    /// and while the document is still loading it sets bSetComposeSettingsWhenReady so
    /// ReadyStateChangeActions retries on completion.
    /// </summary>
    internal bool setDefaultFont()
    {
      if (!mDesignMode)
      {
        return false;
      }
      
      if (m_htmldoc.readyState != "complete")
      {
        bSetComposeSettingsWhenReady = true;
        return false;
      }

      bSetComposeSettingsWhenReady = false;

      string sFont = mComposeSettings.CommandString;

      // Both commands skip prompting and the ready-state check; && means the second, which carries
      // the compose settings' command string, only runs when the first returned S_OK.
      return execCommand(2316,true,false,false) && execCommand(2318,sFont,false,false);
    }

    /// <summary>
    /// Rebuilds the document from scratch; CleanupControl clears the site first, so initMshtml does
    /// not return early.
    /// </summary>
    public void ReloadMshtml() 
    {
      CleanupControl();
      initMshtml();
    }

    /// <summary>
    /// Loads DocBook XML into the editor; the document, image cache and title are kept in fields so
    /// a reload or a deferred load can reuse them.
    /// </summary>
    public void ImportXml(string documentVal, ImageCache imageCache, string documentTitle)
    {
      // A non-empty document, or a call while no load is pending, replaces the stored arguments;
      // an empty call while a load is pending is the retry from ReadyStateChangeActions, which
      // keeps them and counts one attempt.
      if (documentVal != String.Empty || !this.bLoadDocumentWhenReady)
      {
        this.sDocument = documentVal;
        this.mImageCache = imageCache;
        this.mDocumentTitle = documentTitle;
        this.bLoadDocumentWhenReady = false;
      }
      else 
      {
        this.bLoadDocumentWhenReady = false;
        this.iLoadAttempts++;
      }
      // Throws when the site or document does not exist yet; callers must wait for initMshtml.
      if (!isCreated)
      {
        throw new XmlEditorException("Document not created");
      }
      
      // A document neither complete nor interactive defers the load: with fewer than two attempts
      // counted the load waits for the ready state, otherwise it throws.
      if (m_htmldoc.readyState.ToLower() != "complete" & m_htmldoc.readyState.ToLower() != "interactive")
      {
        if (this.iLoadAttempts < 2)
        {
          this.bLoadDocumentWhenReady = true;
          return;
        } 
        else 
        {
          throw new XmlEditorException("Document not ready");
        }
      }
      // mFullyActive is cleared on the site before new content loads; LoadUrl does the same.
      site.mFullyActive = false;

      XmlDocument xmlDoc = new XmlDocument();
      // Whitespace is kept so text nodes in the DocBook reach the stylesheet as written.
      xmlDoc.PreserveWhitespace = true;    
      xmlDoc.LoadXml(this.sDocument);
      
      // find all the images, check their file name and set them properly if we have it
      XmlNodeList xNdLst = xmlDoc.SelectNodes("//*[local-name() = 'imagedata']");
      // Every imagedata element, in any namespace, is checked against the cache by its fileref.
      foreach (XmlNode xND in xNdLst)
      {
        XmlNode attrib = xND.Attributes.GetNamedItem("fileref");
        ImageFile iFile = imageCache.GetImageFile(attrib.Value);
        if (iFile != null)
        {
          // A known image has its fileref replaced with the cached file's Id.
          attrib.Value = imageCache.GetImageFile(attrib.Value).Id;
        } 
        else
        {
          // this is a dead images, mark it for removal
          // remove the graphic, the informaltable and the para
          if (xND.ParentNode != null && xND.ParentNode.ParentNode != null && xND.ParentNode.ParentNode.ParentNode != null) 
          {
            xND.ParentNode.ParentNode.ParentNode.RemoveChild(xND.ParentNode.ParentNode);
          }
        }
      }


      // The adjusted XML is serialized again and read back so the transform sees the changed
      // filerefs and removed images.
      XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(xmlDoc.OuterXml));

      MemoryStream outStream = new MemoryStream();
		
      XsltArgumentList xslArgs = new XsltArgumentList();
      // imageFolder lets the stylesheet build image URLs under the cache folder, and documentTitle
      // passes the title through.
      xslArgs.AddParam("imageFolder","",new Uri(imageCache.CacheFolder).AbsoluteUri);
      xslArgs.AddParam("documentTitle","",documentTitle);

      
      mImportXmlTransform.Transform(xmlReader, xslArgs, outStream);

      outStream.Seek(0,SeekOrigin.Begin);
      TextReader tr = new StreamReader(outStream);
      
      // Non-breaking space characters in the generated HTML are written as the &nbsp; entity
      // before loading.
      string html = tr.ReadToEnd().Replace("\x00A0","&nbsp;");
      tr.Close();
      
      outStream.Close();
      
      // The HTML is loaded into the live document, and mAlwaysLoadAnsi controls how that loader
      // treats the string.
      XmlUtility.LoadDocument(ref m_htmldoc, html, mAlwaysLoadAnsi, false);
      
      // A successful load resets the attempt count so the next deferred load starts at zero again.
      this.iLoadAttempts = 0;

    }
    
		public void LoadUrl(string url)
		{
			// The URL is stored before the creation check so initMshtml can load it later when the
			// document does not exist yet.
			this.url = url;
			if (!isCreated) 
			{
				return;
			}
			site.mFullyActive = false;
			XmlUtility.LoadUrl(ref m_htmldoc, url, false);
		}

    /// <summary>
    /// Converts the edited document back to DocBook; returns null when no document exists.
    /// </summary>
    public string ExportXml(ImageCache imageCache)
    {
      if (!isCreated)
      {
        return null;
      }
      HTMLDocument doc;
      doc = Document;
      if (doc == null)
      {
        return null;
      }
	  
      IHTMLDOMNode rootNode;
      rootNode = (IHTMLDOMNode) m_htmldoc.body;
      StringWriter sw = new StringWriter();
      XmlDocument xDoc = new System.Xml.XmlDocument();
      XmlTextWriter xtw = new XmlTextWriter(sw);
      // The body is written out as XML so it can be reshaped with XmlDocument before the export
      // transform.
      HtmlUtility.WriteHtml(rootNode,xtw);
      xDoc.PreserveWhitespace = true;
      xDoc.LoadXml(sw.ToString());
      
      // Flattens nested list items: nested li children become siblings after their parent li, and
      // non-li nodes that follow an li are moved inside it.
      XmlNodeList xNdLst = xDoc.SelectNodes("//li");
      foreach (XmlNode xNd in xNdLst)
      {
        // The last nested item is lifted each pass, so the lifted items keep their order.
        for (XmlNode cNd = xNd.SelectSingleNode("li[last()]"); cNd != null; cNd = xNd.SelectSingleNode("li[last()]"))
        {
          xNd.RemoveChild(cNd);
          xNd.ParentNode.InsertAfter(cNd,xNd);
        }
        while (xNd.NextSibling != null && xNd.NextSibling.LocalName != "li")
        {
          XmlNode remNd = xNd.NextSibling;
          xNd.ParentNode.RemoveChild(remNd);
          xNd.AppendChild(remNd);
        }
      }

      // Tables inside a paragraph are moved out to sit right before the nearest paragraph ancestor
      // that has a parent.
      xNdLst = xDoc.SelectNodes("//table[ancestor::p]");
      foreach (XmlNode xNd in xNdLst)
      {
        XmlNode pNd = xNd.ParentNode;
        while (pNd != null)
        {
          if (pNd.LocalName == "p" && pNd.ParentNode != null)
          {
            xNd.ParentNode.RemoveChild(xNd);
            pNd.ParentNode.InsertBefore(xNd,pNd);
            break;
          }
          pNd = pNd.ParentNode;
        }
      }


      // find all the images and replace the Uri with the image key
      xNdLst = xDoc.SelectNodes("//img");
      // Each img src is reduced to its file name and, when the cache knows that Id, replaced with
      // the image's cache key.
      foreach (XmlNode xND in xNdLst)
      {
        XmlNode attrib = xND.Attributes.GetNamedItem("src");
        string file = System.IO.Path.GetFileName(new Uri(attrib.Value).LocalPath); 
        ImageFile iFile = imageCache.GetImageFileById(file);
        if (iFile != null)
        {
          attrib.Value = iFile.Key;
        }
      }
      StringReader sr = new System.IO.StringReader(xDoc.OuterXml);
      XmlTextReader xtr = new XmlTextReader(sr);

      sw = new StringWriter();
      xtw = new XmlTextWriter(sw);
		
      XsltArgumentList xslArgs = new XsltArgumentList();
      xslArgs.AddParam("imageFolder","",new Uri(imageCache.CacheFolder).AbsoluteUri);

      // The export transform writes DocBook into the StringWriter, and imageFolder gives it the
      // same cache folder URI that import used.
      mExportXmlTransform.Transform(xtr, xslArgs, xtw);
      
      xtw.Close();
      sw.Close();
      xtr.Close();
      sr.Close();

      // The text is read after the writers are closed; ToString on a closed StringWriter still
      // returns what was written.
      return sw.ToString();
      
    }
    
    #region XmlEditorControl Methods
    /// <summary>
    /// The currently selected element.
    /// </summary>
    [Browsable(false)]
    public IHTMLElement CurrentElement
    {
      get {return mCurrentElement;}
    }

    /// <summary>
    /// Created on first read, so mComposeSettings is non-null after anything has read this
    /// property.
    /// </summary>
    [Description("Sets the initial font used by the editor. Disabled by default as it inserts a FONT tag."), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), TypeConverter(typeof(ExpandableObjectConverter))]
    public XmlComposeSettings DefaultComposeSettings
    {
      get 
      {
        if (mComposeSettings == null) 
        {
          mComposeSettings = new XmlComposeSettings(this);
        }
        return mComposeSettings;
      }
    }
    
    [Description("Encoding to use when getting the string value of the HTML document"), DefaultValue(false)]
    public EncodingType DocumentEncoding
    {
      get {return mDocumentEncoding;}
      set {mDocumentEncoding = value;}
    }



    [Description("Turn off auto-detection of string type in LoadDocument and always treat it as an Ansi string."), DefaultValue(false)]
    public bool IsAnsiStreamAlwaysUsed
    {
      get {return mAlwaysLoadAnsi;}
      set {mAlwaysLoadAnsi = value;}
    }
    
    [Description("Is the control in edit mode so that users can edit the contents."), DefaultValue(false)]
    public bool IsDesignMode
    {
      get {return mDesignMode;}
      set
      {
        // Turning design mode on with a live document also applies the default font when enabled
        // and replaces the content with an empty DocBook article.
        if (value) 
        {
          mDesignMode = true;
          if (m_htmldoc != null) 
          {
            m_htmldoc.designMode = "On";
            if (mComposeSettings.Enabled) 
            {
              this.setDefaultFont();
            }
            ImportXml("<d:article xmlns:d='http://docbook.org/ns/docbook'/>", mImageCache, mDocumentTitle);
          }
        } 
        else 
        {
          // Turning it off only switches the document's design mode and keeps the content.
          mDesignMode = false;
          if (m_htmldoc != null) 
          {
            m_htmldoc.designMode = "Off";
          }
        }
      }
    }
    
    [Description("Gets/Sets if the context menu on right clicks will be displayed."), DefaultValue(false)]
    public bool IsContextMenuEnabled
    {
      get {return mIsContextMenuEnabled;}
      set {mIsContextMenuEnabled = value;}
    }
    
    [Description("Gets/Sets if the control can receive the focus."), DefaultValue(true)]
    public bool IsActivationEnabled
    {
      get {return mAllowActivation;}
      set {mAllowActivation = value;}
    }
    
    [Description("Gets/Sets where the control stores preferences in the registry."), DefaultValue(null)]
    public string OptionKeyPath
    {
      get {return mOptionKeyPath;}
      set {mOptionKeyPath = value;}
    }
    
    [Description("Gets/Sets if scripts, Java etc is enabled"), DefaultValue(true)]
    public bool IsActiveContentEnabled
    {
      get {return mEnableActiveContent;}
      set {mEnableActiveContent = value;}
    }
    /// <summary>
    /// Returns the site's current document, or null before initMshtml and after CleanupControl.
    /// </summary>
    [Browsable(false)]
    public mshtml.HTMLDocument Document
    {
      get 
      {
        if (site == null) 
        {
          return null;
        }
        if (site.Document != null) 
        {
          return (mshtml.HTMLDocument)site.Document;
        }
        return null;
      }
    }
    
    [Description("Gets/Sets if links that are clicked on in the editor will be opened in the editor or launch your default browser."), DefaultValue(true)]
    public bool OpenLinksInNewWindow
    {
      get {return mLinksNewWindow;}
      set {mLinksNewWindow = value;}
    }
    
    /// <summary>
    /// The style sheet is only added when the document is complete; calls made earlier do nothing.
    /// </summary>
    public void setStyleSheet(string sFileName)
    {
      if (m_htmldoc == null) 
      {
        return;
      }
      if (m_htmldoc.readyState.ToLower() == "complete") 
      {
        ((DispHTMLDocument)m_htmldoc).createStyleSheet(sFileName,0);
      }
      
    }
    
    /// <summary>
    /// Lower-cased ready state, or an empty string without a document; execCommand compares it with
    /// "complete".
    /// </summary>
    [Description("Gets ReadyState state of the control, eg loading, complete, etc"), Browsable(false)]
    public string ReadyState
    {
      get {
        if (m_htmldoc == null) 
        {
          return String.Empty;
        }
        return m_htmldoc.readyState.ToLower();
      }
    }

    #endregion 
    #region XmlEditorControl proxy methods
    /// <summary>
    /// Finds the nearest ancestor of the active element that has an a-type attribute and sets that
    /// attribute to "reset"; nothing changes when no ancestor has one.
    /// </summary>
    public void Reset() 
    {
  	   IHTMLElement tel = this.Document.activeElement;
      while (tel != null && tel.getAttribute("a-type",0) == System.DBNull.Value)
      {
        tel = tel.parentElement;
      }
      if (tel != null) 
      {
        tel.setAttribute("a-type","reset",0);
      }
      
    }
    
    /// <summary>
    /// Copy, Paste and Cut send the keystrokes with SendKeys, so they act on whichever window has
    /// keyboard focus and pass through WndProc's Ctrl handling.
    /// </summary>
    public bool Copy()
    {
      SendKeys.SendWait("^c");
      return true;
    }

    /// <summary>
    /// Paste and Cut only send keys when the selection is editable, and then raise TextChanged.
    /// </summary>
    public bool Paste()
    {
      if (IsSelectionEditable())
      {
        SendKeys.SendWait("^v");
        this.InvokeTextChanged();
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// The numeric commands below all go through execCommand with the ready-state check, so they
    /// return false until the document is complete.
    /// </summary>
    public bool SaveAs(string DefaultPath)
    {
      return execCommand( 71,DefaultPath,true,true);
    }

    public bool Undo()
    {
      return execCommand( 43,null ,false,true);
    }
    
    public bool Redo()
    {
      return execCommand( 29,null,false,true);
    }

    public bool Cut()
    {
      if (IsSelectionEditable())
      {
        SendKeys.SendWait("^x");
        this.InvokeTextChanged();
        return true;
      }
      else
      {
        return false;
      }
    }
    
    /// <summary>
    /// Walks up from the active element while contentEditable reads "inherit"; the first element
    /// with any other value gives true, and reaching the top gives false.
    /// </summary>
    public bool IsSelectionEditable()
    {
      if (this.Document == null)
      {
        return false;
      }
      mshtml.IHTMLElement el = this.Document.activeElement;
      while (el != null && el.getAttribute("contentEditable",0) as string == "inherit")
      {
        el = el.parentElement;
      }
      
      if (el != null)
      {
        return true;
      }
      else
      {
        return false;
      }
    }
    #region SelectionProperties
    
    /// <summary>
    /// Shows the table dialog with the current column percentages and writes back the edited widths
    /// only when the user presses OK.
    /// </summary>
    public void TableProperties()
    {
      if (this.IsInsideTable())
      {
        mshtml.IHTMLTable table = FindCurrentTable() as IHTMLTable;
        List<int> columns = GetColumns(table);
        TablePropertiesDialog dlg = new TablePropertiesDialog(columns);
        DialogResult Result = dlg.ShowDialog();

        if (Result == DialogResult.OK)
        {
          SetColumns(table,dlg.GetColumns());
        }

        

      }
    }

    /// <summary>
    /// Strips a two-letter unit and parses the rest with the current culture, for example "150px"
    /// gives 150 and "2.5in" gives 2.5; a value with no known unit, such as "auto", gives
    /// defaultValue.
    /// </summary>
    private double GetValueOfMeasure(string measure, int defaultValue)
    {
      // px, pt, in, cm
      if (measure.EndsWith("px"))
      {
        return Convert.ToDouble(measure.Substring(0,measure.Length-2));
      }
      else if (measure.EndsWith("in"))
      {
        return Convert.ToDouble(measure.Substring(0,measure.Length-2));
      }
      else if (measure.EndsWith("cm"))
      {
        return Convert.ToDouble(measure.Substring(0,measure.Length-2));
      }
      else if (measure.EndsWith("pt"))
      {
        return Convert.ToDouble(measure.Substring(0,measure.Length-2));
      }
      else
      {
        return Convert.ToDouble(defaultValue);
      }
      
    }
    
    /// <summary>
    /// Returns the unit suffix matching GetValueOfMeasure, for example "150px" gives "px" and
    /// "auto" gives defaultUnits.
    /// </summary>
    private string GetUnitsOfMeasure(string measure, string defaultUnits)
    {
      // px, pt, in, cm
      if (measure.EndsWith("px"))
      {
        return "px";
      }
      else if (measure.EndsWith("in"))
      {
        return "in";
      }
      else if (measure.EndsWith("cm"))
      {
        return "cm";
      }
      else if (measure.EndsWith("pt"))
      {
        return "pt";
      }
      else
      {
        return defaultUnits;
      }
      
    }
    /// <summary>
    /// Edits a selected image's description, size and alignment through ImagePropertiesDialog; size
    /// and alignment are only filled in when the image is found in the cache.
    /// </summary>
    public void ImageProperties(ImageCache imageCache)
    {
      if (IsImageSelected())
      {
        mshtml.IHTMLImgElement element = FindCurrentImage() as IHTMLImgElement;
        ImagePropertiesDialog dlg = new ImagePropertiesDialog();

        // The cache is searched by the file name of the image src, the same Id form ExportXml
        // uses.
        string filename = System.IO.Path.GetFileName(element.src);
        ImageFile imgFile = imageCache.GetImageFileById(filename);
        if (imgFile != null)
        {
          dlg.OriginalHeight = imgFile.Height;
          dlg.OriginalWidth = imgFile.Width;

          dlg.Align = (element as IHTMLElement2).currentStyle.textAlign;
          string height = (element as IHTMLElement2).currentStyle.height as string;
          string width = (element as IHTMLElement2).currentStyle.width as string;
          
          dlg.ScaledHeight = GetValueOfMeasure(height,imgFile.Height);
          dlg.HeightUnits = GetUnitsOfMeasure(height,"px");
          dlg.ScaledWidth = GetValueOfMeasure(width,imgFile.Width);
          dlg.WidthUnits = GetUnitsOfMeasure(width,"px");

          // The ratio is locked when displayed and original height-to-width ratios agree within
          // 0.001, for example 100 by 200 original shown at 50 by 100 gives 0.5 both times.
          if (Math.Abs((double)imgFile.Height/imgFile.Width - (double)element.height/element.width) < 0.001) // use absolute value because we only care about the magnitude of error, not the direction
          {
            dlg.LockRatio = true;
          }
          else
          {
            dlg.LockRatio = false;
          }

        }
        
        dlg.Description = element.alt;
        
        DialogResult Result = dlg.ShowDialog();

        if (Result == DialogResult.OK)
        {
          element.alt = dlg.Description;
          // A scaled size of 0 clears the inline style instead of setting a zero size; other
          // values are written as number plus unit, such as "120px".
          if (dlg.ScaledHeight == 0)
          {
            (element as IHTMLElement).style.height = string.Empty;
          }
          else
          {
          (element as IHTMLElement).style.height =dlg.ScaledHeight + dlg.HeightUnits;
          }
          if (dlg.ScaledWidth == 0)
          {
            (element as IHTMLElement).style.width = string.Empty;
          }
          else
          {
          (element as IHTMLElement).style.width = dlg.ScaledWidth + dlg.WidthUnits;
          }
          (element as IHTMLElement).style.textAlign = dlg.Align;
        }
      }
    }

    /// <summary>
    /// True only when the selection is a control range whose common parent is an img; COM errors
    /// count as no image.
    /// </summary>
    public bool IsImageSelected()
    {
      try
      {
        IHTMLControlRange range = (Document.selection.createRange() as IHTMLControlRange);

        if (range != null)
        {
          IHTMLElement element = range.commonParentElement();

          if (element != null && element.tagName.ToLower() == "img")
          {
            return true;
          }
        }
      }
      catch (System.Runtime.InteropServices.COMException)
      {
      }

      return false;
    }

    /// <summary>
    /// Walks up from the selection while contentEditable inherits, so only a table inside the same
    /// editable region counts; COM errors give false.
    /// </summary>
    public bool IsInsideTable()
    {
      try
      {
        IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);

        if (range != null)
        {
          IHTMLElement element = range.parentElement();

          while (element != null && (element.getAttribute("contentEditable",0) as string == "inherit"))
          {
            if (element.tagName.ToLower() == "table")
            {
              return true;
            }
            element = element.parentElement;
          }
        }
      }
      catch (System.Runtime.InteropServices.COMException)
      {
      }
      
      return false;
    }

    // the highest level completely contained paragraph or section title
    private IHTMLElement[] FindCurrentBlocks()
    {
      // Collects the block elements the selection covers: a single block (p, pre, h1 to h5, or div
      // with class othertitle) when one contains the whole selection, or the children of a
      // container that lie fully inside it; returns null when neither is found.
      List<IHTMLElement> elList = new List<IHTMLElement>();

      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      if (range != null)
      {
        IHTMLTxtRange r1 = range.duplicate();
        r1.collapse(true);
        // A caret with no extent is widened to the whole text of its parent element so the search
        // has something to measure.
        if (range.compareEndPoints("EndToEnd",r1) == 0)
        {
          range.moveToElementText(range.parentElement());
        }
        IHTMLElement el = range.parentElement();
        // The ancestor walk begins at the parent of the range's parent element.
        el = el.parentElement;
        while (el != null)
        {
          IHTMLTxtRange rText = (Document.body as IHTMLBodyElement).createTextRange();
          rText.moveToElementText(el);
          if (rText.inRange(range))
          {
            string cname = el.className;
            string tname = el.tagName.ToLower();
            // && binds tighter than ||, so the test reads as a div with class othertitle, or any
            // p, pre or h1 to h5 element.
            if (tname == "div" && cname=="othertitle" || ((tname=="p" || tname=="pre" || tname=="h1" || tname=="h2" || tname=="h3" || tname=="h4" || tname =="h5")))
            {
              return new IHTMLElement[]{el};
            }
            else if (tname == "div" | tname == "td" | tname == "th" | tname == "tr" | tname == "span")
            {
              // For div, td, th, tr or span containers, only children whose text lies fully within
              // the selection are collected.
              foreach (IHTMLElement cel in el.children as IHTMLElementCollection)
              {
                IHTMLTxtRange txR = (Document.body as IHTMLBodyElement).createTextRange();
                txR.moveToElementText(cel);
                if (range.inRange(txR))
                {
                  elList.Add(cel);
                }
              }
              // The list is copied into an array of the same size and order.
              IHTMLElement[] blocks = new IHTMLElement[elList.Count];
              int ix = 0;
              foreach (IHTMLElement tel in elList)
              {
                blocks[ix] = elList[ix];
                ix++;
              }
              return blocks;
            }
          }
          el = el.parentElement;
        }
      }
      else
      {
        // With a control selection such as an image, the walk starts at the selected element
        // itself and only div and td count as containers.
        IHTMLControlRange controlRange = (Document.selection.createRange()) as IHTMLControlRange;
        if (controlRange != null)
        {
          IHTMLElement el = controlRange.commonParentElement();
          range = (Document.body as IHTMLBodyElement).createTextRange();
          range.moveToElementText(el);
          
          while (el != null)
          {
            string tname = el.tagName.ToLower();
            string cname = el.className;
            if (tname == "div" && cname=="othertitle" || ((tname=="p" || tname=="pre" || tname=="h1" || tname=="h2" || tname=="h3" || tname=="h4"||tname=="h5")))
            {
              return new IHTMLElement[]{el};
            }
            else if (tname == "div" || tname == "td")
            {
              foreach (IHTMLElement cel in el.children as IHTMLElementCollection)
              {
                IHTMLTxtRange txR = (Document.body as IHTMLBodyElement).createTextRange();
                txR.moveToElementText(cel);
                // The text range here covers the selected element.
                if (range.inRange(txR))
                {
                  elList.Add(cel);
                }
              }
              IHTMLElement[] blocks = new IHTMLElement[elList.Count];
              int ix = 0;
              foreach (IHTMLElement tel in elList)
              {
                blocks[ix] = elList[ix];
                ix++;
              }
              return blocks;
            }
            el = el.parentElement;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the selected img element, or null when the selection is text or another control.
    /// </summary>
    private IHTMLElement FindCurrentImage()
    {
      IHTMLControlRange range = (Document.selection.createRange() as IHTMLControlRange);

      if (range != null)
      {
        IHTMLElement element = range.commonParentElement();

        if (element != null && element.tagName.ToLower() == "img")
        {
          return element;
        }
      }

      return null;
    }

    private IHTMLElement FindCurrentTable()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);

      if (range != null)
      {
        mshtml.IHTMLElement el = range.parentElement();
        while (el != null)
        {
          if (el.tagName.ToLower() == "table")
          {
            return el;
          }
          el = el.parentElement;
        }
      }

      return null;
    }

    private IHTMLElement FindCurrentOrderedList()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);

      if (range != null)
      {
        IHTMLElement el = range.parentElement();
        while (el != null)
        {
          if (el.tagName.ToLower() == "ol")
          {
            return el;
          }
          el = el.parentElement;
        }
      }
      return null;
    }

    /// <summary>
    /// Column index of the caret cell, counted as the number of previous siblings of its td or th,
    /// for example the third cell gives 2; -1 when the caret is not in a cell.
    /// </summary>
    private int FindCurrentColumn()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      IHTMLElement element = range.parentElement();
      while (element != null)
      {
        if (element.tagName.ToLower() == "td" || element.tagName.ToLower() == "th")
        {
          break;
        }
        element = element.parentElement;
      }
      
      int columnCount = -1;

      if (element != null)
      {
        columnCount = 0;
        IHTMLDOMNode closestElement = (element as IHTMLDOMNode);
        
        while (closestElement.previousSibling != null)
        {
          columnCount++;
          closestElement = closestElement.previousSibling;
        }
      }

      return columnCount;
    }

    /// <summary>
    /// Returns the tr around the caret, or null outside a row.
    /// </summary>
    private IHTMLElement FindCurrentRow()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      IHTMLElement element = range.parentElement();
      while (element != null)
      {
        if (element.tagName.ToLower() == "tr")
        {
          return element;
        }
        element = element.parentElement;
      }

      return null;
    }

    /// <summary>
    /// Returns the nearest td or th around the selection, or null when there is none or a COM error
    /// occurs.
    /// </summary>
    private IHTMLElement FindCurrentCell()
    {
      try
      {
        IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
        if (range != null)
        {
          IHTMLElement element = range.parentElement();
          while (element != null)
          {
            if (element.tagName.ToLower() == "td" || element.tagName.ToLower() == "th")
            {
              return element;
            }
            element = element.parentElement;
          }
        }
      }
      catch (System.Runtime.InteropServices.COMException)
      {
      }
      
      return null;
    }

    /// <summary>
    /// Like FindCurrentColumn but measured at the start of the selection; FindEndColumn measures at
    /// its end, so a selection across cells gives a range of columns.
    /// </summary>
    private int FindStartColumn()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      IHTMLTxtRange r1 = range.duplicate();
      r1.collapse(true);
      IHTMLElement element = r1.parentElement();
      while (element != null)
      {
        if (element.tagName.ToLower() == "td" || element.tagName.ToLower() == "th")
        {
          break;
        }
        element = element.parentElement;
      }
      
      int columnCount = -1;

      if (element != null)
      {
        columnCount = 0;
        IHTMLDOMNode closestElement = (element as IHTMLDOMNode);
        
        while (closestElement.previousSibling != null)
        {
          columnCount++;
          closestElement = closestElement.previousSibling;
        }
      }

      return columnCount;
    }

    private int FindEndColumn()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      IHTMLTxtRange r1 = range.duplicate();
      r1.collapse(false);
      IHTMLElement element = r1.parentElement();
      while (element != null)
      {
        if (element.tagName.ToLower() == "td" || element.tagName.ToLower() == "th")
        {
          break;
        }
        element = element.parentElement;
      }

      int columnCount = -1;

      if (element != null)
      {
        columnCount = 0;
        IHTMLDOMNode closestElement = (element as IHTMLDOMNode);

        while (closestElement.previousSibling != null)
        {
          columnCount++;
          closestElement = closestElement.previousSibling;
        }
      }

      return columnCount;
    }

    /// <summary>
    /// FindStartRow and FindEndRow return the rows containing the start and end of the selection,
    /// used by DeleteRows.
    /// </summary>
    private IHTMLElement FindStartRow()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      IHTMLTxtRange r1 = range.duplicate();
      r1.collapse(true);
      IHTMLElement element = r1.parentElement();
      while (element != null)
      {
        if (element.tagName.ToLower() == "tr")
        {
          return element;
        }
        element = element.parentElement;
      }

      return null;
    }

    private IHTMLElement FindEndRow()
    {
      IHTMLTxtRange range = (Document.selection.createRange() as IHTMLTxtRange);
      IHTMLTxtRange r1 = range.duplicate();
      r1.collapse(false);
      IHTMLElement element = r1.parentElement();
      while (element != null)
      {
        if (element.tagName.ToLower() == "tr")
        {
          return element;
        }
        element = element.parentElement;
      }

      return null;
    }

    /// <summary>
    /// Each formatting helper below raises TextChanged before sending its command, and returns
    /// false without either when the selection is not editable.
    /// </summary>
    public bool SetSelectionSuperscript()
    {
      if (IsSelectionEditable())
      {
      this.InvokeTextChanged();
        return execCommand(2248,null,false,true);
      }
      else
      {
        return false;
      }
    }

    public bool SetSelectionSubscript()
    {
      if (IsSelectionEditable())
      {
        this.InvokeTextChanged();
        return execCommand(2247,null,false,true);
      }
      else
      {
        return false;
      }
    }

    public bool SetSelectionBold()
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        return execCommand(52,null,false,true);
      }
      else
      {
        return false;
      }
    }

    public bool SetSelectionItalic()
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        return execCommand(56,null,false,true);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Removes links with the named UnLink command before sending the numeric clear-formatting
    /// command.
    /// </summary>
    public bool ClearSelectionFormatting()
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        ((DispHTMLDocument)Document).execCommand("UnLink",false,null);
        return execCommand(2230,null,false,true);
      }
      else
      {
        return false;
      }
    }
    
    public bool Indent()
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        return execCommand(2186,null,false,true);
      }
      else
      {
        return false;
      }
    }

    public bool Outdent()
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        return ((DispHTMLDocument)this.Document).execCommand("Outdent",false,null);
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Creates a link around the selection with the named CreateLink command; unlike the other
    /// helpers it does not check editability.
    /// </summary>
    public bool InsertLink(string link)
    {
      InvokeTextChanged();
      return ((DispHTMLDocument)Document).execCommand("CreateLink",false,link);
    }
    
    public bool SetHeading(string headTag)
    {
      return this.SetStyle(headTag);
    }
    
    /// <summary>
    /// Changes each selected block to the HTML element mapped from a DocBook name, for example
    /// "sect2" becomes h2, then selects the new elements; returns false when no blocks are found or
    /// the selection is not editable.
    /// </summary>
    public bool SetStyle(string styleTag)
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();

        IHTMLTxtRange r = (Document.selection.createRange() as IHTMLTxtRange);

        mshtml.IHTMLElement[] elements = FindCurrentBlocks();

        mshtml.IHTMLElement firstElement = null;
        mshtml.IHTMLElement lastElement = null;

        if (elements != null)
        {
          foreach (mshtml.IHTMLElement el in elements)
          {
            mshtml.IHTMLElement newEl = m_htmldoc.createElement(MapDocBookElementToHtml(styleTag));

            // "other" maps to div, and the othertitle class is what FindCurrentBlocks and
            // MapHtmlElementToDocBook later recognize.
            if (styleTag == "other")
            {
              newEl.className = "othertitle";
            }

            if (firstElement == null)
            {
              firstElement = newEl;
            }

            lastElement = newEl;

            IHTMLDOMNode el1 = el as IHTMLDOMNode;
            IHTMLDOMNode el2 = newEl as IHTMLDOMNode;
            string elName = el.tagName.ToLower();
            string cName = el.className == null ? string.Empty : el.className;

            // Paragraphs, headings, divs and elements with a class starting with "bind-" have
            // their children moved into the new element.
            if (cName.StartsWith("bind-") || elName == "p" || elName == "pre" || elName == "h1" || elName == "h2" || elName == "h3" || elName == "h4" || elName == "h5" || elName == "div")
            {
              IHTMLDOMChildrenCollection cC = el1.childNodes as IHTMLDOMChildrenCollection;

              // Each pass moves the first child into the new element, so none is skipped and the
              // removal loop below finds nothing left; it runs backwards so removals do not shift
              // the indexes still to visit.
              while (cC.length > 0)
              {
                el2.appendChild(cC.item(0) as IHTMLDOMNode);
              }
              for (int ix = cC.length - 1; ix >= 0; ix--)
              {
                el1.removeChild(cC.item(ix) as IHTMLDOMNode);
              }
              // A bind- element stays in place and gets the new element as its only child; any
              // other block is replaced by the new element.
              if (cName.StartsWith("bind-"))
              {
                el1.appendChild(el2);
              }
              else
              {
                el1.parentNode.replaceChild(el2, el1);
              }
            }
            else if (elName == "td" || elName == "th")
            {
              // A table cell stays and its content is wrapped in the new element inside it.
              IHTMLDOMChildrenCollection cC = el1.childNodes as IHTMLDOMChildrenCollection;

              while (cC.length > 0)
              {
                el2.appendChild(cC.item(0) as IHTMLDOMNode);
              }
              for (int ix = cC.length - 1; ix >= 0; ix--)
              {
                el1.removeChild(cC.item(ix) as IHTMLDOMNode);
              }
              el1.appendChild(el2);
            }
            else
            {
              // Any other element is replaced by the new element and then placed inside it, so it
              // is wrapped instead of emptied.
              el1.parentNode.replaceChild(el2, el1);
              el2.appendChild(el1);
            }
          }
          // The selection is rebuilt from the start of the first new element to the end of the
          // last so repeated style changes still act on the same blocks.
          if (firstElement != null)
          {
            r.moveToElementText(firstElement);
            if (lastElement != firstElement)
            {
              IHTMLTxtRange lastRange = r.duplicate();
              lastRange.moveToElementText(lastElement);
              r.setEndPoint("EndToEnd", lastRange);
            }
            r.select();
          }
          return true;
        }
        
        return false;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// After the image is inserted it is found through the control selection and given block
    /// display, the requested pixel size and left alignment.
    /// </summary>
    public bool InsertImage(string image, int height, int width)
    {
      InvokeTextChanged();
      bool b = ((DispHTMLDocument)Document).execCommand("InsertImage",false,image);

      if (b)
      {
        IHTMLElement el = FindCurrentImage();
        
        if (el != null)
        {
          el.style.display = "block";
          el.style.height = height;
          el.style.width = width;
          el.style.textAlign = "left";
        }
      }

      return b;
    }

    public bool InsertField(string name, string description, string value)
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        IHTMLTxtRange r = (m_htmldoc.selection.createRange() as IHTMLTxtRange);
        // Name and description are attribute-encoded and the value HTML-encoded before the field
        // span is pasted; the span is marked not editable.
        r.pasteHTML("<span type='" + System.Web.HttpUtility.HtmlAttributeEncode(name) + "' class='field' title='" + System.Web.HttpUtility.HtmlAttributeEncode(description) + "' contenteditable='false'>" + System.Web.HttpUtility.HtmlEncode(value)+ "</span>");
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Builds table markup with equal percentage columns and an optional header row, and pastes it
    /// at the selection.
    /// </summary>
    public bool InsertTable(int rows, int columns, bool includeHeader)
    {
      if (IsSelectionEditable())
      {
        InvokeTextChanged();
        StringBuilder sb = new StringBuilder();
        sb.Append("<table><colgroup>");
        for (int ix = 0; ix < columns; ix ++)
        {
          sb.Append("<col width='"); 
          // Widths use integer division, for example 3 columns give 33% each; 0 columns skip the
          // loop, so no division takes place.
          sb.Append((100/columns).ToString());
          sb.Append("%'>");
        }
        if (includeHeader)
        {
          sb.Append("</colgroup><thead><tr>");

          for (int ix2 = 0; ix2 < columns; ix2 ++)
          {
            sb.Append("<th></th>");
          }

          sb.Append("</tr></thead>");
        }
        sb.Append("<tbody>");
        for (int ix1 = 0; ix1 < rows; ix1 ++)
        {
          sb.Append("<tr>");

          for (int ix2 = 0; ix2 < columns; ix2 ++)
          {
            sb.Append("<td></td>");
          }

          sb.Append("</tr>");
        }
        sb.Append("</tbody></table>");

        IHTMLTxtRange r = (Document.selection.createRange() as IHTMLTxtRange);

        r.pasteHTML(sb.ToString());

        return true;
      }
      return false;
    }

    /// <summary>
    /// Adds an empty column before the caret column: widths are redistributed evenly, and in header
    /// rows the new cell becomes an empty header cell.
    /// </summary>
    public bool InsertColumnsLeft()
    {
      if (IsInsideTable())
      {
        mshtml.IHTMLTable table = FindCurrentTable() as IHTMLTable;
        int column = FindCurrentColumn();

        if (table != null && column != -1)
        {
          List<int> columns = GetColumns(table);
          // A placeholder width is inserted at the caret index, then RedistributeColumns gives
          // every column an equal share.
          columns.Insert(column,0);
          this.RedistributeColumns(columns);
          SetColumns(table,columns);

          // here we turn each row around and change the element at 
          // column + 1 to be a copy of the header
          IHTMLDOMNode t = table as IHTMLDOMNode;
          // A col element placed directly under the table at the caret index is cloned and
          // inserted before itself, keeping such columns in step with the cells.
          IHTMLDOMChildrenCollection tCC = t.childNodes as IHTMLDOMChildrenCollection;
          int ix = 0;
          foreach (IHTMLDOMNode sNd in tCC)
          {
            if (sNd.nodeName.ToUpper() == "COL")
            {
              if (ix == column)
              {
                IHTMLDOMNode newCol = sNd.cloneNode(true);
                t.insertBefore(newCol,sNd);
                break;
              }
              ix++;
            }
          }

          foreach (IHTMLElement elR in table.rows)
          {
            IHTMLTableRow r = elR as IHTMLTableRow;
            IHTMLElement elT = r.insertCell(column) as IHTMLElement;
            IHTMLDOMNode cell = elT as IHTMLDOMNode;
            // insertCell adds a td, so when the cell to its right is a th it is swapped for an
            // emptied copy of that header.
            if (cell.nextSibling != null && cell.nextSibling.nodeName.ToLower() == "th")
            {
              cell.parentNode.replaceChild(NewHeader(cell.nextSibling),cell);
            }
          }
          
        }

        return true;
      }
      
      return false;
    }

    /// <summary>
    /// Reads column widths as integer percentages from the first colgroup, else from col elements
    /// under the table, else from the cells of the caret row; any width that is missing, not in
    /// percent or not a whole number counts as 1, for example "25%" gives 25 and "auto" gives 1.
    /// </summary>
    private List<int> GetColumns(mshtml.IHTMLTable table)
    {
      List<int> columns = new List<int>();
      IHTMLDOMNode tbl = table as IHTMLDOMNode;
      IHTMLDOMChildrenCollection cols = tbl.childNodes as IHTMLDOMChildrenCollection;
      foreach (IHTMLDOMNode node in cols)
      {
        if (node.nodeName.ToUpper() == "COLGROUP")
        {
          foreach (IHTMLDOMNode cNode in (node.childNodes as IHTMLDOMChildrenCollection))
          {
            string width = (cNode as IHTMLElement).getAttribute("width",2) as string;
            if (width != null && width.EndsWith("%"))
            {
              try
              {
                columns.Add(Convert.ToInt32(width.Substring(0,width.Length-1)));
              }
              catch (System.FormatException)
              {
                columns.Add(1);
              }
            }
            else
            {
              columns.Add(1);
            }
          }
          break;
        }
      }

      if (columns.Count == 0)
      {
        foreach (IHTMLDOMNode node in cols)
        {
          if (node.nodeName.ToUpper() == "COL")
          {
            string width = (node as IHTMLElement).getAttribute("width",2) as string;
            if (width != null && width.EndsWith("%"))
            {
              try
              {
                columns.Add(Convert.ToInt32(width.Substring(0,width.Length-1)));
              }
              catch (System.FormatException)
              {
                columns.Add(1);
              }
            }
            else
            {
              columns.Add(1);
            }
          }
        }
      }
      if (columns.Count == 0)
      {
        IHTMLDOMNode row = FindCurrentRow() as IHTMLDOMNode;
        IHTMLDOMChildrenCollection col = row.childNodes as IHTMLDOMChildrenCollection;
        foreach (IHTMLDOMNode node in col)
        {
          if (node.nodeName.ToUpper() == "TD" || node.nodeName.ToUpper() == "TH")
          {
            string width = (node as IHTMLElement).getAttribute("width",2) as string;
            if (width != null && width.EndsWith("%"))
            {
              try
              {
                columns.Add(Convert.ToInt32(width.Substring(0,width.Length-1)));
              }
              catch (System.FormatException)
              {
                columns.Add(1);
              }
            }
            else
            {
              columns.Add(1);
            }
          }
        }
      }
      return columns;
    }

    /// <summary>
    /// Replaces the table's first colgroup with a new one holding one col per width, such as "25%",
    /// and puts it first in the table.
    /// </summary>
    private void SetColumns(mshtml.IHTMLTable table, List<int> columns)
    {
      IHTMLDOMNode tbl = table as IHTMLDOMNode;
      IHTMLDOMChildrenCollection cols = tbl.childNodes as IHTMLDOMChildrenCollection;
      foreach (IHTMLDOMNode node in cols)
      {
        if (node.nodeName.ToUpper() == "COLGROUP")
        {
          tbl.removeChild(node);
          break;
        }
      }
      
      IHTMLDOMNode colGroup = Document.createElement("colgroup") as IHTMLDOMNode;
      
      for (int i=0;i < columns.Count;i++)
      {
        IHTMLTableCol col = Document.createElement("col") as IHTMLTableCol;
        col.width = string.Format("{0}%",columns[i]);
        colGroup.appendChild(col as IHTMLDOMNode);
      }
      tbl.insertBefore(colGroup,tbl.firstChild);
    }

    /// <summary>
    /// Gives every column the same integer share and adds the remainder to the last, for example 3
    /// columns give 33, 33 and 34; callers always pass at least one entry.
    /// </summary>
    private void RedistributeColumns(List<int> columns)
    {
      int share = 100/columns.Count;
      int total = 0;
      for (int ix = 0;ix < columns.Count;ix++)
      {
        columns[ix] = share;
        total += share;
      }
      if (total != 100)
      {
        columns[columns.Count-1] += (100-total);
      }
    }

    /// <summary>
    /// Same as InsertColumnsLeft but one index to the right, copying a header from the cell on the
    /// left; it does not clone direct col elements.
    /// </summary>
    public bool InsertColumnsRight()
    {
      if (IsInsideTable())
      {
        mshtml.IHTMLTable table = FindCurrentTable() as IHTMLTable;
        int column = FindCurrentColumn();

        if (table != null && column != -1)
        {
          List<int> columns = GetColumns(table);
          columns.Insert(column+1,0);
          this.RedistributeColumns(columns);
          SetColumns(table,columns);
          foreach (IHTMLElement elR in table.rows)
          {
            IHTMLTableRow r = elR as IHTMLTableRow;
            IHTMLElement elT = r.insertCell(column+1) as IHTMLElement;
            IHTMLDOMNode cell = elT as IHTMLDOMNode;
            if (cell.previousSibling != null && cell.previousSibling.nodeName.ToLower() == "th")
            {
              cell.parentNode.replaceChild(NewHeader(cell.previousSibling),cell);
            }
          }

        }

        return true;
      }
      return false;
    }

    /// <summary>
    /// Inserts an empty row with as many cells as the caret row, just above it; when the caret row
    /// is the table's first row the new row goes below it at index 1.
    /// </summary>
    public bool InsertRowsAbove()
    {
      if (IsInsideTable())
      {
        IHTMLElement row = FindCurrentRow();
        mshtml.IHTMLTable table = FindCurrentTable() as IHTMLTable;

        if (row != null)
        {
          int rowNumber = 0;
          foreach (IHTMLTableRow sRow in table.rows)
          {
            if ((sRow as IHTMLElement) == row)
            {
              int colWidth = (row as IHTMLTableRow).cells.length;
              if (rowNumber == 0)
              {
                NewRow(table,rowNumber+1,colWidth);
              }
              else
              {
                NewRow(table,rowNumber,colWidth);
              }
              break;
            }
            else
            {
              rowNumber ++;
            }
          }
        }

        return true;
      }
      
      return false;
    }

    /// <summary>
    /// Deep-copies a header cell and empties its text, keeping its tag and attributes.
    /// </summary>
    private IHTMLDOMNode NewHeader(IHTMLDOMNode oldHeader)
    {
      IHTMLDOMNode newHeader = oldHeader.cloneNode(true);
      IHTMLElement el = newHeader as IHTMLElement;
      el.innerText = null;
      return newHeader;
    }

    /// <summary>
    /// Inserts a row at the given index and fills it with width empty cells.
    /// </summary>
    private IHTMLTableRow NewRow(mshtml.IHTMLTable table, int position, int width)
    {
      mshtml.IHTMLTableRow newRow = table.insertRow(position) as IHTMLTableRow;
      for (int i = 0;i < width; i++)
      {
        newRow.insertCell(i);
      }
      return newRow;
    }

    /// <summary>
    /// rowNumber is bumped before the comparison, so the new row lands one index past the caret
    /// row, for example caret row 2 gives insertRow(3).
    /// </summary>
    public bool InsertRowsBelow()
    {
      if (IsInsideTable())
      {
        mshtml.IHTMLElement row = FindCurrentRow();
        mshtml.IHTMLTable table = FindCurrentTable() as IHTMLTable;

        if (row != null)
        {
          int rowNumber = 0;
          foreach (IHTMLTableRow sRow in table.rows)
          {
            rowNumber ++;
            if (sRow as IHTMLElement == row)
            {
              int colWidth = (row as IHTMLTableRow).cells.length;
              NewRow(table,rowNumber,colWidth);
              break;
            }
          }
        }

        return true;
      }
      return false;
    }

    /// <summary>
    /// Removes the whole table around the caret from its parent node.
    /// </summary>
    public bool DeleteTable()
    {
      if (IsInsideTable())
      {
        IHTMLDOMNode node = FindCurrentTable() as IHTMLDOMNode;
        node.parentNode.removeChild(node);
        
        return true;
      }
      return false;
    }

    /// <summary>
    /// Deletes the columns spanned by the selection, or the whole table when the span covers every
    /// column, then spreads the remaining widths evenly.
    /// </summary>
    public bool DeleteColumns()
    {
      if (IsInsideTable())
      {
        int start = FindStartColumn();
        int end = FindEndColumn();
        IHTMLElement element = FindCurrentTable();

        if (element != null && start != -1 && end != -1)
        {
          IHTMLTable table = element as IHTMLTable;
          List<int> columns = GetColumns(table);
          if (end - start + 1 == columns.Count)
          {
            DeleteTable();
          }
          else
          {
            // Columns are removed from the highest index down so earlier removals do not shift the
            // indexes still to remove.
            for (int j = end; j >= start; j--)
            {
              if (j < columns.Count)
              {
                columns.RemoveAt(j);
              }
            }
            foreach (IHTMLElement el in table.rows)
            {
              IHTMLTableRow r = el as IHTMLTableRow;
              for (int j = end; j >= start; j--)
              {
                try
                {
                  r.deleteCell(j);
                }
                catch (System.ArgumentException )
                {
                  //most likely a column span was encountered
                }
              }
            }
            RedistributeColumns(columns);
            SetColumns(table,columns);
          }
        }
        
        return true;
      }
      return false;
    }

    /// <summary>
    /// Deletes the rows from the selection's start row to its end row; nothing is deleted when they
    /// sit in different sections or in the thead.
    /// </summary>
    public bool DeleteRows()
    {
      if (IsInsideTable())
      {
        IHTMLElement start = FindStartRow();
        IHTMLElement end = FindEndRow();

        if (start != null && end != null && (start.parentElement == end.parentElement))
        {
          IHTMLDOMNode parent = start.parentElement as IHTMLDOMNode;
          if (parent.nodeName.ToLower() != "thead")
          {
            IHTMLDOMChildrenCollection rows = parent.childNodes as IHTMLDOMChildrenCollection;
            bool found = false;

            // The walk runs backwards: deletion begins at the end row and stops after the start
            // row, for example start 1 and end 3 of five rows removes rows 3, 2 and 1.
            for (int j = rows.length - 1; j >= 0; j--)
            {
              IHTMLElement el = rows.item(j) as IHTMLElement;
              if (el == end)
              {
                found = true;
              }
              if (found)
              {
                parent.removeChild(el as IHTMLDOMNode);
              }
              if (el == start)
              {
                break;
              }
            }
          }
        }
        return true;
      }
      return false;
    }
    
    [Browsable(false)]
    public System.Drawing.Color SelectionBackColor
    {
      get 
      {
        if (this.Document == null)
        {
          return System.Drawing.Color.Empty;
        }

        // The command value is turned into a Color through its string form; any failure, or no
        // document, gives Color.Empty.
        object color = this.Document.queryCommandValue("BackColor");
        
        try
        {
          return System.Drawing.ColorTranslator.FromHtml(color.ToString());
        }
        catch
        {
          return System.Drawing.Color.Empty;
        }
      }
      set
      {
        // The setter sends the color packed by GetCsColor with the ready-state check.
        execCommand(51,GetCsColor(value),false,true);
      }
    }
    
    [Description("Gets/Sets the color of the selected text."), Browsable(false)]
    public System.Drawing.Color SelectionForeColor
    {
      get
      {

        if (this.Document == null)
        {
          return System.Drawing.Color.Empty;
        }

        object color = this.Document.queryCommandValue("ForeColor");
        
        try
        {
          return System.Drawing.ColorTranslator.FromHtml(color.ToString());
        }
        catch
        {
          return System.Drawing.Color.Empty;
        }
      }
      
      set
      {
          execCommand(55,GetCsColor(value),false,true);
      }
    }
    
    /// <summary>
    /// Builds a Font from the selection's bold, italic, underline, size and name; any failure gives
    /// null.
    /// </summary>
    [Description("Gets/sets the font for the selected text"), Browsable(false)]
    public Font SelectionFont
    {
      get
      {
        Font rVal;
        try
        {
          if (Document == null) {
            return null;
          }     
          FontStyle fonts = FontStyle.Regular;
          int size = 8;
          if (Convert.ToBoolean(Document.queryCommandValue("bold")))
          {
            fonts |= FontStyle.Bold;
          }
          if (Convert.ToBoolean(Document.queryCommandValue("italic")))
          {
            fonts |= FontStyle.Italic;
          }
          if (Convert.ToBoolean(Document.queryCommandValue("underline")))
          {
            fonts |= FontStyle.Underline;
          }

          // HTML sizes 1 to 7 map to 8, 10, 12, 18, 24, 36 and 48 points; any other value keeps
          // the default of 8.
          int htmlSize = Convert.ToInt32(Document.queryCommandValue("FontSize"));
          switch (htmlSize)
          {
            case 1:
              size = 8;
              break;
            case 2:
              size = 10;
              break;
            case 3:
              size = 12;
              break;
            case 4:
              size = 18;
              break;
            case 5:
              size = 24;
              break;
            case 6:
              size = 36;
              break;
            case 7:
              size = 48;
              break;
          }

          string fName = Document.queryCommandValue("FontName").ToString();

          rVal = new Font(fName,size,fonts);
        } 
        catch  
        {
          rVal = null;
        }
        return rVal;
      }
      
      // Sets name, size and style on the selection, ignoring null values and swallowing every
      // exception.
      set
      {
        try
        {
          if (Document == null | value == null) 
          {
            return;
          }

          ((DispHTMLDocument)Document).execCommand("FontName",false,value.Name);
          
          
          // Point sizes map to the smallest HTML size that holds them, for example 11 points gives
          // size 3 and 20 points gives size 5; above 36 gives 7.
          if (value.SizeInPoints <= 8) 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,1);
          } 
          else if ((value.SizeInPoints <= 10)) 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,2);
          } 
          else if ((value.SizeInPoints <= 12)) 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,3);
          } 
          else if ((value.SizeInPoints <= 18)) 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,4);
          } 
          else if ((value.SizeInPoints <= 24)) 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,5);
          } 
          else if ((value.SizeInPoints <= 36)) 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,6);
          } 
          else 
          {
            ((DispHTMLDocument)Document).execCommand("FontSize",false,7);
          }
          
          // Bold, italic and underline commands toggle, so each is only sent when the current
          // state differs from the wanted one.
          if (Convert.ToBoolean(Document.queryCommandValue("bold")) != value.Bold) 
          {
            ((DispHTMLDocument)Document).execCommand("bold",false,null);
          }
          if (Convert.ToBoolean(Document.queryCommandValue("italic")) != value.Italic) 
          {
            ((DispHTMLDocument)Document).execCommand("italic",false,null);
          }
          if (Convert.ToBoolean(Document.queryCommandValue("underline")) != value.Underline) 
          {
            ((DispHTMLDocument)Document).execCommand("underline",false,null);
          }
        } 
        catch  
        {
        }
      }
    }

    /// <summary>
    /// Alignment goes to a selected image's style, else to the current table cell's style, else to
    /// the document's justify commands.
    /// </summary>
    [Description("Gets/Sets the alignment of the selected text."), Browsable(false)]
    public HorizontalAlignment SelectionAlignment
    {
      set
      {
        if (Document == null) 
        {
          return;
        }
        if (IsImageSelected())
        {
          IHTMLElement img = FindCurrentImage();

          if (img != null)
          {
            switch (value)
            {
              case HorizontalAlignment.Left:
                img.style.textAlign = "left";
                break;
              case HorizontalAlignment.Center:
                img.style.textAlign = "center";
                break;
              case HorizontalAlignment.Right:
                img.style.textAlign = "right";
                break;
            }
          }
        }
        else if (IsInsideTable())
        {
          // The enum name is lower-cased into CSS, for example Center gives "center".
          IHTMLElement c = FindCurrentCell();
          ((HTMLTableCell)c).style.textAlign = value.ToString().ToLower();
        }
        else
        {
          switch (value)
          {
            case HorizontalAlignment.Left:
              ((DispHTMLDocument)Document).execCommand("JustifyLeft",false, null);
              break;
            case HorizontalAlignment.Center:
              ((DispHTMLDocument)Document).execCommand("JustifyCenter",false, null);
              break;
            case HorizontalAlignment.Right:
              ((DispHTMLDocument)Document).execCommand("JustifyRight",false, null);
              break;
          }
        }
      }
      
      get
      {
        if (Document == null) 
        {
          return HorizontalAlignment.Left;
        }
       // Right is checked before center, and anything else, including no document, reads as left.
       if (Convert.ToBoolean(Document.queryCommandValue("JustifyRight"))) 
        {
          return HorizontalAlignment.Right;
        } 
        else if (Convert.ToBoolean(Document.queryCommandValue("JustifyCenter"))) 
        {
          return HorizontalAlignment.Center;
        } 
        else 
        {
          return HorizontalAlignment.Left;
        }
      }
    }
    
    /// <summary>
    /// The ordered-list command toggles, so the setter only sends it when the current state
    /// differs; non-editable selections are left alone.
    /// </summary>
    [Description("Get/Sets if numbering is on for the selected text."), Browsable(false)]
    public bool SelectionNumbering
    {
      get
      {
        if (Document == null) 
        {
          return false;
        }
        return Convert.ToBoolean(Document.queryCommandValue("InsertOrderedList"));
      }
      
      set
      {
        if (IsSelectionEditable()) 
        {
          if (Document != null) 
          {
            if (Convert.ToBoolean(Document.queryCommandValue("InsertOrderedList")) != value) 
            {
              ((DispHTMLDocument)Document).execCommand( "InsertOrderedList",false,null);
            }
          }
        }
      }
    }

    /// <summary>
    /// Maps a DocBook numeration name to the ol type of the list around the caret; an unknown name
    /// leaves the type unchanged but still returns true, and no list gives false.
    /// </summary>
    public bool SetNumberingStyle(string style)
    {
      mshtml.IHTMLOListElement list = FindCurrentOrderedList() as IHTMLOListElement;

      if (list != null)
      {
        switch (style)
        {
          case "arabic":
            list.type = "1";
            break;
          case "upperroman":
            list.type = "I";
            break;
          case "lowerroman":
            list.type = "i";
            break;
          case "upperalpha":
            list.type = "A";
            break;
          case "loweralpha":
            list.type = "a";
            break;
        }

        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Works like SelectionNumbering with the unordered-list command.
    /// </summary>
    [Description("Gets/Sets if bullets are on or off for the selected text."), Browsable(false)]
    public bool SelectionBullets
    {
      get
      {
        if (Document == null) 
        {
          return false;
        }
        return Convert.ToBoolean(Document.queryCommandValue("InsertUnorderedList"));
      }
      
      set
      {
        
        if (IsSelectionEditable()) 
        {
          if (Document != null) 
          {
            if (Convert.ToBoolean(Document.queryCommandValue("InsertUnorderedList")) != value) 
            {
              ((DispHTMLDocument)Document).execCommand("InsertUnorderedList",false,null);
            }
          }
        }
      }
    }
    #endregion
    
    [Description("Select the entire document"), Browsable(false)]
    public bool SelectAll()
    {
      return execCommand(31,null,false,true);
    }
    
    /// <summary>
    /// Empties the selection without deleting content; it assumes a document exists.
    /// </summary>
    public void ClearSelection()
    {
      Document.selection.empty();
    }
    
    public void DeleteSelection()
    {
      if (IsSelectionEditable())
      {
        execCommand(17,null, false,true);
      }
    }
    
    public void ShowFindDialog()
    {
      execCommand(67,null,true,true);
    }
    
    public void Print(bool bPreview) 
    {
      Print(bPreview,String.Empty,true);
    }
    
    public void Print(bool bPreview,string sTemplatePath) 
    {
      Print(bPreview,sTemplatePath,true);
    }
    
    /// <summary>
    /// The template path is used only when it is non-empty and names an existing file, otherwise
    /// null is passed; bPreview chooses between the preview and print commands.
    /// </summary>
    public void Print(bool bPreview, string sTemplatePath,bool bPromptUser) 
    {
      object templatePath;
      if (sTemplatePath == String.Empty) {
        templatePath = null;
      } else if (!System.IO.File.Exists(sTemplatePath)) {
        templatePath = null;
      } else {
        templatePath=sTemplatePath;
      }
      
      if (bPreview)
      {
        execCommand(2003,templatePath,bPromptUser,true);
      } 
      else
      {
        execCommand(27,templatePath,bPromptUser,true);
      }
    }
    
    /// <summary>
    /// Sends its command without the ready-state check, so it can act while the document is still
    /// loading.
    /// </summary>
    public bool Stop()
    {
      return execCommand(2138,null,false,false);
    }
    #endregion
    #region "IPropertyNotifySink Members"
    
    /// <summary>
    /// Property-notify callback: a ready-state change, or an unspecified change that leaves
    /// readyState different from the cached value, runs ReadyStateChangeActions; S_OK is always
    /// returned.
    /// </summary>
    public int OnChanged(int iDispID) 
    {
      // DISPID_READYSTATE
      if (iDispID == -525) 
      {
        ReadyStateChangeActions();
      }
      // DISPID_UNKNOWN
      if ((iDispID == -1) && (m_htmldoc.readyState != mReadyState)) 
      {
        ReadyStateChangeActions();
      }
      return NativeMethods.S_OK;
    }
    
    /// <summary>
    /// Edits are never vetoed; S_OK is returned for every property.
    /// </summary>
    public int OnRequestEdit(int iDispID) 
    {
      return NativeMethods.S_OK;
    }
    #endregion
    #region IHTMLEditDesigner methods
    /// <summary>
    /// Edit-designer callbacks: the void ones do nothing and the bool ones return true, except
    /// onselectionchange, which reports the selected block.
    /// </summary>
    public void onactivate(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onafterupdate(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool onbeforeactivate(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public bool onbeforedeactivate(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void onbeforeeditfocus(mshtml.IHTMLEventObj pEvtObj)
    {
    }
    public bool onbeforeupdate(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void oncellchange(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool onclick(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public bool oncontextmenu(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public bool oncontrolselect(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void ondataavailable(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void ondatasetchanged(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void ondatasetcomplete(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool ondblclick(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void ondeactivate(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool ondragstart(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public bool onerrorupdate(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void onfocusin(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onfocusout(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool onhelp(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void onkeydown(mshtml.IHTMLEventObj pEvtObj)
    {
    }
    public bool onkeypress(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void onkeyup(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onmousedown(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onmousemove(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onmouseout(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onmouseover(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onmouseup(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool onmousewheel(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void onpropertychange(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onreadystatechange(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onrowenter(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public bool onrowexit(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public void onrowsdelete(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    public void onrowsinserted(mshtml.IHTMLEventObj pEvtObj) 
    {
    }
    /// <summary>
    /// Reports the DocBook name of the first selected block, or "para" when no block is found.
    /// </summary>
    public void onselectionchange(mshtml.IHTMLEventObj pEvtObj) 
    {
      mshtml.IHTMLElement[] el=this.FindCurrentBlocks();
      
      if (el != null && el.Length > 0)
      {
        string eName = MapHtmlElementToDocBook(el[0]);
        this.InvokeSelectionChanged(eName);
      }
      else
      {
        this.InvokeSelectionChanged("para");
      }
    }

    public string MapHtmlElementToDocBook(mshtml.IHTMLElement element)
    {
      string tName = element.tagName.ToLower();
      switch (tName)
      {
        case "p":
        case "td":
        case "th":
          return "para";
        case "pre":
          return "programlisting";
        case "h1":
          return "bridgehead[@renderas='sect1']";
        case "h2":
          return "bridgehead[@renderas='sect2']";
        case "h3":
          return "bridgehead[@renderas='sect3']";
        case "h4":
          return "bridgehead[@renderas='sect4']";
        case "h5":
          return "bridgehead[@renderas='sect5']";
        case "div":
          string cN = element.className;
          if (cN !=null && cN =="othertitle")
          {
            return "bridgehead[@renderas='other' and @otherrenderas='title']";
          }
          break;
        default:
          return "para";
          
      }
      return "para";
    }

    /// <summary>
    /// The reverse of MapHtmlElementToDocBook for the names SetStyle accepts; any unknown name
    /// gives "p".
    /// </summary>
    public string MapDocBookElementToHtml(string elementName)
    {
      switch (elementName)
      {
        case "para":
          return "p";
        case "programlisting":
          return "pre";
        case "sect1":
          return "h1";
        case "sect2":
          return "h2";
        case "sect3":
          return "h3";
        case "sect4":
          return "h4";
        case "sect5":
          return "h5";
        case "other":
          return "div";
        default:
          return "p";
      }
    }

    public bool onselectstart(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    public bool onstop(mshtml.IHTMLEventObj pEvtObj) 
    {
      return true;
    }
    #endregion
  }



}
