using System;
using System.Runtime.InteropServices;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// Runs and queries the editing engine's numbered commands. Results are HRESULTs; 0 is S_OK.
	/// </summary>
	[ComImport, Guid("B722BCCB-4E68-101B-A2BC-00AA00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IOleCommandTarget
	{
		[PreserveSig]
		int QueryStatus(ref Guid pguidCmdGroup, int cCmds, [In, Out] OLECMD prgCmds, int pCmdText);

		[PreserveSig]
		int Exec(ref Guid pguidCmdGroup, int nCmdID, int nCmdexecopt, object[] pvaIn, object[] pvaOut);
	}

	/// <summary>
	/// Receives the document's property changes; the editor watches the ready state through it.
	/// </summary>
	[ComImport, Guid("9BFBBC02-EFF1-101A-84ED-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertyNotifySink
	{
		[PreserveSig]
		int OnChanged(int dispID);

		[PreserveSig]
		int OnRequestEdit(int dispID);
	}

	/// <summary>
	/// Hands out the engine's services, such as the edit services a designer registers with.
	/// </summary>
	[ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IServiceProvider
	{
		[PreserveSig]
		int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
	}

	/// <summary>
	/// Lets the host adjust an element's rectangle while it is dragged or resized.
	/// </summary>
	[ComImport, Guid("3050F6A0-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IHTMLEditHost
	{
		[PreserveSig]
		int SnapRect(mshtml.IHTMLElement pIElement, RECT prcNew, ELEMENT_CORNER eHandle);
	}

	/// <summary>
	/// A window message handed to the engine for accelerator processing.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MSG
	{
		public IntPtr hwnd;
		public int message;
		public IntPtr wParam;
		public IntPtr lParam;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}

	/// <summary>
	/// One command's id and, after QueryStatus, its flags: 1 supported, 2 enabled, 4 latched.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class OLECMD
	{
		public int cmdID;
		public int cmdf;
	}

	public enum ELEMENT_CORNER
	{
		ELEMENT_CORNER_NONE,
		ELEMENT_CORNER_TOP,
		ELEMENT_CORNER_LEFT,
		ELEMENT_CORNER_BOTTOM,
		ELEMENT_CORNER_RIGHT,
		ELEMENT_CORNER_TOPLEFT,
		ELEMENT_CORNER_TOPRIGHT,
		ELEMENT_CORNER_BOTTOMLEFT,
		ELEMENT_CORNER_BOTTOMRIGHT
	}
}
