// Stand-in for Internet Explorer's MSHTML editing engine (the COM type library "mshtml"), which
// cannot be had here. These are the mshtml interfaces the editor (src/.../XmlEditor) calls, with
// only the members it calls, in the shapes of the type library. EditDocument implements them over
// an in-memory DOM and shows the document on a plain surface (Surface.cs).
using System.Collections;

namespace mshtml
{
	public interface IHTMLEventObj
	{
	}

	public interface IHTMLWindow2
	{
		IHTMLEventObj @event { get; }
	}

	public interface IHTMLSelectionObject
	{
		object createRange();
		void empty();
	}

	public interface IHTMLStyle
	{
		/// <summary>
		/// Each of these can only be written here, while the MSHTML type library lets each be read
		/// as well.
		/// </summary>
		string display { set; }
		object height { set; }
		object width { set; }
		string textAlign { set; }
	}

	public interface IHTMLCurrentStyle
	{
		string textAlign { get; }
		object height { get; }
		object width { get; }
	}

	public interface IHTMLElement
	{
		void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
		object getAttribute(string strAttributeName, int lFlags);
		string className { get; set; }
		string tagName { get; }
		IHTMLElement parentElement { get; }
		IHTMLStyle style { get; }
		/// <summary>
		/// innerHTML and innerText can only be set here, while MSHTML also lets both be read.
		/// </summary>
		string innerHTML { set; }
		string innerText { set; }
		object children { get; }
	}

	public interface IHTMLElement2
	{
		IHTMLCurrentStyle currentStyle { get; }
	}

	public interface IHTMLDOMNode
	{
		string nodeName { get; }
		IHTMLDOMNode parentNode { get; }
		object childNodes { get; }
		IHTMLDOMNode firstChild { get; }
		IHTMLDOMNode previousSibling { get; }
		IHTMLDOMNode nextSibling { get; }
		IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
		IHTMLDOMNode insertBefore(IHTMLDOMNode newChild, object refChild);
		IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
		IHTMLDOMNode replaceChild(IHTMLDOMNode newChild, IHTMLDOMNode oldChild);
		IHTMLDOMNode cloneNode(bool fDeep);
	}

	public interface IHTMLDOMChildrenCollection : IEnumerable
	{
		int length { get; }
		object item(int index);
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		int length { get; }
		object item(object name, object index);
	}

	public interface IHTMLTxtRange
	{
		IHTMLElement parentElement();
		IHTMLTxtRange duplicate();
		bool inRange(IHTMLTxtRange range);
		void collapse(bool Start);
		void moveToElementText(IHTMLElement element);
		void setEndPoint(string how, IHTMLTxtRange SourceRange);
		int compareEndPoints(string how, IHTMLTxtRange SourceRange);
		void select();
		void pasteHTML(string html);
	}

	public interface IHTMLControlRange
	{
		IHTMLElement commonParentElement();
	}

	public interface IHTMLBodyElement
	{
		IHTMLTxtRange createTextRange();
	}

	public interface IHTMLImgElement
	{
		string src { get; }
		string alt { get; set; }
		/// <summary>
		/// height and width can only be read here, while MSHTML's image element lets both be set
		/// too.
		/// </summary>
		int height { get; }
		int width { get; }
	}

	public interface IHTMLTable
	{
		IHTMLElementCollection rows { get; }
		object insertRow(int index);
	}

	public interface IHTMLTableRow
	{
		int rowIndex { get; }
		IHTMLElementCollection cells { get; }
		object insertCell(int index);
		void deleteCell(int index);
	}

	public interface IHTMLTableCol
	{
		object width { set; }
	}

	public interface IHTMLOListElement
	{
		string type { set; }
	}

	public interface HTMLTableCell : IHTMLElement
	{
	}

	public interface IHTMLDocument2
	{
		string readyState { get; }
		IHTMLWindow2 parentWindow { get; }
		void write(params object[] psarray);
		void close();
	}

	public interface DispHTMLDocument
	{
		string designMode { set; }
		string readyState { get; }
		IHTMLElement body { get; }
		IHTMLSelectionObject selection { get; }
		IHTMLElement activeElement { get; }
		IHTMLElement createElement(string eTag);
		object queryCommandValue(string cmdID);
		bool execCommand(string cmdID, bool showUI, object value);
		object createStyleSheet(string bstrHref, int lIndex);
	}

	public interface HTMLDocument : DispHTMLDocument
	{
	}

	/// <summary>
	/// The document's events; the stand-in raises selection changes.
	/// </summary>
	public interface HTMLDocumentEvents2
	{
		void onselectionchange(IHTMLEventObj pEvtObj);
	}

	public interface IHTMLEditDesigner
	{
	}

	public interface IHTMLEditServices
	{
		void AddDesigner(IHTMLEditDesigner pIDesigner);
	}
}
