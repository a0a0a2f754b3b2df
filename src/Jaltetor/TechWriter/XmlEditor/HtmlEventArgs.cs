/*
 * Two wrappers that hand an MSHTML event object to handlers, one through a read-only property and
 * one through a public field.
 */
using System;

namespace Jaltetor.TechWriter.XmlEditor
{
  public class HtmlKeyPressEventArgs : EventArgs
  {
    private mshtml.IHTMLEventObj m_ev;

    /// <summary>
    /// The ref parameter is only read here; nothing is written back to the caller's variable.
    /// </summary>
    public HtmlKeyPressEventArgs(ref mshtml.IHTMLEventObj ev)
    {
      m_ev = ev;
    }

    public mshtml.IHTMLEventObj HtmlEventObject
    {
      get { return m_ev; }
    }
  }

  public class HtmlEventArgs
  {
    public mshtml.IHTMLEventObj Event;

    public HtmlEventArgs(mshtml.IHTMLEventObj Event)
    {
        this.Event = Event;
    }
  } 
}
