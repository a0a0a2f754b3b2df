/*
 * Handles the MSHTML edit host's snapping callback by logging each call to the console and
 * returning S_OK, leaving the rectangle unchanged.
 */
using System;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Resources;
using Jaltetor.TechWriter.Common;

using Microsoft.Win32;
using mshtml;

namespace Jaltetor.TechWriter.XmlEditor
{
    internal class XmlSnap : IHTMLEditHost
    {
        public int SnapRect(mshtml.IHTMLElement pIElement, RECT rect, ELEMENT_CORNER ehandle)
        {
            Console.WriteLine("SnapRect called");

            return NativeMethods.S_OK;
        }
    }
}
