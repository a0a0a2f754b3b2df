/*
 * Turns a DocBook document into a Word/RTF file with the iTextSharp RTF writer. Publish reads font
 * settings from the attribute sets of an XSL stylesheet into the paragraph styles built by the
 * constructor. It then runs an XSLT transform into a temporary folder, loads the result, and
 * builds the header and footer, the cover, an optional table of contents and the topic tree. Three
 * RenderNodes overloads send DocBook elements, by local name, into a Document, a table Cell or any
 * ITextElementArray, and call the table, list, image, listing and paragraph renderers. The image
 * folder, license, text map and title text are set by Publish and must be in place before any
 * rendering method runs.
 */
namespace Jaltetor.TechWriter.Common
{
  using System;
  using System.Xml;
  using System.Xml.XPath;
  using System.Xml.Xsl;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Text.RegularExpressions;
  using iTextSharp.text;
  using iTextSharp.text.pdf;
  using iTextSharp.text.rtf;
  using iTextSharp.text.rtf.direct;
  using iTextSharp.text.rtf.document.output;
  using iTextSharp.text.rtf.field;
  using iTextSharp.text.rtf.headerfooter;
  using iTextSharp.text.rtf.style;
  using iTextSharp.text.rtf.table;
  using Color = iTextSharp.text.BaseColor;
  using Font = iTextSharp.text.Font;
  using Image = iTextSharp.text.Image;
  using Rectangle = iTextSharp.text.Rectangle;

  /// <summary>
  /// An Output whose settings come from the properties below, which the RtfGroup control returned
  /// by PropertyControl edits; Publish reads them only when it runs, so they must be set before it.
  /// </summary>
  public

  class RtfOutput : Output
  {
    /// <summary>
    /// When false, link elements whose linkend does not start with "http:" or "https:" render as
    /// plain text; web links stay live either way.
    /// </summary>
    private
    bool mIncludeLinks;
    private
    bool mIncludeIndex;
    /// <summary>
    /// Read through IncludeToc by Publish, which then adds a page holding a table-of-contents field
    /// before the topics.
    /// </summary>
    private
    bool mIncludeToc;
    /// <summary>
    /// Set by Publish just before rendering; RenderTopic reads its LicenseType after each topic's
    /// inline sections, so it must not be read before Publish assigns it.
    /// </summary>
    private
    TechWriterLicense mLicense;

    /// <summary>
    /// Folder that image fileref values and the key icon file name are joined to with a backslash;
    /// Publish sets it before any image is rendered.
    /// </summary>
    private
    string mImagePath;
    /// <summary>
    /// Binds "d" to the DocBook 5 namespace and "xsl" to XSLT. Every XPath that uses those prefixes
    /// passes it; the ancestor and parent queries that go by local-name() work without it.
    /// </summary>
    private
    XmlNamespaceManager mNsMgr;
    /// <summary>
    /// Used for section titles, the trial notice heading and the fifth heading level, so a change
    /// here also changes mHeadingStyles[4].
    /// </summary>
    private
    RtfParagraphStyle mSubheadingStyle;
    private
    RtfParagraphStyle mTitleStyle;
    private
    RtfParagraphStyle mTocTitleStyle;
    private
    RtfParagraphStyle mTableCellStyle;
    private
    RtfParagraphStyle mTableHeaderStyle;
    /// <summary>
    /// Taken from a static member of the library rather than constructed here, so the setters in
    /// the constructor act on that object; any other user of the same member sees the change.
    /// </summary>
    private
    RtfParagraphStyle mNormalStyle;
    private
    RtfParagraphStyle mExampleStyle;
    private
    RtfParagraphStyle mFooterStyle;
    private
    RtfParagraphStyle mHeaderStyle;
    private
    RtfParagraphStyle mListStyle;
    /// <summary>
    /// Localized strings from Publish; "ReferenceOverview" and "ReferenceTableOfContents" are read
    /// with the indexer, which throws KeyNotFoundException when the key is absent.
    /// </summary>
    private
    SortedDictionary<string, string> mTextMap;
    private
    Dictionary<string, string> mResizedImages;
    private
    bool mIncludeTableCellBorders = true;
    private
    bool mRepeatTableHeaders = true;
    private
    bool mKeepTableRowsSolid = true;
    /// <summary>
    /// Matched against Letter, Legal, Executive, A3, A4 and A5 in Publish; any other value gives
    /// Letter.
    /// </summary>
    private
    string mPageSize = "Letter";
    /// <summary>
    /// Only the exact string "Portrait" gives upright pages; every other value, including
    /// "portrait", rotates the page to landscape.
    /// </summary>
    private
    string mOrientation = "Portrait";
    /// <summary>
    /// Index is heading level minus 1 for bridgeheads and the topic depth in RenderTopic. The first
    /// three entries come from static library members, entry 3 is created in the constructor and
    /// entry 4 is the subheading style, so a depth above 4 throws IndexOutOfRangeException.
    /// </summary>
    private
    RtfParagraphStyle[] mHeadingStyles = new RtfParagraphStyle[5]
    {
      RtfParagraphStyle.StyleHeading1,
      RtfParagraphStyle.StyleHeading2,
      RtfParagraphStyle.StyleHeading3,
      null,
      null
    };
    /// <summary>
    /// Four table-of-contents levels, filled in the constructor with left indents of 0, 9, 18 and
    /// 27 points.
    /// </summary>
    private
    RtfParagraphStyle[] mTocStyles = new RtfParagraphStyle[4];
    /// <summary>
    /// Title of the first rendered topic, set by Publish before the header and footer are built so
    /// that a document-title field inside them can print it.
    /// </summary>
    private
    string mTitleText;

    /// <summary>
    ///   Initializes a new instance of the <see cref="RtfOutput"/> class.
    /// </summary>
    public RtfOutput(string name, string fileName) : this()
    {
      // Both arguments are checked before anything is stored, so a failed call leaves the
      // default-constructed fields only.
      if (name == null)
        throw new ArgumentNullException("name");
      if (fileName == null)
        throw new ArgumentNullException("fileName");

      Name = name;
      // Drops any folder and extension and forces ".doc": "C:\out\guide.rtf" becomes "guide.doc",
      // and the folder comes from OutputFolder in Publish.
      FileName = Path.GetFileNameWithoutExtension(fileName) + ".doc";
    }

    public RtfOutput()
      : base()
    {
      mResizedImages = new Dictionary<string, string>();

      mIncludeIndex = true;
      mIncludeToc = true;
      mIncludeLinks = true;

      // The manager needs its own NameTable here because no XmlDocument exists yet; the same
      // manager is used on the transformed file and on the styles document.
      mNsMgr = new XmlNamespaceManager(new NameTable());
      mNsMgr.AddNamespace("d", "http://docbook.org/ns/docbook");
      mNsMgr.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");

      // Sizes and indents are in points; all of them can be replaced by SetStyle in Publish when
      // the stylesheet defines a matching attribute set.
      mNormalStyle = RtfParagraphStyle.StyleNormal;
      mNormalStyle.SetIndentLeft(18);
      mNormalStyle.SetSpacingBefore(5);
      mNormalStyle.SetSpacingAfter(4);
      mNormalStyle.SetFontName("Arial");
      mNormalStyle.Size = 9;

      mListStyle = new RtfParagraphStyle("List", "Arial", 9, Font.NORMAL, Color.Black);
      mListStyle.SetIndentLeft(18);
      mListStyle.SetSpacingBefore(0);
      mListStyle.SetSpacingAfter(0);

      mExampleStyle = new RtfParagraphStyle("Example", "Arial", 9, Font.NORMAL, Color.Black);
      mExampleStyle.SetIndentLeft(18);

      mTitleStyle = new RtfParagraphStyle("Title", "Arial", 20, Font.BOLD, Color.Black);

      mTocTitleStyle = new RtfParagraphStyle("TocTitle", "Arial", 14, Font.BOLD, Color.Black);
      mTocTitleStyle.SetAlignment(Element.ALIGN_RIGHT);
      mTocTitleStyle.SetSpacingAfter(9);

      mTableCellStyle = new RtfParagraphStyle("Table Cell", "Arial", 9, Font.NORMAL, Color.Black);
      mTableCellStyle.SetIndentLeft(2);
      mTableCellStyle.SetIndentRight(2);
      mTableCellStyle.SetSpacingAfter(2);
      mTableCellStyle.SetSpacingBefore(2);

      mTableHeaderStyle = new RtfParagraphStyle("Table Header", "Arial", 9, Font.NORMAL, Color.Black);
      mTableHeaderStyle.SetIndentLeft(2);
      mTableHeaderStyle.SetIndentRight(2);
      mTableHeaderStyle.SetSpacingAfter(2);
      mTableHeaderStyle.SetSpacingBefore(2);

      mFooterStyle = new RtfParagraphStyle("Footer", "Arial", 9, Font.NORMAL, Color.Black);
      mHeaderStyle = new RtfParagraphStyle("Header", "Arial", 9, Font.NORMAL, Color.Black);

      mSubheadingStyle = new RtfParagraphStyle("Subheading", "Arial", 10, Font.BOLD,
        Color.Black);
      mSubheadingStyle.SetSpacingBefore(9);
      mSubheadingStyle.SetSpacingAfter(3);

      // Only the fourth heading is made here; entries 0 to 2 already hold the library's heading
      // styles, and entry 4 is shared with the subheading.
      mHeadingStyles[3] = new RtfParagraphStyle("Heading 4", "Arial", 11, Font.BOLD, Color.Black);
      mHeadingStyles[4] = mSubheadingStyle;

      // The subheading is skipped so its own spacing of 9 before and 3 after is kept; the four
      // true headings all get no left indent and 9 points before.
      foreach (RtfParagraphStyle heading in mHeadingStyles)
      {
        if (heading == mSubheadingStyle)
          continue;

        heading.SetIndentLeft(0);
        heading.SetSpacingBefore(9);
      }

      // TOC n is indented (n - 1) * 9 points, so "TOC 3" sits 18 points in.
      for (int ndx = 0; ndx < mTocStyles.Length; ++ndx)
      {
        mTocStyles[ndx] = new RtfParagraphStyle("TOC " + (ndx + 1), "Arial", 9, Font.NORMAL, Color.Black);
        mTocStyles[ndx].SetIndentLeft(ndx*9);
      }
    }

    /// <summary>
    /// Compared in Publish only, so a change after Publish has no effect on a file already written.
    /// </summary>
    public string Orientation
    {
      get { return mOrientation; }
      set { mOrientation = value; }
    }

    /// <summary>
    /// With more than one body row, sets CellsFitPage on each rendered table so the library keeps
    /// rows from splitting across pages.
    /// </summary>
    public bool KeepTableRowsSolid
    {
      get { return mKeepTableRowsSolid; }
      set { mKeepTableRowsSolid = value; }
    }

    /// <summary>
    /// Takes effect only for tables with a header row and more than one body row; see RenderTable.
    /// </summary>
    public bool RepeatTableHeaders
    {
      get { return mRepeatTableHeaders; }
      set { mRepeatTableHeaders = value; }
    }

    public bool IncludeLinks
    {
      get { return mIncludeLinks; }
      set { mIncludeLinks = value; }
    }

    public bool IncludeIndex
    {
      get { return mIncludeIndex; }
      set { mIncludeIndex = value; }
    }

    public bool IncludeToc
    {
      get { return mIncludeToc; }
      set { mIncludeToc = value; }
    }

    /// <summary>
    /// When false, grid lines inside a table are dropped, but the outer edges are still drawn;
    /// layout tables get no borders either way.
    /// </summary>
    public bool IncludeTableCellBorders
    {
      get { return mIncludeTableCellBorders; }
      set { mIncludeTableCellBorders = value; }
    }

    public string PageSize
    {
      get { return mPageSize; }
      set { mPageSize = value; }
    }

    public override string FileName
    {
      get { return base.FileName; }
      set { base.FileName = value; }
    }

    /// <summary>
    /// Builds a new RtfGroup bound to this instance on every read, so callers should keep the
    /// control they get rather than read the property again.
    /// </summary>
    public override Control PropertyControl
    {
      get { return new RtfGroup(this); }
    }

    /// <summary>
    /// Builds an iTextSharp table from an informaltable. The column count comes from the header
    /// cells, else the col elements, else the td cells of the first body row; with none of these
    /// the method returns null. A class of "layout" drops all borders.
    /// </summary>
    private IElement RenderTable(XmlNode tableNode)
    {
      string tableClass = (tableNode.Attributes["class"] == null ? null :
        tableNode.Attributes["class"].Value);
      XmlNodeList colNodes = tableNode.SelectNodes("d:col", mNsMgr);
      XmlNodeList headerRow = tableNode.SelectNodes("d:thead/d:tr/d:th", mNsMgr);
      XmlNodeList bodyRows = tableNode.SelectNodes("d:tbody/d:tr", mNsMgr);
      // Example: a table with no thead and three col elements gets 3 columns even when a body row
      // holds more cells.
      int numCols = 0;

      if (headerRow.Count > 0)
        numCols = headerRow.Count;
      else if (colNodes.Count > 0)
        numCols = colNodes.Count;
      else if (bodyRows.Count > 0)
        numCols = tableNode.SelectNodes("d:tbody/d:tr[1]/d:td", mNsMgr).Count;

      if (numCols == 0)
        return null;

      // One table row per body row, plus row 0 for the header when header cells exist.
      Table table = new Table(numCols, bodyRows.Count + (headerRow.Count > 0 ? 1 : 0));

      // LastHeaderRow 0 marks row 0 as a header the library repeats on each page; -1 means no
      // header row.
      if (RepeatTableHeaders && bodyRows.Count > 1 && headerRow.Count > 0)
        table.LastHeaderRow = 0;

      else
        table.LastHeaderRow = -1;

      int[] widths = new int[numCols];
      int colNdx;

      // Widths are relative weights handed to SetWidths, one per column.
      for (colNdx = 0; colNdx < numCols; ++colNdx)
      {
        if (colNodes.Count > colNdx)
        {
          XmlNode colNode = colNodes[colNdx];
          // Each col element used here must have a width attribute, or Value is read from null and
          // throws.
          string width = colNode.Attributes["width"].Value;

          // The last character is cut off as the unit: "25%" gives 25. A col without a matching
          // index falls back to 100 / numCols with integer division, so 3 columns give 33 each.
          widths[colNdx] = Convert.ToInt32(width.Substring(0, width.Length - 1));
        }

        else
          widths[colNdx] = 100/numCols;

        // Header cells are added in the same loop as the widths, so only columns that have a th
        // cell get a header cell.
        if (headerRow.Count > colNdx)
        {
          XmlNode cell = headerRow[colNdx];
          Paragraph para = new Paragraph("", mTableHeaderStyle);

          // Clear leaves the paragraph empty but keeps the header style, so RenderNodes appends
          // the cell text to it and adds it to the cell at the end.
          para.Clear();

          RtfCell docCell = new RtfCell();

          RenderNodes(docCell, para, cell.ChildNodes);

          docCell.BackgroundColor = Color.LightGray;
          docCell.VerticalAlignment = Element.ALIGN_TOP;

          if (cell.Attributes["align"] != null)
          {
            switch (cell.Attributes["align"].Value)
            {
              case "left":
                docCell.HorizontalAlignment = Element.ALIGN_LEFT;
                break;

              case "center":
                docCell.HorizontalAlignment = Element.ALIGN_CENTER;
                break;

              case "right":
                docCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                break;
            }
          }

          // Without inner borders, the header keeps the outer left and right edges and a top line,
          // so the table still has a frame.
          if (tableClass != "layout")
          {
            RtfBorderGroup borders = new RtfBorderGroup();

            if (mIncludeTableCellBorders || (colNdx == 0))
              borders.AddBorder(Rectangle.LEFT_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            if (mIncludeTableCellBorders || (colNdx == numCols - 1))
              borders.AddBorder(Rectangle.RIGHT_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            if (mIncludeTableCellBorders)
              borders.AddBorder(Rectangle.BOTTOM_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            borders.AddBorder(Rectangle.TOP_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);
            docCell.SetBorders(borders);
          }

          table.AddCell(docCell);
        }
      }

      table.Alignment = Element.ALIGN_LEFT;
      // Width is a percentage of the page's text area.
      table.Width = 93;
      table.SetWidths(widths);

      // Walks back over the trailing body rows whose class starts with "endGroup" and stops at the
      // last row that does not. Example: five rows, rows 3 and 4 are endGroup, so
      // firstDeletableRow ends at 2 and that row gets a bottom border, closing the table after the
      // deletion below. If every row is endGroup the value reaches -1.
      int firstDeletableRow = bodyRows.Count - 1;

      for (int endNdx = bodyRows.Count - 1; endNdx >= 0; --endNdx)
      {
        XmlNode row = bodyRows[endNdx];

        if ((row.Attributes["class"] == null) ||
          !row.Attributes["class"].Value.StartsWith("endGroup"))
        {
          break;
        }

        firstDeletableRow = endNdx - 1;
      }

      for (int rowNdx = 0; rowNdx < bodyRows.Count; ++rowNdx)
      {
        XmlNode row = bodyRows[rowNdx];
        XmlNodeList cells = row.SelectNodes("d:td", mNsMgr);

        // Cells are added in document order; a row with fewer td cells than numCols leaves the
        // rest of its table row empty.
        for (colNdx = 0; colNdx < cells.Count; ++colNdx)
        {
          RtfCell docCell = new RtfCell();

          docCell.VerticalAlignment = Element.ALIGN_TOP;

          XmlNode cell = cells[colNdx];
          int indent = 0;

          // An explicit indent attribute wins. Otherwise only the first cell of a row with a class
          // takes a depth from that class, and classes that match neither prefix give 0.
          if (cell.Attributes["indent"] != null)
            indent = Convert.ToInt32(cell.Attributes["indent"].Value);

          else if ((colNdx == 0) && (row.Attributes["class"] != null))
          {
            string rowClass = row.Attributes["class"].Value;

            // The class carries the indent depth after its prefix: "startGroup3" gives 3 (after 10
            // characters), and "group2" gives 2 (after 5 characters). Group rows also get a fixed
            // cell indent of 200 twips (10 points); the package has no cell indent, so that is two
            // more levels, four spaces of the 9-point cell font.
            if (rowClass.StartsWith("startGroup"))
              indent = Convert.ToInt32(rowClass.Substring(10));

            else if (rowClass.StartsWith("group"))
            {
              indent = Convert.ToInt32(rowClass.Substring(5));

              indent = Math.Max(indent, 0) + 2;
            }
          }

          if (tableClass != "layout")
          {
            RtfBorderGroup borders = new RtfBorderGroup();

            if (mIncludeTableCellBorders || (colNdx == 0))
              borders.AddBorder(Rectangle.LEFT_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            if (mIncludeTableCellBorders || (colNdx == cells.Count - 1))
              borders.AddBorder(Rectangle.RIGHT_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            // The bottom edge goes on firstDeletableRow even without inner borders, so the last
            // row that survives the endGroup deletion closes the table.
            if (mIncludeTableCellBorders || (rowNdx == firstDeletableRow))
              borders.AddBorder(Rectangle.BOTTOM_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            if (mIncludeTableCellBorders)
              borders.AddBorder(Rectangle.TOP_BORDER, RtfBorder.BORDER_SINGLE, 1, Color.Black);

            docCell.SetBorders(borders);
          }

          // Border and alignment are set before RenderCell fills the content, and RenderCell can
          // still override the alignment from the cell's own attributes.
          RenderCell(docCell, cell, indent);
          table.AddCell(docCell);
        }
      }

      // Rows are deleted from the end of the table so that the indexes of rows still to be checked
      // do not shift. endNdx is the body index plus 1, which is the table row when a header row
      // takes row 0.
      for (int endNdx = bodyRows.Count; endNdx > 0; --endNdx)
      {
        XmlNode row = bodyRows[endNdx - 1];

        // Every body row whose class starts with "endGroup" is removed here, wherever it sits. It
        // was still rendered and counted above, so its cells took part in the border choices
        // before it was deleted.
        if ((row.Attributes["class"] != null) && row.Attributes["class"].Value.StartsWith("endGroup"))
          table.DeleteRow(headerRow.Count > 0 ? endNdx : endNdx - 1);
      }

      // A layout table sitting inside the cover gets three rows of fixed height 32. The package has
      // no row height, so a narrow extra column holds a line at least 32 points tall in each row.
      if (tableClass == "layout" && tableNode.SelectSingleNode("../../d:cover", mNsMgr)
        != null)
      {
        // The extra column's weight of 1 sits beside the percentage widths: two columns of 50
        // become 50, 50 and 1.
        table.AddColumns(1);
        Array.Resize(ref widths, numCols + 1);
        widths[numCols] = 1;
        table.SetWidths(widths);

        for (int rowNdx = 0; rowNdx < bodyRows.Count; ++rowNdx)
        {
          // The line holds a non-breaking space written directly: a cell with only white space is
          // dropped.
          Paragraph spacer = new Paragraph(32);

          spacer.Add(new RtfDirectContent("\\~"));
          // Each spacer goes into the new last column of its table row, in body-row order.
          table.AddCell(new RtfCell(spacer), rowNdx, numCols);
        }
      }

      // Checked once at the end, so a table whose rows are all deleted still reads the count from
      // before the deletion.
      table.CellsFitPage = (KeepTableRowsSolid && (bodyRows.Count > 1));

      return table;
    }

    /// <summary>
    /// Fills one body cell. An indent is written as leading spaces, two per level, so indent 3
    /// gives six spaces before the text. That paragraph is handed to RenderNodes, so the cell's
    /// inline content follows the spaces on the same line.
    /// </summary>
    private void RenderCell(Cell docCell, XmlNode cell, int indent)
    {
      Paragraph para = null;

      if (indent > 0)
      {
        para = new Paragraph("", mTableCellStyle);
        para.Add(new Chunk(new string(' ', indent*2)));
      }

      if ((cell.Attributes["class"] != null) && (cell.Attributes["class"].Value == "keyIcon"))
      {
        if (para == null)
          para = new Paragraph("", mTableCellStyle);

        // The key icon is read from the image folder and scaled to fit 90 by 8 points; a missing
        // file makes GetInstance throw.
        Image img = Image.GetInstance(mImagePath + "\\PrimaryKeyPrint.png");

        img.ScaleToFit(90, 8);
        img.Alignment = Image.TEXTWRAP;

        para.Add(img);
      }

      if (cell.Attributes["valign"] != null)
      {
        switch (cell.Attributes["valign"].Value)
        {
          case "top":
            docCell.VerticalAlignment = Element.ALIGN_TOP;
            break;

          case "middle":
            docCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            break;

          case "bottom":
            docCell.VerticalAlignment = Element.ALIGN_BOTTOM;
            break;
        }
      }

      if (cell.Attributes["align"] != null)
      {
        switch (cell.Attributes["align"].Value)
        {
          case "left":
            docCell.HorizontalAlignment = Element.ALIGN_LEFT;
            break;

          case "center":
            docCell.HorizontalAlignment = Element.ALIGN_CENTER;
            break;

          case "right":
            docCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            break;
        }
      }

      // A cell with no text at all gets a non-breaking space first, so the cell still has content.
      if (cell.InnerText.Length == 0)
        docCell.Add(new Chunk("\u00a0"));

      RenderNodes(docCell, para, cell.ChildNodes);
    }

    private Paragraph RenderParagraph(XmlNode contents)
    {
      return RenderParagraph(contents, mNormalStyle);
    }

    /// <summary>
    /// Builds a paragraph from an element's children in the given style. A role of "center" or
    /// "right" sets that alignment, any other role forces left, and no role keeps the style's own
    /// alignment.
    /// </summary>
    private Paragraph RenderParagraph(XmlNode contents, RtfParagraphStyle style)
    {
      Paragraph para = new Paragraph(String.Empty, style);

      // The constructor's empty string still leaves an element behind; Clear empties it so only
      // the rendered children remain.
      para.Clear();

      if (contents.Attributes["role"] != null)
      {
        if (contents.Attributes["role"].Value == "center")
          para.Alignment = Element.ALIGN_CENTER;

        else if (contents.Attributes["role"].Value == "right")
          para.Alignment = Element.ALIGN_RIGHT;

        else
          para.Alignment = Element.ALIGN_LEFT;
      }

      RenderNodes(para, contents.ChildNodes);

      return para;
    }

    /// <summary>
    /// Returns the same bitmap when it already fits the box; otherwise it scales by the smaller of
    /// the two ratios so the shape is kept. Example: 800x600 into 400x400 gives ratios 0.5 and
    /// 0.667, so 0.5 is used and the result is 400x300. Sizes are truncated, not rounded.
    /// </summary>
    private Bitmap ResizeImage(Bitmap imgToResize, int width, int height)
    {
      int sourceWidth = imgToResize.Width;
      int sourceHeight = imgToResize.Height;

      if ((sourceWidth <= width) && (sourceHeight <= height))
        return imgToResize;

      float nPercent = 0;
      float nPercentW = 0;
      float nPercentH = 0;

      nPercentW = ((float)width/(float)sourceWidth);
      nPercentH = ((float)height/(float)sourceHeight);

      if (nPercentH < nPercentW)
        nPercent = nPercentH;

      else
        nPercent = nPercentW;

      int destWidth = (int)(sourceWidth*nPercent);
      int destHeight = (int)(sourceHeight*nPercent);

      Bitmap b = new Bitmap(destWidth, destHeight);
      Graphics g = Graphics.FromImage(b);

      g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);

      g.Dispose();

      return b;
    }

    /// <summary>
    /// The first imagedata with role "print" wins. It is scaled only when scalefit is "1", and its
    /// alignment is not set. Otherwise the first imagedata without a role is always scaled and
    /// aligned from the imageobject role. With neither the method returns null, and callers pass
    /// that result on as it is.
    /// </summary>
    private Image RenderImage(XmlNode node)
    {
      XmlNode imgNode = node.SelectSingleNode(
        "d:imageobject/d:imagedata[@role = 'print']", mNsMgr);

      if (imgNode != null)
      {
        Image img = Image.GetInstance(mImagePath + "\\" + imgNode.Attributes["fileref"].Value);

        if ((imgNode.Attributes["scalefit"] != null) && (imgNode.Attributes["scalefit"].Value == "1"))
        {
          if ((imgNode.Attributes["contentwidth"] != null) && (imgNode.Attributes["contentdepth"] != null))
          {
            // Both sizes go through ConvertToPixels, so contentwidth "3in" becomes 288, and that
            // number is what ScaleToFit receives.
            img.ScaleToFit(ConvertToPixels(imgNode.Attributes["contentwidth"].Value),
              ConvertToPixels(imgNode.Attributes["contentdepth"].Value));
          }

          else
            img.ScaleToFit(432, 324);
        }

        return img;
      }

      imgNode = node.SelectSingleNode("d:imageobject/d:imagedata[not(@role)]", mNsMgr);

      if (imgNode != null)
      {
        Image img = Image.GetInstance(mImagePath + "\\" + imgNode.Attributes["fileref"].Value);

        if ((imgNode.Attributes["contentwidth"] != null) && (imgNode.Attributes["contentdepth"] != null))
        {
          img.ScaleToFit(ConvertToPixels(imgNode.Attributes["contentwidth"].Value),
            ConvertToPixels(imgNode.Attributes["contentdepth"].Value));
        }

        else
          img.ScaleToFit(432, 324);

        XmlNode alignNode = node.SelectSingleNode("d:imageobject/@role", mNsMgr);

        if ((alignNode != null) && (alignNode.Value != null))
        {
          // Only "center" and "right" are recognized; any other role value, including an empty
          // one, gives left.
          switch (alignNode.Value)
          {
            case "center":
              img.Alignment = Element.ALIGN_CENTER;
              break;

            case "right":
              img.Alignment = Element.ALIGN_RIGHT;
              break;

            default:
              img.Alignment = Element.ALIGN_LEFT;
              break;
          }
        }

        return img;
      }

      return null;
    }

    /// <summary>
    /// Points times 20, so "1in" gives 72 points and 1440 twips; Convert.ToInt32 rounds halves to
    /// the even integer.
    /// </summary>
    private int ConvertToTwips(string measure)
    {
      return Convert.ToInt32(ConvertToPoints(measure)*20);
    }

    /// <summary>
    /// The pattern takes leading digits with an optional decimal part, and everything after them is
    /// the unit. Examples: "12pt" gives 12, "16px" and "16" give 12, ".5in" gives 36, and "1.5em"
    /// gives 13.5 because an em counts as 9 points. A space before the unit, a sign or an unknown
    /// unit falls to the default and gives 0.
    /// </summary>
    private float ConvertToPoints(string measure)
    {
      Regex unitParser = new Regex("^(\\d*(\\.\\d*)?)(.*)$");
      Match match = unitParser.Match(measure);

      if (match.Success)
      {
        float size = Convert.ToSingle("0" + match.Groups[1].Value, CultureInfo.InvariantCulture); // Prepend 0 to prevent "." parse error

        string units = match.Groups[3].Value;

        switch (units)
        {
          case "px":
          case "":
            return size/96*72;

          case "in":
            return size*72;

          case "cm":
            return size/2.54f*72;

          case "mm":
            return size/25.4f*72;

          case "pt":
            return size;

          case "pc":
            return size/6*72;

          case "em":
            return size*9;

          default:
            return 0;
        }
      }

      return 0;
    }

    /// <summary>
    /// Same parsing as ConvertToPoints, at 96 pixels per inch: "1in" gives 96, "72pt" gives 96,
    /// "2cm" gives about 75.6, and "1em" gives 12.
    /// </summary>
    private float ConvertToPixels(string measure)
    {
      Regex unitParser = new Regex("^(\\d*(\\.\\d*)?)(.*)$");
      Match match = unitParser.Match(measure);

      if (match.Success)
      {
        float size = Convert.ToSingle("0" + match.Groups[1].Value, CultureInfo.InvariantCulture); // Prepend 0 to prevent "." parse error

        string units = match.Groups[3].Value;

        switch (units)
        {
          case "px":
          case "":
            return size;

          case "in":
            return size*96;

          case "cm":
            return size/2.54f*96;

          case "mm":
            return size/25.4f*96;

          case "pt":
            return size/72*96;

          case "pc":
            return size/6*96;

          case "em":
            return size*9/72*96;

          default:
            return 0;
        }
      }

      return 0;
    }

    /// <summary>
    /// A listing opens with a soft line break inside the example style. A listing that wraps one
    /// para has that para's children rendered directly, so no paragraph ends up nested in another.
    /// </summary>
    private Paragraph RenderListing(XmlNode contents)
    {
      Paragraph para = new Paragraph(String.Empty, mExampleStyle);

      para.Clear();
      para.Add(RtfDirectContent.DirectSoftLinebreak);

      if ((contents.ChildNodes.Count == 1) && (contents.ChildNodes[0].LocalName == "para"))
        RenderNodes(para, contents.ChildNodes[0].ChildNodes);

      else
        RenderNodes(para, contents.ChildNodes);

      return para;
    }

    /// <summary>
    /// Top-level dispatch into the document. Each processing instruction gets its own normal-style
    /// paragraph. Element names that are not listed, such as section, are skipped with their
    /// content, and text nodes become paragraphs in the normal style.
    /// </summary>
    private void RenderNodes(Document doc, XmlNodeList nodes)
    {
      foreach (XmlNode node in nodes)
      {
        if (node.NodeType == XmlNodeType.ProcessingInstruction)
        {
          Paragraph para = new Paragraph("x", mNormalStyle);

          para.Clear();
          RenderProcessingInstruction(para, node);
          doc.Add(para);

          continue;
        }

        switch (node.LocalName)
        {
          case "bridgehead":
            // The renderas attribute is required, and it must be "other" or four characters
            // followed by a level digit from 1 to 5.
            string renderAs = node.Attributes["renderas"].Value;

            if (renderAs == "other")
            {
              doc.Add(RenderParagraph(node, mTitleStyle));
              break;
            }

            // The fifth character is the level: "sect2" gives 2, which selects mHeadingStyles[1];
            // a non-digit there throws FormatException.
            int level = Convert.ToInt32(renderAs.Substring(4, 1));

            doc.Add(RenderParagraph(node, mHeadingStyles[level - 1]));
            break;

          case "para":
            doc.Add(RenderParagraph(node));
            break;

          case "informaltable":
            IElement docTable = RenderTable(node);

            if (docTable != null)
              doc.Add(docTable);

            break;

          case "programlisting":
            doc.Add(RenderListing(node));
            break;

          case "itemizedlist":
            doc.Add(RenderList(false, node));
            break;

          case "orderedlist":
            doc.Add(RenderList(true, node));
            break;

          case "simplelist":
            doc.Add(RenderSimpleList(node));
            break;

          case "variablelist":
            // A variablelist adds its entries straight to the document, one paragraph each,
            // instead of returning a single element.
            RenderVariableList(doc, node);
            break;

          case "mediaobject":
            doc.Add(RenderImage(node));
            break;

          case "#text":
            doc.Add(new Paragraph(node.Value, mNormalStyle));
            break;
        }
      }
    }

    /// <summary>
    /// "\r\n" is replaced first so a Windows line break becomes one space, not two.
    /// </summary>
    private string NormalizeText(string text)
    {
      return text.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
    }

    /// <summary>
    /// Renders a cell's children. Inline content builds up in para, which is created in the table
    /// cell style when it is null. Each block element first adds the open paragraph to the cell and
    /// resets it, and then adds itself, so text before and after a block stays in order. Whatever
    /// is still open is added at the end.
    /// </summary>
    private void RenderNodes(Cell cell, Paragraph para, XmlNodeList nodes)
    {
      foreach (XmlNode node in nodes)
      {
        if (node.NodeType == XmlNodeType.Text)
        {
          if (para == null)
            para = new Paragraph(NormalizeText(node.Value), mTableCellStyle);

          else
            para.Add(new Chunk(NormalizeText(node.Value)));
        }

        else if (node.NodeType == XmlNodeType.ProcessingInstruction)
        {
          if (para == null)
          {
            para = new Paragraph("", mTableCellStyle);
            para.Clear();
          }

          RenderProcessingInstruction(para, node);
        }

        else if (node.NodeType == XmlNodeType.Element)
        {
          switch (node.LocalName)
          {
            case "subscript":
              if (para == null)
              {
                para = new Paragraph("", mTableCellStyle);
                para.Clear();
              }

              // A text rise of -5 and 5 points moves the chunk below or above the baseline; the
              // chunk keeps the paragraph font.
              para.Add(new Chunk(NormalizeText(node.InnerText)).SetTextRise(-5));

              break;

            case "superscript":
              if (para == null)
              {
                para = new Paragraph("", mTableCellStyle);
                para.Clear();
              }

              para.Add(new Chunk(NormalizeText(node.InnerText)).SetTextRise(5));

              break;

            case "emphasis":
              if (para == null)
              {
                para = new Paragraph("", mTableCellStyle);
                para.Clear();
              }

              // An emphasis whose only child is another emphasis goes through the
              // ITextElementArray overload, so it uses the normal style's font and not the table
              // cell font.
              if ((node.ChildNodes.Count == 1) && (node.ChildNodes[0].LocalName == "emphasis"))
                RenderNodes(para, node.ChildNodes);

              else if (node.InnerText.Length > 0)
              {
                // Strong emphasis is bold, or bold italic inside a plain emphasis; other emphasis
                // is italic, or bold italic inside a strong one. Example: emphasis > emphasis
                // role="strong" > "x" gives bold italic "x". Empty emphasis adds nothing.
                if ((node.Attributes["role"] != null) && (node.Attributes["role"].Value == "strong"))
                {
                  XmlNode parent = node.SelectSingleNode(
                    "ancestor::*[local-name() = 'emphasis' and not(@role)]");

                  if (parent != null)
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mTableCellStyle.Familyname, mTableCellStyle.Size,
                        Font.BOLDITALIC)));
                  }

                  else
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mTableCellStyle.Familyname, mTableCellStyle.Size,
                        Font.BOLD)));
                  }
                }

                else
                {
                  XmlNode parent = node.SelectSingleNode(
                    "ancestor::*[local-name() = 'emphasis' and @role = 'strong']");

                  if (parent != null)
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mTableCellStyle.Familyname, mTableCellStyle.Size,
                        Font.BOLDITALIC)));
                  }

                  else
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mTableCellStyle.Familyname, mTableCellStyle.Size,
                        Font.ITALIC)));
                  }
                }
              }

              break;

            case "link":
              if (para == null)
              {
                para = new Paragraph("", mTableCellStyle);
                para.Clear();
              }

              // Every link must have a linkend attribute, because its Value is read before the
              // later null check.
              string target = node.Attributes["linkend"].Value;

              if (!mIncludeLinks && !(target.StartsWith("http:") || target.StartsWith("https:")))
                para.Add(new Chunk(NormalizeText(node.InnerText)));

              else
              {
                Anchor link = new Anchor(NormalizeText(node.InnerText),
                  FontFactory.GetFont(mTableCellStyle.Familyname, mTableCellStyle.Size, Font.NORMAL));

                if (node.Attributes["linkend"] != null)
                  link.Reference = target;

                para.Add(link);
              }

              break;

            case "mediaobject":
              // ".." is the td and its parent the tr, so an image sits inline only in a row whose
              // class starts with "startGroup" and only when a paragraph is already open, such as
              // the indent spaces from RenderCell.
              if (para != null && node.SelectSingleNode("../parent::*[starts-with(@class, 'startGroup')]")
                != null)
              {
                para.Add(RenderImage(node));
              }

              else
              {
                if (para != null)
                {
                  cell.Add(para);
                  para = null;
                }

                cell.Add(RenderImage(node));
              }

              break;

            case "bridgehead":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              string renderAs = node.Attributes["renderas"].Value;

              if (renderAs == "other")
              {
                cell.Add(RenderParagraph(node, mTitleStyle));
                break;
              }

              int level = Convert.ToInt32(renderAs.Substring(4, 1));
              cell.Add(RenderParagraph(node, mHeadingStyles[level - 1]));
              break;

            case "para":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              // An empty para with class "injected" adds nothing, but the open paragraph has
              // already been added to the cell above.
              if (!node.HasChildNodes && (node.Attributes["class"] != null) &&
                (node.Attributes["class"].Value == "injected"))
              {
                break;
              }

              cell.Add(RenderParagraph(node, mTableCellStyle));

              break;

            case "informaltable":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              IElement cellTable = RenderTable(node);

              if (cellTable != null)
                cell.Add(cellTable);

              break;

            case "programlisting":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              cell.Add(RenderListing(node));

              break;

            case "variablelist":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              break;

            case "itemizedlist":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              cell.Add(RenderList(false, node));

              break;

            case "orderedlist":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              cell.Add(RenderList(true, node));

              break;

            case "simplelist":
              if (para != null)
              {
                cell.Add(para);
                para = null;
              }

              cell.Add(RenderSimpleList(node));

              break;
          }
        }
      }

      if (para != null)
        cell.Add(para);
    }

    /// <summary>
    /// Renders inline and block content into any element container: paragraph, list item, list or
    /// header cell paragraph. Block elements are added into the container as nested elements
    /// instead of being added to a cell or document.
    /// </summary>
    private void RenderNodes(ITextElementArray para, XmlNodeList nodes)
    {
      foreach (XmlNode node in nodes)
      {
        if (node.NodeType == XmlNodeType.Text)
        {
          // A ListItem has no style of its own, so its text gets the normal style's font
          // explicitly; in other containers the chunk takes the container's font.
          if (para is ListItem)
            para.Add(new Chunk(NormalizeText(node.Value),
              FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.NORMAL)));

          else
            para.Add(new Chunk(NormalizeText(node.Value)));
        }

        else if (node.NodeType == XmlNodeType.ProcessingInstruction)
          RenderProcessingInstruction(para, node);

        else if (node.NodeType == XmlNodeType.Element)
        {
          switch (node.LocalName)
          {
            // Inside a varlistentry the term is bold and followed by a soft break, and the
            // listitem text follows as italic with four leading spaces.
            case "term":
              para.Add(new Chunk(NormalizeText(node.InnerText),
                FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.BOLD)));
              para.Add(RtfDirectContent.DirectSoftLinebreak);
              break;

            case "listitem":
              para.Add(new Chunk("    " + NormalizeText(node.InnerText),
                FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.ITALIC)));
              break;

            case "subscript":
              para.Add(new Chunk(NormalizeText(node.InnerText)).SetTextRise(-5));
              break;

            case "superscript":
              para.Add(new Chunk(NormalizeText(node.InnerText)).SetTextRise(5));
              break;

            case "emphasis":
              if ((node.ChildNodes.Count == 1) && (node.ChildNodes[0].LocalName == "emphasis"))
                RenderNodes(para, node.ChildNodes);

              else if (node.InnerText.Length > 0)
              {
                // Same bold and italic rules as the cell overload, but in the normal style's font
                // and size.
                if ((node.Attributes["role"] != null) && (node.Attributes["role"].Value == "strong"))
                {
                  XmlNode parent = node.SelectSingleNode(
                    "ancestor::*[local-name() = 'emphasis' and not(@role)]");

                  if (parent != null)
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size,
                        Font.BOLDITALIC)));
                  }

                  else
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.BOLD)));
                  }
                }

                else
                {
                  XmlNode parent = node.SelectSingleNode(
                    "ancestor::*[local-name() = 'emphasis' and @role = 'strong']");

                  if (parent != null)
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size,
                        Font.BOLDITALIC)));
                  }

                  else
                  {
                    para.Add(new Chunk(NormalizeText(node.InnerText),
                      FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.ITALIC)));
                  }
                }
              }

              break;

            case "link":
              string target = node.Attributes["linkend"].Value;

              if (!mIncludeLinks && !(target.StartsWith("http:") || target.StartsWith("https:")))
                para.Add(new Chunk(NormalizeText(node.InnerText)));

              else
              {
                Anchor link = new Anchor(NormalizeText(node.InnerText),
                  FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size));

                if (node.Attributes["linkend"] != null)
                  link.Reference = target;

                para.Add(link);
              }

              break;

            case "mediaobject":
              para.Add(RenderImage(node));
              break;

            case "bridgehead":
              string renderAs = node.Attributes["renderas"].Value;

              if (renderAs == "other")
              {
                para.Add(RenderParagraph(node, mTitleStyle));
                break;
              }

              int level = Convert.ToInt32(renderAs.Substring(4, 1));

              para.Add(RenderParagraph(node, mHeadingStyles[level - 1]));
              break;

            case "para":
              if (!node.HasChildNodes && (node.Attributes["class"] != null) &&
                (node.Attributes["class"].Value == "injected"))
              {
                break;
              }

              para.Add(RenderParagraph(node));
              break;

            case "informaltable":
              // RenderTable's result is added as it is here, including a null for a table with no
              // columns.
              para.Add(RenderTable(node));
              break;

            case "programlisting":
              para.Add(RenderListing(node));
              break;

            case "itemizedlist":
              para.Add(RenderList(false, node));
              break;

            case "orderedlist":
              para.Add(RenderList(true, node));
              break;

            case "simplelist":
              para.Add(RenderSimpleList(node));
              break;
          }
        }
      }
    }

    /// <summary>
    /// Handles two instructions: "lb" adds a soft line break, and "twfield" adds a field chosen by
    /// its name pseudo-attribute. Any other instruction adds nothing.
    /// </summary>
    private void RenderProcessingInstruction(ITextElementArray para, XmlNode node)
    {
      // Handle fields.
      if (node.Name == "lb")
        para.Add(RtfDirectContent.DirectSoftLinebreak);

      else if (node.Name == "twfield")
      {
        // The name is read from the instruction text: for name="page-count", the index of name="
        // plus its 6 characters points at the value, which ends at the next quote.
        string field = node.Value.Substring(node.Value.IndexOf("name=\"") + 6);
        field = field.Substring(0, field.IndexOf('"'));

        switch (field)
        {
          case "short-date":
            // Date and time fields are fixed text taken from the clock and the current culture
            // when the file is built; page number and page count are RTF fields that the word
            // processor fills in.
            para.Add(new Chunk(DateTime.Now.ToShortDateString()));
            break;

          case "long-date":
            para.Add(new Chunk(DateTime.Now.ToLongDateString()));
            break;

          case "short-time":
            para.Add(new Chunk(DateTime.Now.ToShortTimeString()));
            break;

          case "long-time":
            para.Add(new Chunk(DateTime.Now.ToLongTimeString()));
            break;

          case "page-number":
            para.Add(new RtfPageNumber());
            break;

          case "page-count":
            para.Add(new RtfTotalPageNumber());
            break;

          case "document-title":
            para.Add(new Chunk(mTitleText));
            break;
        }
      }
    }

    /// <summary>
    /// Builds a bullet or numbered list. The numeration attribute switches it to upper or lower
    /// letters, or replaces it with a RomanList. Nested lists inside an item are kept out of the
    /// item's own content and rendered after it into the same list.
    /// </summary>
    private ITextElementArray RenderList(bool numbered, XmlNode node)
    {
      List list = new List(numbered);

      if (node.Attributes["numeration"] != null)
      {
        switch (node.Attributes["numeration"].Value)
        {
          case "upperalpha":
            list.Lowercase = false;
            list.Lettered = true;
            list.Numbered = false;
            break;

          case "loweralpha":
            list.Lowercase = true;
            list.Lettered = true;
            list.Numbered = false;
            break;

          case "upperroman":
            list = new RomanList();
            list.Lowercase = false;
            list.Numbered = false;
            break;

          case "lowerroman":
            list = new RomanList();
            list.Lowercase = true;
            list.Numbered = false;
            break;
        }
      }

      // First is the number of the first item, 1 without the attribute. The package's lettered
      // list throws when an item's number is below 1; the RTF list numbers from 1 either way.
      if (node.Attributes["startingnumber"] != null)
        list.First = Convert.ToInt32(node.Attributes["startingnumber"].Value);

      else
        list.First = 1;

      // SymbolIndent and IndentationLeft are in points: the marker sits 10 points before the text,
      // which starts 28 points in.
      list.SymbolIndent = 10;
      list.IndentationLeft = 28;

      foreach (XmlNode item in node.ChildNodes)
      {
        if (item.LocalName == "listitem")
        {
          ListItem listItem = new ListItem();
          Paragraph para = new Paragraph(String.Empty, mListStyle);

          para.Clear();

          // Takes every child element except nested lists; text nodes placed directly in the
          // listitem are not selected.
          XmlNodeList innerNodes = item.SelectNodes(
            "*[local-name() != 'itemizedlist' and local-name() != 'orderedlist']");

          // One para, or one para followed by an empty "injected" para, is rendered straight into
          // the ListItem, so the item holds plain text and no nested paragraph.
          if ((innerNodes.Count == 1) && (innerNodes.Item(0).LocalName == "para"))
            RenderNodes(listItem, innerNodes.Item(0).ChildNodes);

          else
          {
            XmlNode lastNode = innerNodes.Item(innerNodes.Count - 1);

            if ((innerNodes.Count == 2) && (innerNodes.Item(0).LocalName == "para") &&
              (lastNode.LocalName == "para") && !lastNode.HasChildNodes &&
              (lastNode.Attributes["class"] != null) && (lastNode.Attributes["class"].Value == "injected"))
            {
              RenderNodes(listItem, innerNodes.Item(0).ChildNodes);
            }

            else
              RenderNodes(listItem, innerNodes);
          }

          list.Add(listItem);

          innerNodes = item.SelectNodes(
            "*[local-name() = 'itemizedlist' or local-name() = 'orderedlist']");

          // Nested lists go through the ITextElementArray overload with the list itself as the
          // container, so each becomes a sub-list after the item that held it.
          if (innerNodes.Count > 0)
            RenderNodes(list, innerNodes);
        }
      }

      return list;
    }

    /// <summary>
    /// Each child of the variablelist becomes its own normal-style paragraph, added to the document
    /// in order, with its term and listitem formatted by the ITextElementArray overload.
    /// </summary>
    private void RenderVariableList(Document doc, XmlNode node)
    {
      Paragraph para = new Paragraph();

      foreach (XmlNode variableListEntry in node.ChildNodes)
      {
        para = new Paragraph(String.Empty, mNormalStyle);
        para.Clear();

        RenderNodes(para, variableListEntry.ChildNodes);

        doc.Add(para);
      }
    }

    private ITextElementArray RenderSimpleList(XmlNode node)
    {
      // A "vert" list uses a single space as its marker and renders each member into a list-style
      // paragraph; any other type uses a "-" marker in the Symbol font and the normal style
      // through RenderParagraph.
      if ((node.Attributes["type"] != null) && (node.Attributes["type"].Value == "vert"))
      {
        List list = new List(false);

        list.Symbol = new Chunk(" ");
        list.SymbolIndent = 10;
        list.IndentationLeft = 18;

        foreach (XmlNode listItem in node.ChildNodes)
        {
          ListItem item = new ListItem();
          Paragraph para = new Paragraph(String.Empty, mListStyle);

          para.Clear();

          RenderNodes(para, listItem.ChildNodes);
          item.Add(para);
          list.Add(item);
        }

        return list;
      }

      else
      {
        List list = new List(false);
        Font symbolStyle = new Font(Font.SYMBOL);

        list.Symbol = new Chunk("-", symbolStyle);
        list.SymbolIndent = 10;
        list.IndentationLeft = 18;

        foreach (XmlNode listItem in node.ChildNodes)
        {
          Paragraph para = RenderParagraph(listItem);
          ListItem item = new ListItem(para);

          list.Add(item);
        }

        return list;
      }
    }

    /// <summary>
    /// Renders only sections that have a title: the title becomes a subheading, and every other
    /// child node, text included, goes through the Document overload. A section without a title
    /// adds nothing.
    /// </summary>
    private void RenderSection(Document doc, XmlNode section)
    {
      XmlNode title = section.SelectSingleNode("d:title", mNsMgr);

      if (title != null)
      {
        Paragraph heading = new Paragraph(title.InnerText, mSubheadingStyle);

        doc.Add(heading);

        XmlNodeList paras = section.SelectNodes("node()[local-name() != 'title']", mNsMgr);

        RenderNodes(doc, paras);
      }
    }

    /// <summary>
    /// Starts each topic on a new page with a heading in mHeadingStyles[depth]. An article's
    /// heading is the "ReferenceOverview" text instead of its title. A d:title child must exist,
    /// because InnerText is read from it. Order: heading, inline sections, trial notice, then
    /// subtopics one level deeper.
    /// </summary>
    private void RenderTopic(Document doc, XmlNode topic, int depth)
    {
      doc.NewPage();

      XmlNode title = topic.SelectSingleNode("d:title", mNsMgr);
      string clean = title.InnerText;

      if (topic.LocalName == "article")
        clean = mTextMap["ReferenceOverview"];

      if (clean != null)
      {
        Paragraph heading = new Paragraph(clean, mHeadingStyles[depth]);

        // The xml:id is looked up with the XML namespace URI, and its value becomes the name of an
        // anchor added inside the heading.
        if (topic.Attributes["id", "http://www.w3.org/XML/1998/namespace"] != null)
        {
          Anchor anchor = new Anchor();

          anchor.Name = topic.Attributes["id", "http://www.w3.org/XML/1998/namespace"].Value;
          heading.Add(anchor);
        }

        doc.Add(heading);
      }

      XmlNodeList inlineSections = topic.SelectNodes("d:section[@role='inline']", mNsMgr);

      foreach (XmlNode section in inlineSections)
      {
        RenderSection(doc, section);
      }

      // The notice is added after every topic, subtopics included, for both trial and beta
      // licenses.
      if (mLicense.LicenseType == LicenseType.Trial || mLicense.LicenseType == LicenseType.Beta)
        RenderTrialNotice(doc);

      XmlNodeList topics = topic.SelectNodes("d:section[@role='topic']", mNsMgr);

      foreach (XmlNode subTopic in topics)
      {
        RenderTopic(doc, subTopic, depth + 1);
      }
    }

    private void RenderTrialNotice(Document doc)
    {
      Paragraph paragraph = new Paragraph();

      paragraph = new Paragraph("Notice", mSubheadingStyle);
      doc.Add(paragraph);

      paragraph = new Paragraph("This document was created with the trial version of TechWriter.  This notice is removed once a valid license is purchased.  Visit www.jaltetor.example for purchase options.", mNormalStyle);
      doc.Add(paragraph);
    }

    /// <summary>
    /// Writes the RTF file. Style settings are applied before the styles are registered with the
    /// writer, and the writer is created before the document is opened. The temporary folder is
    /// removed in finally, whether the build succeeds or fails.
    /// </summary>
    public override void Publish(TechWriterLicense license, ISettings settings, string input,
      SortedDictionary<string, string> textMap, string imageFolder, XmlDocument styles)
    {
      if (license == null)
        throw new ArgumentNullException("license");
      if (settings == null)
        throw new ArgumentNullException("settings");
      if (input == null)
        throw new ArgumentNullException("input");

      if (!IsFileNameValid(FileName))
        throw new ApplicationException("The output file name contains invalid characters.");

      SetStyle("Heading1", styles, mHeadingStyles[0]);
      SetStyle("Heading2", styles, mHeadingStyles[1]);
      SetStyle("Heading3", styles, mHeadingStyles[2]);
      SetStyle("Heading4", styles, mHeadingStyles[3]);
      SetStyle("CodeListing", styles, mExampleStyle);
      SetStyle("Normal", styles, mNormalStyle);
      SetStyle("TocTitle", styles, mTocTitleStyle);
      SetStyle("Toc1", styles, mTocStyles[0]);
      SetStyle("Toc2", styles, mTocStyles[1]);
      SetStyle("Toc3", styles, mTocStyles[2]);
      SetStyle("Toc4", styles, mTocStyles[3]);
      SetStyle("Title", styles, mTitleStyle);
      SetStyle("Subheading", styles, mSubheadingStyle);
      SetStyle("Footer", styles, mFooterStyle);
      SetStyle("Header", styles, mHeaderStyle);
      // The list and table cell styles take the "Normal" attribute set, so the stylesheet cannot
      // size them on their own.
      SetStyle("Normal", styles, mListStyle);
      SetStyle("Normal", styles, mTableCellStyle);
      SetStyle("TableHeading", styles, mTableHeaderStyle);

      string workingFolder = null;

      mTextMap = textMap;

      try
      {
        FontFactory.RegisterDirectories();

        // Create a uniquely named temporary folder.
        //
        workingFolder = Path.GetTempFileName();

        // GetTempFileName creates an empty file with a unique name; deleting it and creating a
        // directory at the same path gives a unique working folder.
        File.Delete(workingFolder);
        Directory.CreateDirectory(workingFolder);

        // Generate the RTF-specific Docbook output.
        //
        Transform(input, "GenerateRtf.xslt", workingFolder + "\\techwriter.xml", null);

        // Assigned after the transform and before any rendering; RenderImage, RenderCell and
        // RenderTopic read these fields.
        mImagePath = imageFolder;
        mLicense = license;
        Document doc = new Document();
        // The port's writer leaves its stream open when the document closes, so it is closed here.
        FileStream docStream = new FileStream(OutputFolder + "\\" + FileName, FileMode.Create, FileAccess.Write);
        RtfWriter2 docWriter = RtfWriter2.GetInstance(doc, docStream);

        // We must define our styles here if we want to use them because iText-RTF seems to have
        // an efficiency problem with font mapping/looking up if styles aren't registered...
        //
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mListStyle);
        // Heading 4 is registered here; the first three headings and the normal style come from
        // the library's static members.
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mExampleStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mSubheadingStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mTableCellStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mTableHeaderStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mFooterStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mHeaderStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mTitleStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mTocTitleStyle);
        docWriter.GetDocumentSettings().RegisterParagraphStyle(mHeadingStyles[3]);
        docWriter.GetDocumentSettings().SetImagePdfConformance(false);
        docWriter.GetDocumentSettings().SetWriteImageScalingInformation(true);
        docWriter.GetDocumentSettings().SetImageWrittenAsBinary(false);
        // Image data is written as hex text, not binary, with scaling information, and the writer
        // caches its data on disk.
        docWriter.GetDocumentSettings().SetDataCacheStyle(RtfDataCache.CACHE_DISK);

        for (int ndx = 0; ndx < mTocStyles.Length; ++ndx)
          docWriter.GetDocumentSettings().RegisterParagraphStyle(mTocStyles[ndx]);

        doc.Open();

        // The same six sizes apply in both branches; landscape uses Rotate on each.
        if (mOrientation == "Portrait")
        {
          switch (mPageSize)
          {
            case "Letter":
              doc.SetPageSize(iTextSharp.text.PageSize.Letter);
              break;

            case "Legal":
              doc.SetPageSize(iTextSharp.text.PageSize.Legal);
              break;

            case "Executive":
              doc.SetPageSize(iTextSharp.text.PageSize.Executive);
              break;

            case "A3":
              doc.SetPageSize(iTextSharp.text.PageSize.A3);
              break;

            case "A4":
              doc.SetPageSize(iTextSharp.text.PageSize.A4);
              break;

            case "A5":
              doc.SetPageSize(iTextSharp.text.PageSize.A5);
              break;

            default:
              doc.SetPageSize(iTextSharp.text.PageSize.Letter);
              break;
          }
        }

        else
        {
          switch (mPageSize)
          {
            case "Letter":
              doc.SetPageSize(iTextSharp.text.PageSize.Letter.Rotate());
              break;

            case "Legal":
              doc.SetPageSize(iTextSharp.text.PageSize.Legal.Rotate());
              break;

            case "Executive":
              doc.SetPageSize(iTextSharp.text.PageSize.Executive.Rotate());
              break;

            case "A3":
              doc.SetPageSize(iTextSharp.text.PageSize.A3.Rotate());
              break;

            case "A4":
              doc.SetPageSize(iTextSharp.text.PageSize.A4.Rotate());
              break;

            case "A5":
              doc.SetPageSize(iTextSharp.text.PageSize.A5.Rotate());
              break;

            default:
              doc.SetPageSize(iTextSharp.text.PageSize.Letter.Rotate());
              break;
          }
        }

        // 54 points is three quarters of an inch on every side.
        doc.SetMargins(54, 54, 54, 54);

        XmlDocument stubXml = new XmlDocument();

        // With no resolver, loading the transformed file fetches no external DTD or entity.
        stubXml.XmlResolver = null;
        stubXml.Load(workingFolder + "\\techwriter.xml");

        XmlNode info = stubXml.SelectSingleNode("d:article/d:info", mNsMgr);

        // An article that holds inline sections is rendered as one topic; otherwise each topic
        // section is rendered on its own, and the title comes from the first of them.
        XmlNode inlineArticle = stubXml.SelectSingleNode(
          "d:article[d:section[@role='inline']]", mNsMgr);
        XmlNode title;

        if (inlineArticle != null)
          title = inlineArticle.SelectSingleNode("d:title", mNsMgr);

        else
          title = stubXml.SelectSingleNode("d:article/d:section[@role='topic']/d:title", mNsMgr);

        // If neither query finds a title, title is null and this line throws.
        mTitleText = title.InnerText;

        // Header and footer are set before any content is added, so they apply from the first
        // page.
        doc.Footer = RenderHeaderFooter(info, false);
        doc.Header = RenderHeaderFooter(info, true);

        XmlNodeList coverNodes = stubXml.SelectNodes("d:article/d:info/d:cover/node()", mNsMgr);

        // Cover content is rendered straight into the document before the table of contents, on
        // the first page, which gets an empty header and footer.
        if (coverNodes.Count > 0)
          RenderNodes(doc, coverNodes);

        if (IncludeToc)
        {
          doc.NewPage();

          Paragraph para = new Paragraph(mTextMap["ReferenceTableOfContents"], mTocTitleStyle);

          doc.Add(para);

          para = new Paragraph("x", mNormalStyle);
          para.Clear();

          // The field shows this text until the reader updates it in the word processor, which
          // then builds the table from the heading styles.
          RtfTableOfContents toc = new RtfTableOfContents(
            "Right-click here and select \"Update Field\" to see the table of contents.");

          para.Add(toc);
          doc.Add(para);
        }

        if (inlineArticle != null)
          RenderTopic(doc, inlineArticle, 0);

        else
        {
          XmlNodeList topics = stubXml.SelectNodes("d:article/d:section[@role='topic']", mNsMgr);

          foreach (XmlNode topic in topics)
          {
            // Topics start at depth 1 so their headings use the second heading style; an inline
            // article starts at 0 and uses the first.
            RenderTopic(doc, topic, 1);
          }
        }

        doc.Close();
        docStream.Close();
      }

      catch (FileNotFoundException)
      {
        // FileNotFoundException derives from IOException, so this clause must come before the
        // IOException one for it to be rethrown unchanged instead of wrapped.
        throw;
      }

      catch (IOException e)
      {
        // Any other I/O failure, for example the output file locked by another program, is
        // rethrown as an ApplicationException carrying the system message.
        throw new ApplicationException("TechWriter was unable to create the Word/RTF output" +
          " file due to the following system error:\n\n" + e.Message + "\n\nThis problem" +
          " is usually caused by having the document open in your word processor. Please" +
          " close your word processor and try the build again.");
      }

      catch (UnauthorizedAccessException e)
      {
        throw new ApplicationException("TechWriter was unable to create the Word/RTF output" +
          " file due to the following system error:\n\n" + e.Message + "\n\nThis problem" +
          " is usually caused by an invalid output folder. Please try a different output folder" +
          " and try the build again.");
      }

      finally
      {
        // Clean up the temporary folder if it exists.
        //
        if (workingFolder != null)
          Directory.Delete(workingFolder, true);
      }
    }

    /// <summary>
    /// Builds a borderless three-column table over the full width, 34/33/33, from the info
    /// annotations with roles header-left, -center and -right (or the footer ones). The first page
    /// gets an empty paragraph; left and right pages share the same table.
    /// </summary>
    private RtfHeaderFooterGroup RenderHeaderFooter(XmlNode info, bool header)
    {
      Table layout = new Table(3);

      layout.Border = Rectangle.NO_BORDER;
      layout.DefaultCellBorder = Rectangle.NO_BORDER;
      layout.Width = 100;
      layout.SetWidths(new int[] { 34, 33, 33 });

      Paragraph para = null;
      XmlNodeList nodes = null;
      Cell docCell = null;

      // The placeholder "x" is cleared at once, so a column without annotation content holds an
      // empty paragraph in the header or footer style.
      para = new Paragraph("x", (header ? mHeaderStyle : mFooterStyle));
      para.Clear();
      nodes = info.SelectNodes(
        String.Format("d:annotation[@role='{0}-left']/*", (header ? "header" : "footer")),
        mNsMgr);

      if (nodes != null)
      {
        // A lone para replaces the empty paragraph so its role alignment is kept; any other
        // content is rendered into the empty paragraph.
        if ((nodes.Count == 1) && (nodes[0].LocalName == "para"))
          para = RenderParagraph(nodes[0], (header ? mHeaderStyle : mFooterStyle));

        else
          RenderNodes(para, nodes);
      }

      docCell = new Cell(para);
      docCell.SetHorizontalAlignment("Left");
      layout.AddCell(docCell);

      para = new Paragraph("x", (header ? mHeaderStyle : mFooterStyle));
      para.Clear();
      nodes = info.SelectNodes(
        String.Format("d:annotation[@role='{0}-center']/*", (header ? "header" : "footer")),
        mNsMgr);

      if (nodes != null)
      {
        if ((nodes.Count == 1) && (nodes[0].LocalName == "para"))
          para = RenderParagraph(nodes[0], (header ? mHeaderStyle : mFooterStyle));

        else
          RenderNodes(para, nodes);
      }

      docCell = new Cell(para);
      docCell.SetHorizontalAlignment("Center");
      layout.AddCell(docCell);

      para = new Paragraph("x", (header ? mHeaderStyle : mFooterStyle));
      para.Clear();
      nodes = info.SelectNodes(
        String.Format("d:annotation[@role='{0}-right']/*", (header ? "header" : "footer")),
        mNsMgr);

      if (nodes != null)
      {
        if ((nodes.Count == 1) && (nodes[0].LocalName == "para"))
          para = RenderParagraph(nodes[0], (header ? mHeaderStyle : mFooterStyle));

        else
          RenderNodes(para, nodes);
      }

      docCell = new Cell(para);
      docCell.SetHorizontalAlignment("Right");
      layout.AddCell(docCell);

      RtfHeaderFooterGroup group = new RtfHeaderFooterGroup();

      group.SetHeaderFooter(new RtfHeaderFooter(new Paragraph(String.Empty, mNormalStyle)),
        RtfHeaderFooter.DISPLAY_FIRST_PAGE);
      group.SetHeaderFooter(new RtfHeaderFooter(layout), RtfHeaderFooter.DISPLAY_LEFT_PAGES);
      group.SetHeaderFooter(new RtfHeaderFooter(layout), RtfHeaderFooter.DISPLAY_RIGHT_PAGES);

      return group;
    }

    /// <summary>
    /// Copies one xsl:attribute-set, found by its name attribute, into a paragraph style. Only
    /// font-size, color, font-family, font-style and font-weight are read, and a missing set leaves
    /// the style as it is.
    /// </summary>
    private void SetStyle(string name, XmlDocument styles, RtfParagraphStyle style)
    {
      XmlNode defStyle = styles.SelectSingleNode(
        "/xsl:stylesheet/xsl:attribute-set[@name = '" + name + "']", mNsMgr);

      if (defStyle != null)
      {
        XmlNode setting = defStyle.SelectSingleNode("xsl:attribute[@name = 'font-size']",
          mNsMgr);

        if (setting != null)
          style.Size = ConvertToPoints(setting.InnerText);

        setting = defStyle.SelectSingleNode("xsl:attribute[@name = 'color']", mNsMgr);

        if (setting != null)
        {
          Color color = null;
          string text = setting.InnerText;

          if (text.StartsWith("#"))
          {
            // "#336699" gives 51, 102, 153. The "#" must be followed by at least six hex digits,
            // or Substring or Parse throws.
            color = new Color(Int32.Parse(text.Substring(1, 2), NumberStyles.AllowHexSpecifier),
              Int32.Parse(text.Substring(3, 2), NumberStyles.AllowHexSpecifier),
              Int32.Parse(text.Substring(5, 2), NumberStyles.AllowHexSpecifier));
          }

          else
          {
            // Any other text is taken as a known color name; FromName gives all-zero channels for
            // a name it does not know, so the text turns black.
            System.Drawing.Color gdipColor = System.Drawing.Color.FromName(text);

            color = new Color((int)gdipColor.R, (int)gdipColor.G, (int)gdipColor.B);
          }

          style.SetColor(color);
        }

        setting = defStyle.SelectSingleNode("xsl:attribute[@name = 'font-family']", mNsMgr);

        if (setting != null)
        {
          string text = setting.InnerText;
          int comma = text.IndexOf(',');
          // Only the first family of a list is kept: "Arial, sans-serif" gives "Arial".
          style.SetFontName(comma >= 0 ? text.Substring(0, comma) : text);
        }

        setting = defStyle.SelectSingleNode("xsl:attribute[@name = 'font-style']", mNsMgr);

        // NORMAL is 0, BOLD 1, ITALIC 2 and BOLDITALIC 3 in iTextSharp, so italic adds 2 and bold
        // adds 1: italic bold gives 3.
        int fontStyle = Font.NORMAL;

        if (setting != null)
        {
          if (setting.InnerText == "italic")
            fontStyle += Font.ITALIC;
        }

        setting = defStyle.SelectSingleNode("xsl:attribute[@name = 'font-weight']", mNsMgr);

        if (setting != null)
        {
          if (setting.InnerText == "bold")
            fontStyle++;
        }

        // Runs whenever the set exists, so a set without font-style or font-weight resets the
        // style to normal, even for styles the constructor made bold.
        style.SetStyle(fontStyle);
      }
    }
  }
}
