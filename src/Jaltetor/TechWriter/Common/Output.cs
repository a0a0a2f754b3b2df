/*
 * Publishes a technical document as PDF or as a set of HTML pages, and opens the result in a
 * viewer. The abstract output type holds the name, output folder and file name, and gives its
 * subclasses shared helpers that run embedded XSLT stylesheets, copy embedded resources and launch
 * a viewer. Each concrete output checks its file name, builds an XsltArgumentList from its options
 * and transforms the input into a private temporary folder. It then produces the final files in
 * OutputFolder and deletes that folder. Settings must be assigned for an empty output folder to
 * take the settings path. Small helper types list languages, bind string lists for editing and
 * describe the available output kinds.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Subclasses supply the editing control and Publish. The static helpers here load stylesheets
    /// and resources from the executing assembly, adding the Jaltetor.TechWriter.Common. prefix to
    /// the name they are given.
    /// </summary>
    public abstract class Output
    {
        private string mName;
        private string mOutputFolder;
        private ISettings mSettings;
        private string mFileName;

        public abstract Control PropertyControl { get; }

        /// <summary>
        /// The editor attribute makes a property grid offer a folder picker for this value.
        /// </summary>
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string OutputFolder
        {
            get { return mOutputFolder; }
            set { mOutputFolder = value; }
        }

        public virtual string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }

        [Description("Name of source"), Category("Design")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The property is excluded from XML serialization and hidden from property grids, so it
        /// has to be assigned again after a saved output is loaded.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public ISettings Settings
        {
            get { return mSettings; }
            set {
                mSettings = value;
                if (value != null)
                {
                    // The settings path fills the output folder only when the folder is null,
                    // empty or whitespace. A folder already chosen is kept, and assigning null
                    // settings leaves the folder as it is.
                    if (mOutputFolder == null || mOutputFolder.Trim().Length == 0)
                    {
                        mOutputFolder = mSettings.Path;
                    }
                }
            }
        }

        /// <summary>
        /// Implementations turn the input document path into files under OutputFolder named by
        /// FileName. When textMap is given it must hold the keys ReferenceTableOfContents,
        /// ReferenceIndex and ReferenceOverview, because the dictionary indexer throws for a
        /// missing key.
        /// </summary>
        public abstract void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder, XmlDocument styles);
        
        protected static void Transform(string inputFile, string xslFile,
            string outputFile)
        {
            // An empty argument list leaves every stylesheet parameter at its default.
            Transform(inputFile, xslFile, outputFile, new XsltArgumentList());
        }

        protected static void Transform(string inputFile, string xslFile,
            string outputFile, XsltArgumentList arguments)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            Stream writer = null;

            try
            {
                // An existing output file is deleted first because File.OpenWrite does not
                // truncate, so a shorter result would otherwise leave the old file's tail behind.
                if (File.Exists(outputFile))
                {
                    File.Delete(outputFile);
                }
                writer = File.OpenWrite(outputFile);
                // xslFile names an embedded resource, while inputFile and outputFile are file
                // system paths.
                loadStylesheet(transform, xslFile);
                transform.Transform(inputFile, arguments, writer);
            }
            finally
            {
                // The stream is closed even when loading or transforming fails, so a partly
                // written output file can remain.
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// The resource is written into targetFolder under its own name, so TopTab.gif becomes
        /// targetFolder\TopTab.gif. The folder must already exist.
        /// </summary>
        public static void CopyResource(string resourceFile, string targetFolder)
        {
            Stream reader = null;
            Stream writer = null;

            try
            {
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                // resourceFile must name a resource embedded under the Jaltetor.TechWriter.Common
                // namespace. It is copied in 32 KB chunks until Read returns 0.
                reader = currentAssembly.GetManifestResourceStream(
                    "Jaltetor.TechWriter.Common." + resourceFile);
                writer = File.OpenWrite(targetFolder + "\\" + resourceFile);

                byte[] buffer = new byte[32768];
                int length = reader.Read(buffer, 0, buffer.Length);
                while (length > 0)
                {
                    writer.Write(buffer, 0, length);
                    length = reader.Read(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Reads a whole embedded text resource, such as HtmlTemplate.html for the default page
        /// template. StreamReader detects the encoding from a byte order mark and otherwise reads
        /// UTF-8.
        /// </summary>
        protected static string GetResourceText(string resourceFile)
        {
            StreamReader reader = null;

            try
            {
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                reader = new StreamReader(currentAssembly.GetManifestResourceStream(
                    "Jaltetor.TechWriter.Common." + resourceFile));
                return reader.ReadToEnd();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        private static void loadStylesheet(XslCompiledTransform transform, string stylesheet)
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            
            Stream stylesheetStream = currentAssembly.GetManifestResourceStream(
                "Jaltetor.TechWriter.Common." + stylesheet);
            // XsltSettings(false, true) disables the XSLT document() function and enables embedded
            // script blocks. The null resolver passed to Load means external imports and includes
            // are not resolved.
            XsltSettings settings = new XsltSettings(false, true);
            transform.Load(new XmlTextReader(stylesheetStream), settings, null);
            stylesheetStream.Close();
        }

        /// <summary>
        /// Returns the InnerText of the first node matching xpath relative to node, or an empty
        /// string when nothing matches. Callers therefore cannot tell a missing node from an empty
        /// one.
        /// </summary>
        protected static string SelectNodeText(XmlNode node, string xpath)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            
            node = node.SelectSingleNode(xpath);
            if (node != null)
            {
                return node.InnerText;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Writes an element of the form &lt;link url="..."&gt;text&lt;/link&gt; at the writer's
        /// current position.
        /// </summary>
        protected static void WriteLinkElement(XmlWriter writer, string text, Uri url)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            writer.WriteStartElement("link");
            writer.WriteAttributeString("url", url.ToString());
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// A null name counts as valid. Each character is checked against
        /// Path.GetInvalidFileNameChars, so "guide.pdf" passes while "out/guide.pdf" fails because
        /// of its separator.
        /// </summary>
        protected static bool IsFileNameValid(string name)
        {
            // Check for invalid characters
            string invalidChars = new string(Path.GetInvalidFileNameChars());
            if (name != null)
            {
                char[] chars = name.ToCharArray();
                for (int i=0; i < chars.Length; i++)
                {
                    if (invalidChars.IndexOf(chars[i]) != -1)
                    {
                        return false;
                    }
                }
            }

            // No invalid characters
            return true;
        }

        /// <summary>
        /// Shell execution with the Open verb is the default way to open the file. If the registry
        /// maps the file's extension to an open command, that command is run directly instead, with
        /// the file as its argument.
        /// </summary>
        public void LaunchViewer()
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            info.Verb = "Open";
            info.FileName = Path.Combine(OutputFolder, FileName);
            info.RedirectStandardError = false;
            info.RedirectStandardInput = false;
            info.RedirectStandardOutput = false;

            System.Diagnostics.Process process = null;
            RegistryKey root = null;
            RegistryKey fileTypeKey = null;
            RegistryKey commandKey = null;
            try
            {
                // Attempt to get start command properties from registry
                string extension = Path.GetExtension(FileName);
                // The default value under HKEY_CLASSES_ROOT\<extension> names the file type, and
                // that type's shell\Open\command default value holds the command line.
                root = Registry.ClassesRoot.OpenSubKey(extension);
                if (root != null)
                {
                    String fileType = root.GetValue("") as String;
                    if (fileType != null)
                    {
                        fileTypeKey = Registry.ClassesRoot.OpenSubKey(fileType);
                        if (fileTypeKey != null)
                        {
                            commandKey = fileTypeKey.OpenSubKey(@"shell\Open\command");
                            if (commandKey != null)
                            {
                                string startCommand = commandKey.GetValue("") as string;
                                if (startCommand != null)
                                {
                                    // A %1 placeholder is replaced by the full path, so
                                    // "viewer.exe" "%1" with folder C:\Out and file doc.pdf
                                    // becomes "viewer.exe" "C:\Out\doc.pdf".
                                    string actualCommand =
                                        String.Format(startCommand.Replace("%1", "{0}\\{1}"),
                                        OutputFolder, FileName).Trim();
                                    // A command without %1 gets the quoted path appended after a
                                    // space.
                                    if (startCommand.IndexOf("%1") == -1)
                                    {
                                        actualCommand = String.Format("{0} \"{1}\\{2}\"",
                                            startCommand.Trim(), OutputFolder, FileName);
                                    }

                                    // The executable ends at the first space, or just after the
                                    // closing quote when the command starts with a quote. For
                                    // "C:\Program Files\v.exe" "C:\Out\doc.pdf", index points at
                                    // the separating space, and Substring(index + 1) skips it to
                                    // leave the quoted path as the arguments.
                                    int index = actualCommand.IndexOf(' ');
                                    if (actualCommand.StartsWith("\""))
                                    {
                                        index = actualCommand.IndexOf('"', 1) + 1;
                                    }
                                    if (index != -1)
                                    {
                                        // A command can only be started directly with shell
                                        // execution off. The same flag later decides whether the
                                        // fallback open-with step is tried.
                                        info.UseShellExecute = false;
                                        info.FileName = actualCommand.Substring(0, index);
                                        info.Arguments = actualCommand.Substring(index + 1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException)
            {
                // Unable to get values from registry
            }

            // Launch the process
            try
            {
                process = new System.Diagnostics.Process();
                process.StartInfo = info;
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Unable to invoke the correct viewer...
                if (info.UseShellExecute)
                {
                    // ... try the open with dialog ...
                    try
                    {
                        // Shows the Windows Open With dialog for the file; on Unix, where the
                        // shell execution above cannot open a document, xdg-open opens it with the
                        // desktop's viewer. Returning here skips the exception, and the finally
                        // block still closes the keys.
                        if (Environment.OSVersion.Platform == PlatformID.Unix)
                            System.Diagnostics.Process.Start("xdg-open", "\"" + info.FileName + "\"");
                        else
                            System.Diagnostics.Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + info.FileName);
                        return;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // ... user declined to open with a separate executable
                    }
                }
                // This is reached when a direct registry command failed, so no fallback was tried,
                // or when the fallback itself failed.
                throw new ApplicationException("Unable to launch viewer application to view the output.");
            }
            finally
            {
                // The opened registry keys and the process object are released whether the launch
                // succeeded, fell back or threw.
                if (root != null)
                {
                    root.Close();
                }
                if (fileTypeKey != null)
                {
                    fileTypeKey.Close();
                }
                if (commandKey != null)
                {
                    commandKey.Close();
                }
                if (process != null)
                {
                    process.Close();
                }
            }
        }
    }

    /// <summary>
    /// PDF options become parameters for the embedded GeneratePdf.xslt stylesheet. The stylesheet
    /// writes an intermediate report definition, which is then published as the PDF.
    /// </summary>
    public class PdfOutput : Output
    {
        /// <summary>
        /// mIncludeIndex starts as false, but every constructor sets it to true through the
        /// parameterless constructor.
        /// </summary>
        private bool mIncludeIndex;
        private bool mIncludeToc = true;
        private bool mIncludeBookmarks = true;
        private bool mIncludeTableCellBorders = true;
        private bool mRepeatTableHeaders = true;
        private bool mKeepTableRowsSolid = true;
        private string mPageSize = "Letter";
        private string mOrientation = "Portrait";

        public PdfOutput(string name, string fileName) : this()
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            Name = name;
            // Only the base name is kept and .pdf is added, so "C:\docs\guide.xml" becomes
            // "guide.pdf" and the directory part is dropped.
            FileName = Path.GetFileNameWithoutExtension(fileName) + ".pdf";
        }

        public PdfOutput()
        {
            IncludeIndex = true;
            IncludeToc = true;
            IncludeBookmarks = true;
        }

        public string Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; }
        }

        public bool KeepTableRowsSolid
        {
            get { return mKeepTableRowsSolid; }
            set { mKeepTableRowsSolid = value; }
        }

        public bool RepeatTableHeaders
        {
            get { return mRepeatTableHeaders; }
            set { mRepeatTableHeaders = value; }
        }

        public bool IncludeBookmarks
        {
            get { return mIncludeBookmarks; }
            set { mIncludeBookmarks = value; }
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

        public override Control PropertyControl
        {
            // Each read builds a new PdfGroup bound to this output, so every caller gets a fresh
            // control.
            get { return new PdfGroup(this); }
        }

        public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder, XmlDocument styles)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (!IsFileNameValid(FileName))
            {
                throw new ApplicationException("The output file name contains invalid characters.");
            }

            string tempFolder = null;
            Stream stream = null;
            try
            {
                // A unique temporary file name is reserved, the file is deleted, and the name is
                // reused for a directory, giving a private working folder.
                tempFolder = Path.GetTempFileName();
                File.Delete(tempFolder);
                Directory.CreateDirectory(tempFolder);

                // Create the report
                XsltArgumentList list = new XsltArgumentList();
                list.AddParam("includeIndex", "", IncludeIndex);
                list.AddParam("includeToc", "", IncludeToc);
                list.AddParam("includeBookmarks", "", IncludeBookmarks);
                list.AddParam("includeTableCellBorders", "", IncludeTableCellBorders);
                list.AddParam("repeatTableHeaders", "", RepeatTableHeaders);
                list.AddParam("keepTableRowsSolid", "", KeepTableRowsSolid);
                list.AddParam("imageFolder", "", imageFolder);
                // Trial and Beta licenses pass "trial" to the stylesheet, and any other license
                // type passes "full".
                list.AddParam("license", "", license.LicenseType == LicenseType.Trial
                    || license.LicenseType == LicenseType.Beta ? "trial" : "full");
                // The stylesheet receives the children of the styles document as a node set, so
                // styles must not be null.
                list.AddParam("styles", "", styles.
                    CreateNavigator().SelectChildren(XPathNodeType.All));
                list.AddParam("pageSize", "", mPageSize);
                list.AddParam("orientation", "", mOrientation);
                // Without a text map the table of contents, index and overview text parameters are
                // not passed, so the stylesheet uses its own defaults.
                if (textMap != null)
                {
                    list.AddParam("tocText", "", textMap["ReferenceTableOfContents"]);
                    list.AddParam("indexText", "", textMap["ReferenceIndex"]);
                    list.AddParam("overviewText", "", textMap["ReferenceOverview"]);
                }

                // The stylesheet writes an intermediate report definition, which Obmevel loads and
                // publishes as the PDF file in the output folder.
                Transform(input, "GeneratePdf.xslt", tempFolder + @"\techwriter.xml", list);
                Obmevel.Report.Report report = new Obmevel.Report.Report();
                report.Load(tempFolder + @"\techwriter.xml");
                // The report reads the intermediate XML from the temporary folder and writes the
                // PDF to OutputFolder\FileName.
                report.Publish(OutputFolder + @"\" + FileName, Obmevel.Report.FileFormat.PDF);
            }
            catch (OutOfMemoryException)
            {
                throw new ApplicationException("TechWriter was unable to create the PDF output due to insufficient memory. Either increase the amount of RAM on the system or try a different output type.");
            }
            catch (FileNotFoundException)
            {
                // FileNotFoundException derives from IOException, so it is rethrown unchanged here
                // before the next handler can wrap it with the open-viewer message.
                throw;
            }
            catch (IOException ex)
            {
                throw new ApplicationException("TechWriter was unable to create the PDF output file due to the following system error:\n\n" +
                    ex.Message + "\n\nThis problem is usually caused by having the PDF open for viewing. Please close your PDF reader and try the build again.");
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new ApplicationException("TechWriter was unable to create the PDF output file due to the following system error:\n\n" +
                    ex.Message + "\n\nThis problem is usually caused by an invalid output folder. Please try a different output folder and try the build again.");
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                // IO failures while deleting the working folder are ignored, so they neither
                // replace an exception already in flight nor fail a build that succeeded.
                if (tempFolder != null)
                {
                    try
                    {
                        Directory.Delete(tempFolder, true);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
    }

    #region Language

    /// <summary>
    /// Pairs a culture-style code with display text. GetLanguages builds a new list on each call,
    /// holding only the en-us entry.
    /// </summary>
    public class Language
    {
        private string mLanguageCode;
        private string mLanguageText;

        public string LanguageCode
        {
            get { return mLanguageCode; }
            set { mLanguageCode = value; }
        }

        public string LanguageText
        {
            get { return mLanguageText; }
            set { mLanguageText = value; }
        }

        public Language(string code, string text)
        {
            mLanguageCode = code;
            mLanguageText = text;
        }

        public static List<Language> GetLanguages()
        {
            List<Language> languages = new List<Language>();
            Language english = new Language("en-us", "English (US)");
            languages.Add(english);
            return languages;
        }
    }

    #endregion

    #region StringListBinder

    /// <summary>
    /// Wraps each string in a StringBinder so a bound grid or list can edit it. A null string in
    /// the source list becomes empty text.
    /// </summary>
    public class StringListBinder : System.ComponentModel.BindingList<StringBinder>
    {
        public StringListBinder(List<string> list)
        {
            foreach (string s in list)
            {
                this.Add(new StringBinder(s));
            }
        }

        public void Unbind(List<string> list)
        {
            // The target list is cleared before the texts are copied back in their current order,
            // so it may be the same list that was passed to the constructor.
            list.Clear();
            foreach (StringBinder b in this)
            {
                list.Add(b.Text);
            }
        }
    }

    #endregion

    #region HtmlOutput

    public class HtmlOutput : Output
    {
        private string mTemplate;
        /// <summary>
        /// Passed to the stylesheet as maxlevels. The parameterless constructor starts it at 1.
        /// </summary>
        private int mTocLevels;
        private bool mIncludeLinks = true;

        public bool IncludeLinks
        {
            get { return mIncludeLinks; }
            set { mIncludeLinks = value; }
        }

        public int TocLevels
        {
            get { return mTocLevels; }
            set { mTocLevels = value; }
        }

        public string Template
        {
            get { return mTemplate; }
            set { mTemplate = value; }
        }

        public override Control PropertyControl
        {
            get { return new HtmlGroup(this); }
        }

        public HtmlOutput(string name, string fileName) : this()
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            Name = name;
            // Only the base name is kept and .html is added, so "C:\docs\guide.xml" becomes
            // "guide.html".
            FileName = Path.GetFileNameWithoutExtension(fileName) + ".html";
        }

        public HtmlOutput()
        {
            TocLevels = 1;
        }

        public override string FileName
        {
            get { return base.FileName; }
            set { base.FileName = value; }
        }

        public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder, XmlDocument styles)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (!IsFileNameValid(FileName))
            {
                throw new ApplicationException("The output file name contains invalid characters.");
            }

            // Prepare temporary files and working variables
            string tempOutput = null;
            StreamReader reader = null;
            TextWriter writer = null;
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();

            // Get the page template
            string template;
            // An empty template path uses the embedded HtmlTemplate.html; otherwise the file at
            // mTemplate is read as the template.
            if (mTemplate == null || mTemplate.Length == 0)
            {
                template = GetResourceText("HtmlTemplate.html");
            }
            else
            {
                template = File.ReadAllText(mTemplate);
            }

            // Replace style tokens
            XmlNodeList styleNodes = styles.SelectNodes("/*/*");
            // Each child of the styles root is one style with a name attribute, and its attribute
            // children become CSS declarations. A style named Heading1 with an attribute color of
            // red replaces ${tw_heading1_style} with "color: red;\n".
            foreach(XmlNode node in styleNodes)
            {
                string type = node.Attributes["name"].Value;

                System.Text.StringBuilder builder = 
                    new System.Text.StringBuilder();
                foreach(XmlNode attrNode in node.ChildNodes)
                {
                    if(attrNode.LocalName == "attribute")
                    {
                        string name = attrNode.Attributes["name"].Value;
                        string value = attrNode.InnerText;
                        builder.Append(name);
                        builder.Append(": ");
                        builder.Append(value);
                        builder.Append(";\n");
                    }
                }
                template = template.Replace("${tw_" + type.ToLower() + "_style}", builder.ToString());
            }

            // Create the regular expression to replace tokens in the template
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(
                @"<files>(?<tw_files>.*)</files><toc>(?<tw_toc>.*)</toc>(.*?)<html>(.*?)<head>(.*?)<title>(?<tw_title>.*)</title>(.*?)</head>(.*?)<body[^>]*>(?<tw_body>.*)</body>.*?</html>",
                System.Text.RegularExpressions.RegexOptions.Compiled |
                System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                System.Text.RegularExpressions.RegexOptions.Singleline);

            // Create the image folder and translate the HTML pages
            string[] imageFiles = Directory.GetFiles(imageFolder);
            try
            {
                // Images go to a folder named after the output file, so guide.html uses
                // guide_files beside it. The tab images are always copied, and the screen images
                // only when the matching files exist in imageFolder.
                string filesFolder = OutputFolder + "\\" +
                    Path.GetFileNameWithoutExtension(FileName) + "_files";
                Directory.CreateDirectory(filesFolder);
                CopyResource("TopTab.gif", filesFolder);
                CopyResource("BottomTab.gif", filesFolder);
                if (File.Exists(imageFolder + "\\PrimaryKeyScreen.gif"))
                {
                    CopyResource("PrimaryKeyScreen.gif", filesFolder);
                }
                if (File.Exists(imageFolder + "\\AllScreen.gif"))
                {
                    CopyResource("AllScreen.gif", filesFolder);
                    CopyResource("ChoiceScreen.gif", filesFolder);
                    CopyResource("SequenceScreen.gif", filesFolder);
                }
                foreach (string sourceImage in imageFiles)
                {
                    string imageFile = filesFolder + "\\" +
                        Path.GetFileName(sourceImage);
                    // An existing copy is deleted first because File.Copy without the overwrite
                    // flag throws when the target exists.
                    if (File.Exists(imageFile))
                    {
                        File.Delete(imageFile);
                    }
                    File.Copy(sourceImage, imageFile);
                }

                // Run a temporary transformation to create XHTML
                tempOutput = Path.GetTempFileName();
                File.Delete(tempOutput);
                Directory.CreateDirectory(tempOutput);
                XsltArgumentList list = new XsltArgumentList();
                list.AddParam("license", "", license.LicenseType == LicenseType.Trial
                    || license.LicenseType == LicenseType.Beta ? "trial" : "full");
                // Both the default page name and the image folder are passed as bare names, so the
                // pages refer to images relative to the output folder.
                list.AddParam("default", "", Path.GetFileName(FileName));
                list.AddParam("enableLinks", "", mIncludeLinks);
                list.AddParam("maxlevels", "", TocLevels);
                if (textMap != null)
                {
                    list.AddParam("tocText", "", textMap["ReferenceTableOfContents"]);
                    list.AddParam("indexText", "", textMap["ReferenceIndex"]);
                    list.AddParam("overviewText", "", textMap["ReferenceOverview"]);
                }
                list.AddParam("imageFolder", "", Path.GetFileName(filesFolder));
                Transform(input, "GenerateHtml.xslt", tempOutput +
                    @"\techwriter.html", list);

                // Read in the XHTML and write out the multiple output files
                reader = new StreamReader(tempOutput + @"\techwriter.html");

                // Translate each page
                string line = reader.ReadLine();
                StringWriter tocWriter = new StringWriter();
                // The XHTML is one stream in which each page starts on a line beginning <DIV
                // class="snip">name</DIV>. Lines build up in the buffer until the next marker
                // arrives, and then the previous page is written.
                while (line != null)
                {
                    // Handle new snippets
                    if (line.Trim().StartsWith("<DIV class=\"snip\">"))
                    {
                        // Handle output
                        if (writer == tocWriter)
                        {
                            // Output file set content of TOC
                            tocWriter.Write("<files>");
                            tocWriter.Write(Path.GetFileName(filesFolder));
                            tocWriter.Write("</files>");
                            tocWriter.Write(buffer.ToString().Trim());
                            buffer.Length = 0;
                            buffer.Append(tocWriter.ToString());
                        }
                        else if (writer != null)
                        {
                            // Output buffer to file
                            string output = regex.Match(buffer.ToString()).Result(template);
                            writer.Write(output);
                            writer.Close();
                            buffer.Length = 0;
                            buffer.Append(tocWriter.ToString());
                        }

                        // Create new output
                        int indexOpenBracket = line.IndexOf('>') + 1;
                        int indexCloseBracket = line.IndexOf("</DIV>");
                        string outputFile = line.Substring(indexOpenBracket,
                            indexCloseBracket - indexOpenBracket);
                        line = line.Substring(indexCloseBracket + 6);
                        string targetFile = OutputFolder + @"\" + outputFile;
                        // The name techwriter.toc sends the following lines to the in-memory table
                        // of contents writer instead of a file.
                        if (outputFile == "techwriter.toc")
                        {
                            writer = tocWriter;
                        }
                        else
                        {
                            writer = new StreamWriter(targetFile);
                        }
                    }

                    // Save line to buffer
                    buffer.Append(line);
                    buffer.Append("\r\n");

                    // Read next line
                    line = reader.ReadLine();
                }

                // Handle last buffer write
                writer.Write(regex.Match(buffer.ToString()).Result(template));
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new ApplicationException("TechWriter was unable to create the HTML output due to the following system error:\n\n" +
                    ex.Message + "\n\nThis problem is usually caused by an invalid output folder. Please try a different output folder and try the build again.");
            }
            catch (IOException ex)
            {
                throw new ApplicationException("TechWriter was unable to create the HTML output due to the following system error:\n\n" +
                    ex.Message + "\n\nThis problem is usually caused by having the page opened by an HTML editor. Please close your HTML editor and try the build again.");
            }
            finally
            {
                // The last page's writer is closed here, and the temporary XHTML folder is removed
                // with all its contents.
                if (writer != null)
                {
                    writer.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
                if (tempOutput != null)
                {
                    Directory.Delete(tempOutput, true);
                }
            }
        }
    }

    #endregion

    #region OutputType

    /// <summary>
    /// Describes one selectable output kind. Id is the simple class name of PublisherType, such as
    /// "PdfOutput" for typeof(PdfOutput), so PublisherType must be set before Id is read.
    /// </summary>
    public class OutputType
    {
        private string mName;
        private string mDescription;
        private Bitmap mIcon;
        private Type mPublisherType;

        public Type PublisherType
        {
            get { return mPublisherType; }
            set { mPublisherType = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public Bitmap Icon
        {
            get { return mIcon; }
            set { mIcon = value; }
        }

        public string Id
        {
            get { return mPublisherType.Name; }
        }
    }

    #endregion
}
