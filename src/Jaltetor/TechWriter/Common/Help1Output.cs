/*
 * Publishes the documentation as a compiled HTML Help file. Publish fills the style placeholders
 * of a CSS template from the styles document and transforms the input with an XSLT into one HTML
 * stream in a temporary folder. It then splits that stream into the snippet files the stream
 * names, and writes a .hhp project listing every file, the options and the window definition.
 * CompileHtmlHelp compiles the project on a separate thread and reports back only through the
 * shared mCompileErrors and mCompileResult fields; a non-null result becomes an
 * ApplicationException. The temporary folder is deleted in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Microsoft.Win32;

namespace Jaltetor.TechWriter.Common {
	public partial class Help1Output : Output {

		const int MAX_PATH = 260;

		// **************************************************
		// Constructors
		// **************************************************

		public Help1Output(string name, string fileName) : this() {
      if (name == null) {
        throw new ArgumentNullException("name");
      }
      if (fileName == null) {
        throw new ArgumentNullException("fileName");
      }
			Name = name;
      // The given extension is replaced by .chm and any directory part is dropped, so "Guide.doc"
      // and "Guide" both become "Guide.chm".
      FileName = Path.GetFileNameWithoutExtension(fileName) + ".chm";
		}

		public Help1Output() {
		  // Index and search are both on by default; the two-argument constructor chains here
		  // before setting the name.
		  IncludeIndex = true;
		  IncludeSearch = true;
		}

		// **************************************************
		// Member variables
		// **************************************************

		bool mIncludeIndex;
    bool mIncludeSearch;

    StringBuilder mCompileErrors;
    string mCompileResult;
    
		// **************************************************
		// Properties
		// **************************************************

		public bool IncludeIndex {
			get { return mIncludeIndex; }
			set { mIncludeIndex = value; }
		}

    public bool IncludeSearch {
      get { return mIncludeSearch; }
      set { mIncludeSearch = value; }
    }

    public override string FileName {
      get { return base.FileName; }
      set {
        base.FileName = value;
      }
    }

		// **************************************************
		// PropertyControl
		// **************************************************

		public override Control PropertyControl {
			get {
				// Each read creates a new editor control bound to this output.
				return new Help1Group(this);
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
			RegistryKey key = null;
			StreamWriter writer = null;
			StreamReader reader = null;
			Process process = null;
			TextWriter projectFile = null;
      // This listing runs before the try block, so a missing image folder fails before any
      // temporary folder exists. Every file found is added to the project's [FILES] section below
      // by its full path.
      string[] imageFiles = Directory.GetFiles(imageFolder);
      
			try {
				string text = Output.GetResourceText("GeneratedStyles.css");
				// Each child of the styles root is one named style, and its "attribute" children
				// become CSS declarations. For example, a style named "Heading" with an attribute
				// "color" of "red" replaces "${tw_heading_style}" in the template with "color:
				// red;\n". Placeholders with no matching style stay in the text.
				XmlNodeList list = styles.SelectNodes("/*/*");
				foreach (XmlNode node in list) {
					string name = node.Attributes["name"].Value;
					StringBuilder buffer = new StringBuilder();
					foreach (XmlNode child in node.ChildNodes) {
						if (child.LocalName == "attribute") {
							string attributeName = child.Attributes["name"].Value;
							string attributeValue = child.InnerText;
							buffer.Append(attributeName);
							buffer.Append(": ");
							buffer.Append(attributeValue);
							buffer.Append(";\n");
						}
					}
					text = text.Replace("${tw_" + name.ToLower() + "_style}", buffer.ToString());
				}

        // Create a folder
        temp = Path.GetTempFileName();
        File.Delete(temp);
        Directory.CreateDirectory(temp);

        // Copy the default CSS file
        CopyResource("Help1Styles.css", temp);

				// Write out the custom file
				File.WriteAllText(Path.Combine(temp, "GeneratedStyles.css"), text);
        
        // Copy tab images
        if (File.Exists(imageFolder + "\\AllScreen.gif")) {
          CopyResource("TopTab.gif", temp);
          CopyResource("BottomTab.gif", temp);
        }
        
        XsltArgumentList arguments = new XsltArgumentList();
        // Trial and Beta licenses both pass "trial" to the stylesheet; every other license passes
        // "full".
        arguments.AddParam("license", "", (license.LicenseType == LicenseType.Trial || license.LicenseType == LicenseType.Beta) ? "trial" : "full");
        if (textMap != null) {
          // A text map, when given, must contain all three keys; otherwise the indexer throws
          // KeyNotFoundException.
          arguments.AddParam("tocText", "", textMap["ReferenceTableOfContents"]);
          arguments.AddParam("indexText", "", textMap["ReferenceIndex"]);
          arguments.AddParam("overviewText", "", textMap["ReferenceOverview"]);
        }

        Transform(input, "GenerateHelp1.xslt", temp + "\\techwriter.html", arguments);
        
        projectFile = new StreamWriter(temp + "\\techwriter.hhp");
        projectFile.WriteLine("[FILES]");
        projectFile.WriteLine(temp + "\\GeneratedStyles.css");
        projectFile.WriteLine(temp + "\\Help1Styles.css");
        
        if (File.Exists(imageFolder + "\\AllScreen.gif")) {
          projectFile.WriteLine(temp + "\\TopTab.gif");
          projectFile.WriteLine(temp + "\\BottomTab.gif");
        }
        
        foreach (string imageFile in imageFiles) {
          projectFile.WriteLine(imageFile);
        }

        reader = new StreamReader(temp + "\\techwriter.html");
        string line = reader.ReadLine();
        
        // Search for the beginning of a snippet
        string first = null;
        // A line that starts with the snip marker closes the current file and opens a new one,
        // named by the text between the marker and "</DIV>". For "<DIV
        // class=\"snip\">intro.html</DIV><p>x</p>", start is 18, fileName is "intro.html", and
        // "<p>x</p>" becomes the first line of that file. Later lines go to the most recently
        // opened file.
        while (line != null) {
          if (line.StartsWith("<DIV class=\"snip\">")) {
            if (writer != null) {
              writer.Close();
            }

            // Open a new snippet file
            int start = line.IndexOf('>') + 1;
            int end = line.IndexOf("</DIV>");
            string fileName = line.Substring(start, end - start);
            line = line.Substring(end + 6);
            // The first snippet whose name ends in .html becomes both the default topic and the
            // home page of the MsdnHelp window.
            if (first == null) {
              if (fileName.EndsWith(".html")) {
                first = fileName;
              }
            }

            // Write a new output file
            string snippetFileName = temp + "\\" + fileName;
            projectFile.WriteLine(snippetFileName);
            writer = new StreamWriter(snippetFileName);
          }
          writer.WriteLine(line);
          line = reader.ReadLine();
        }
        if (writer != null) {
          writer.Close();
        }
        reader.Close();

        projectFile.WriteLine("[OPTIONS]");
        projectFile.WriteLine("Title=" + settings.Title);
        projectFile.WriteLine("Binary TOC=Yes");
        projectFile.WriteLine("Compatibility=1.1 or later");
        // The compiled file goes straight into the output folder, while the project and all its
        // sources stay in the temporary folder.
        projectFile.WriteLine("Compiled file=" + OutputFolder + "\\" + FileName);
        projectFile.WriteLine("Default Window=MsdnHelp");
        projectFile.WriteLine("Default topic=" + first);
        projectFile.WriteLine("Display compile progress=No");
        projectFile.WriteLine("Error log file=techwriter.log");
        
        if (mIncludeSearch) {
          projectFile.WriteLine("Full-text search=Yes");
        }

        string hhkFileName = "";
        // When the index is off, the window definition below gets an empty index field.
        if (mIncludeIndex) {
          projectFile.WriteLine("Index file=techwriter.hhk");
          hhkFileName = "techwriter.hhk";
        }
        projectFile.WriteLine("Language=0x409 English (United States)");
        projectFile.WriteLine("Contents file=techwriter.hhc");
        projectFile.WriteLine("");
        projectFile.WriteLine("[WINDOWS]");
        string buttonStyles = "0x42120";
        // Turning on search selects a different set of window button flags; the values are written
        // as given.
        if (mIncludeSearch)
          buttonStyles = "0x62520";
          
        // The button flags are the tenth field. The title is inserted unescaped, so a quote in it
        // would break the field list.
        projectFile.WriteLine("MsdnHelp=\"" + settings.Title + "\",\"techwriter.hhc\",\"" + hhkFileName + "\",\"" + first + "\",\"" + first + "\",,,,," + buttonStyles + ",220,0x387e,[86,51,872,558],,,,,,,0");
        projectFile.WriteLine("");
        projectFile.WriteLine("[INFOTYPES]");

        // The project file is closed and cleared before compiling, so the compiler reads the
        // complete project and the finally block does not close it a second time.
        projectFile.Close();
        projectFile = null;
        
        // The compile runs on its own STA thread. Join blocks until that thread ends, so
        // mCompileResult is read only after CompileHtmlHelp has set it.
        Thread t = new Thread(
					delegate() { CompileHtmlHelp(temp + "\\techwriter.hhp"); });
				t.SetApartmentState(ApartmentState.STA);
				t.Start();
				t.Join();
        if (mCompileResult != null) {
          throw new ApplicationException(mCompileResult);
        }
			} catch (PathTooLongException ex) {
				throw new ApplicationException(ex.Message, ex);
			} finally {
				if (projectFile != null) {
					projectFile.Close();
				}
				if (process != null) {
					process.Close();
				}
				if (writer != null) {
					writer.Close();
				}
				if (reader != null) {
					reader.Close();
				}
        
				if (temp != null) {
					try {
            // A failure to delete the temporary folder is rethrown only when the compile
            // succeeded; after a compile error, the compile message is the one that propagates.
            Directory.Delete(temp, true);
					} catch (IOException ex) {
						// Ignore IO errors
            if (mCompileResult == null) {
              throw ex;
            }
					}
				}
        if (key != null) {
          key.Close();
        }
			}
		}

    /// <summary>
    /// Resets both shared fields first, so results from an earlier Publish never carry over, then
    /// compiles the project. A return value other than 1 counts as failure and is reported with the
    /// collected error text; a missing compiler library produces an installation message instead.
    /// The working directory saved beforehand is restored once either of these outcomes is handled.
    /// </summary>
    void CompileHtmlHelp(string projectFile) {
      mCompileErrors = new StringBuilder();
      mCompileResult = null;
      string saveDir = Directory.GetCurrentDirectory();
      HtmlHelpData data = new HtmlHelpData();
      // The structure's own size is stored in it before the call.
      data.SizeIn = Marshal.SizeOf(data);
      try {
        int result = Help1Output.HHA_CompileHHP(projectFile, ReportCompileError, ReportCompileStatus, ref data);
        if (result != 1) {
          mCompileResult = "TechWriter was unable to create the HTML Help file due to the following compiler error:\n\n" + mCompileErrors.ToString().Trim() + "\n\nThis problem is usually caused by having the file open for viewing. Please close the HTML Help file and try the build again.";
        }
      } catch (DllNotFoundException) {
        mCompileResult = "Unable to build '" + Name +
          "' output.\n\nIn order to create HTML Help Files you must first install the\nHTML Help Workshop SDK. Visit http://www.jaltetor.example/htmlhelp-info.aspx\nfor download details.";
      }
      Directory.SetCurrentDirectory(saveDir);
    }

    int ReportCompileError(string message) {
      // The compiler calls this for each error; messages accumulate in order and are trimmed into
      // mCompileResult on failure.
      mCompileErrors.Append(message);
      return 1;
    }

    int ReportCompileStatus(string message) {
      // Status messages are discarded; like the error callback, this returns 1.
      return 1;
    }
  }
}
