/*
 * Publishes in two steps. First the input is transformed with an XSLT into a report definition in
 * a temporary folder, with the layout options, styles and image folder passed as parameters.
 * Report then loads that definition and publishes it into the output folder. The option properties
 * only hold values until Publish hands them to the stylesheet. Known failures are turned into
 * ApplicationException messages, and the temporary folder is removed whether or not publishing
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using Obmevel.Report;

namespace Jaltetor.TechWriter.Common {
	/// <summary>
	/// Publishes documentation as an XPS file by transforming the input to a report definition and
	/// rendering it with Obmevel Report.
	/// </summary>
	public class XpsOutput : Output {

		// **************************************************
		// Constructors
		// **************************************************

		public XpsOutput(string name, string fileName) : this() {
      if (name == null) {
        throw new ArgumentNullException("name");
      }
      if (fileName == null) {
        throw new ArgumentNullException("fileName");
      }
			Name = name;
      // The extension is replaced by .xps and any directory part is dropped, so "Manual.pdf"
      // becomes "Manual.xps".
      FileName = Path.GetFileNameWithoutExtension(fileName) + ".xps";
		}

		public XpsOutput() {
		  // Index, table of contents and bookmarks are on by default; cell borders, page size and
		  // orientation take their defaults from the field initializers.
		  IncludeIndex = true;
			IncludeToc = true;
      IncludeBookmarks = true;
		}

		// **************************************************
		// Member variables
		// **************************************************

    bool mIncludeIndex;
    bool mIncludeToc;
    bool mIncludeBookmarks;
    /// <summary>
    /// These defaults are set in the field initializers rather than in a constructor, so both
    /// constructors share them.
    /// </summary>
    bool mIncludeTableCellBorders = true;
    string mPageSize = "Letter";
    string mOrientation = "Portrait";

		// **************************************************
		// Properties
		// **************************************************

    public string Orientation {
      get { return mOrientation; }
      set { mOrientation = value; }
    }
    
    public bool IncludeBookmarks {
      get { return mIncludeBookmarks; }
      set { mIncludeBookmarks = value; }
    }

    public bool IncludeIndex {
      get { return mIncludeIndex; }
      set { mIncludeIndex = value; }
    }

    public bool IncludeToc {
      get { return mIncludeToc; }
      set { mIncludeToc = value; }
    }

    public bool IncludeTableCellBorders {
      get { return mIncludeTableCellBorders; }
      set { mIncludeTableCellBorders = value; }
    }

    public string PageSize {
      get { return mPageSize; }
      set { mPageSize = value; }
    }

    public override string FileName {
      get { return base.FileName; }
      set { base.FileName = value; }
    }

		// **************************************************
		// PropertyControl
		// **************************************************

		public override Control PropertyControl {
			get {
        // Each read returns a new editor control bound to this output.
        return new XpsGroup(this);
			}
    }
    
		// **************************************************
		// Publish
		// **************************************************

		public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder, XmlDocument styles) {
			if (license == null) {
				throw new ArgumentNullException("license");
			}
			if (settings == null) {
				throw new ArgumentNullException("settings");
			}
			if (input == null) {
				throw new ArgumentNullException("input");
			}

			if (!Output.IsFileNameValid(FileName)) {
				throw new ApplicationException("The output file name contains invalid characters.");
			}

			// Create a temporary folder
			string temp = null;
      Stream output = null;
      Report report = null;

			try {
          // Create a folder
          temp = Path.GetTempFileName();
          File.Delete(temp);
          Directory.CreateDirectory(temp);

          XsltArgumentList arguments = new XsltArgumentList();
          arguments.AddParam("includeIndex", "", IncludeIndex);
          arguments.AddParam("includeToc", "", IncludeToc);
          arguments.AddParam("includeBookmarks", "", IncludeBookmarks);
          arguments.AddParam("includeTableCellBorders", "", IncludeTableCellBorders);
          arguments.AddParam("imageFolder", "", imageFolder);
          arguments.AddParam("license", "", (license.LicenseType == LicenseType.Trial || license.LicenseType == LicenseType.Beta) ? "trial" : "full");
          // The styles reach the stylesheet as a node set of the document's children, not as CSS
          // text.
          arguments.AddParam("styles", "", styles.CreateNavigator().SelectChildren(XPathNodeType.All));
          // Page size and orientation are passed as stored, with no check on their values here.
          arguments.AddParam("pageSize", "", mPageSize);
          arguments.AddParam("orientation", "", mOrientation);
          if (textMap != null) {
            // A text map, when given, must hold all three keys; a missing one throws
            // KeyNotFoundException.
            arguments.AddParam("tocText", "", textMap["ReferenceTableOfContents"]);
            arguments.AddParam("indexText", "", textMap["ReferenceIndex"]);
            arguments.AddParam("overviewText", "", textMap["ReferenceOverview"]);
          }

          Transform(input, "GeneratePdf.xslt", temp + "\\techwriter.xml", arguments);

          report = new Report();
          // Report loads the definition that the transform just wrote, so the two steps must run
          // in this order within the same temporary folder.
          report.Load(temp + "\\techwriter.xml");
          // The result is written directly to the output folder under FileName.
          report.Publish(OutputFolder + "\\" + FileName, FileFormat.XPS);
			} catch (OutOfMemoryException) {
				throw new ApplicationException("TechWriter was unable to create the XPS output due to insufficient memory. Either increase the amount of RAM on the system or try a different output type.");
      } catch (FileNotFoundException) {
        throw;
			} catch (IOException ex) {
				throw new ApplicationException("TechWriter was unable to create the XPS output file due to the following system error:\n\n" + ex.Message + "\n\nThis problem is usually caused by having the XPS open for viewing. Please close your XPS reader and try the build again.");
			} catch (UnauthorizedAccessException ex) {
				throw new ApplicationException("TechWriter was unable to create the XPS output file due to the following system error:\n\n" + ex.Message + "\n\nThis problem is usually caused by an invalid output folder. Please try a different output folder and try the build again.");
			} finally {
				if (output != null) {
					output.Close();
				}
				// IO errors while deleting the folder are ignored, so they do not replace the
				// outcome of publishing.
				if (temp != null) {
					try {
            Directory.Delete(temp, true);
					} catch (IOException) {
						// Ignore IO errors
					}
				}
			}
		}
	}
}
