/*
 * Defines the abstract base for documentation projects: it holds project-wide settings and layout
 * fragments, reads and writes them as XML, and drives a build. Open reads either a plain XML file
 * or the first entry of a zip archive through Deserialize, re-roots stored folder paths under the
 * file's current folder, and then calls PrepareForUpgrade. Save writes plain XML when the image
 * cache is empty and otherwise a zip holding project.xml, manifest.xml and the images, putting the
 * previous file back if writing fails. Build writes one DocBook article into a temporary folder,
 * validates the style sheet through GetOutputStyles, and hands the article to each selected
 * Output. Derived classes supply the sources, serialization and the per-type build entry point.
 */
namespace Jaltetor.TechWriter.Common
{
	using System;
	using System.Collections.Generic;
	using Ionic.Zip;
	using System.IO;
	using System.Reflection;
	using System.Xml;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Drawing;
	using System.Text.RegularExpressions;
	using System.Drawing.Design;
	using System.Text;

	/// <summary>
	/// Root class for all TechWriter project types.
	/// </summary>
	public abstract class Project : ISettings, IDescribable
	{
		private string mAuthor;
		private string mPath;
		private string mOutputPath;
		private double mVersion;
		/// <summary>
		/// Cover page and header/footer objects start non-null; the constructor fills every one of
		/// their sections with a DocBook fragment.
		/// </summary>
		private CoverPage mCoverPage = new CoverPage();
		private HeaderFooter mHeaderFooter = new HeaderFooter();
		/// <summary>
		/// Open and a successful Save clear this flag; nothing in this class sets it to true.
		/// </summary>
		private bool mIsDirty;
		private List<Output> mOutputs;
		/// <summary>
		/// Open replaces this cache, and so does Save to a new path, with one bound to the zip
		/// archive at that path; a cache holding zero images makes Save write plain XML instead of
		/// a zip.
		/// </summary>
		private ImageCache mImageCache;
		private bool mUseAdvancedFilters;
		private bool mOmitDocumentSummary;
		private bool mMarkMissingDescriptions;
		private List<Annotation> mAnnotations;
		private string mLanguage;
		private string mOutputStyles;
		/// <summary>
		/// Open resets this list to the single entry "Imported Images"; RenameSource edits image
		/// groups of the form prefix.sourceName.
		/// </summary>
		private List<string> mImageGroups;

		/// <summary>
		/// Construct a new project instance.
		/// </summary>
		public Project()
		{
			// Version 9 is the value a newly constructed project starts with.
			this.mVersion = 9;
			this.mOutputs = new List<Output>();
			this.mImageCache = new ImageCache();
			this.mAnnotations = new List<Annotation>();
			this.mImageGroups = new List<string>();
			mImageGroups.Add("Imported Images");
			
			// Each default fragment is parsed inside a throwaway xml root so that
			// SelectNodes("/xml/node()") returns only the inner nodes, here a single twfield
			// processing instruction for the page-number field.
			XmlDocument xml = new XmlDocument();
			xml.LoadXml("<xml><?twfield name=\"page-number\" description=\"Current Page Number\"?></xml>");
			mHeaderFooter.FooterRight = new DocBookFragment(xml.SelectNodes("/xml/node()"));
			// The remaining sections get empty fragments, so every header and footer section is
			// non-null from construction.
			mHeaderFooter.FooterCenter = new DocBookFragment();
			mHeaderFooter.FooterLeft = new DocBookFragment();

			xml = new XmlDocument();
			xml.LoadXml("<xml><?twfield name=\"document-title\" description=\"Document title\"?></xml>");
			mHeaderFooter.HeaderLeft = new DocBookFragment(xml.SelectNodes("/xml/node()"));
			mHeaderFooter.HeaderCenter = new DocBookFragment();
			mHeaderFooter.HeaderRight = new DocBookFragment();
			
			xml = new XmlDocument();
			// The cover title wraps the document-title field in a DocBook-namespaced bridgehead,
			// so the d prefix has to be declared on the wrapper root before parsing.
			xml.LoadXml("<xml xmlns:d=\"http://docbook.org/ns/docbook\"><d:bridgehead renderas=\"other\" otherrenderas=\"title\"><?twfield name=\"document-title\" description=\"Document title\"?></d:bridgehead></xml>");
			mCoverPage.MiddleSection = new DocBookFragment(xml.SelectNodes("/xml/node()"));
			mCoverPage.TopSection = new DocBookFragment();
			mCoverPage.BottomSection = new DocBookFragment();
		}

		/// <summary>
		/// With XmlElement on the list, each annotation serializes as a repeated Annotation element
		/// directly under the project element, with no wrapping list element.
		/// </summary>
		[XmlElement(typeof(Annotation), ElementName = "Annotation")]
		public List<Annotation> Annotations
		{
			get { return this.mAnnotations; }
			set { this.mAnnotations = value; }
		}

		/// <summary>
		/// The path where the language XML file is to be found.
		/// </summary>
		public string Language
		{
			get { return this.mLanguage; }
			set { this.mLanguage = value; }
		}

		/// <summary>
		/// The path where the output style file is to be found.
		/// </summary>
		public string OutputStyles
		{
			get { return this.mOutputStyles; }
			set { this.mOutputStyles = value; }
		}

		/// <summary>
		/// A project is never excluded from the outputs.
		/// </summary>
		[XmlIgnore]
		public bool Exclude
		{
			// Always false, with no setter.
			get { return false; }
		}

		/// <summary>
		/// Title of the build.
		/// </summary>
		public abstract string Title
		{
			get;
			set;
		}

		/// <summary>
		/// Description of the build.
		/// </summary>
		public abstract DocBookFragment Description
		{
			get;
			set;
		}

		/// <summary>
		/// True if source comments are included in the build.
		/// </summary>
		public abstract bool IncludeSourceComments
		{
			get;
		}

		/// <summary>
		/// Use advanced build filters if available.
		/// </summary>
		public bool UseAdvancedFilters
		{
			get { return mUseAdvancedFilters; }
			set { mUseAdvancedFilters = value; }
		}

		/// <summary>
		/// Omit the document summary in the output.
		/// </summary>
		public bool OmitDocumentSummary
		{
			get { return mOmitDocumentSummary; }
			set { mOmitDocumentSummary = value; }
		}

		/// <summary>
		/// Mark missing descriptions in the build output.
		/// </summary>
		public bool MarkMissingDescriptions
		{
			get { return mMarkMissingDescriptions; }
			set { mMarkMissingDescriptions = value; }
		}

		/// <summary>
		/// Image cache.
		/// </summary>
		[XmlIgnore]
		public ImageCache ImageCache
		{
			get { return mImageCache; }
			set { mImageCache = value; }
		}

		/// <summary>
		/// Version number of the project.  This is set and maintained by the software.
		/// </summary>
		public double Version
		{
			get { return mVersion; }
			set { mVersion = value; }
		}

		/// <summary>
		/// Gets and set the cover page section definitions.
		/// </summary>
		public CoverPage CoverPage
		{
			get { return mCoverPage; }
			set { mCoverPage = value; }
		}

		/// <summary>
		/// The project has been modified since it was loaded or last save.
		/// </summary>
		[XmlIgnore]
		public bool IsDirty
		{
			get { return mIsDirty; }
			set { mIsDirty = value; }
		}

		/// <summary>
		/// Project name.
		/// </summary>
		public abstract string Name
		{
			get;
		}

		/// <summary>
		/// Project path.
		/// </summary>
		[Browsable(false)]
		public string Path
		{
			// Open and Save set this to the file last read or written, and both use its folder as
			// the old root when re-rooting stored paths.
			get { return mPath; }
			set { mPath = value; }
		}

		/// <summary>
		/// Output path.
		/// </summary>
		public string OutputPath
		{
			// Open and Save replace a null or blank value with the folder of the project file.
			get { return mOutputPath; }
			set { mOutputPath = value; }
		}

        /// <summary>
        /// Footer that appears at the bottom of output pages.
        /// </summary>
        public string Footer
        {
            get
            {
                // Reading always yields null; the footer text is kept only in
                // HeaderFooter.FooterLeft.
                return null;
            }
            set
            {
                // Assigning replaces only the left footer with a fragment built from the string;
                // the centre and right footers stay as they are.
                mHeaderFooter.FooterLeft = new DocBookFragment(value);
            }
        }

		/// <summary>
		/// Gets and sets the header and footer definitions.
		/// </summary>
		public HeaderFooter HeaderFooter
		{
			get { return mHeaderFooter; }
			set { mHeaderFooter = value; }
		}

        /// <summary>
        /// Author of the document.
        /// </summary>
        public string Author
        {
            get
            {
                return mAuthor;
            }
            set
            {
                mAuthor = value;
            }
        }

        /// <summary>
        /// Outputs configured for this build.
        /// </summary>
        [XmlArrayItem(typeof(WebOutput))]
        [XmlArrayItem(typeof(Help1Output))]
		[XmlArrayItem(typeof(DocBookOutput))]
		[XmlArrayItem(typeof(XpsOutput))]
		[Browsable(false)]
        [XmlArrayItem(typeof(RtfOutput))]
        [XmlArrayItem(typeof(PdfOutput))]
		[XmlArrayItem(typeof(HtmlOutput))]
		public List<Output> Outputs
		{
			// The XmlArrayItem attributes map each listed Output subclass to its own element name,
			// so a list mixing these types can be written and read back.
			get { return mOutputs; }
			set { mOutputs = value; }
		}

		/// <summary>
		/// Image groups available to this project.
		/// </summary>
		public List<string> ImageGroups
		{
			get { return mImageGroups; }
			set { mImageGroups = value; }
		}

		/// <summary>
		/// Load a project.
		/// </summary>
		/// <param name="reader">Reader from which to read project XML.</param>
		/// <param name="projectType">Type of the project.</param>
		/// <param name="overrides">Allows you to override the projects XML serialize/deserialize behavior.</param>
		/// <returns>Returns a filled-in project class.</returns>
		public static Project Deserialize(TextReader reader, Type projectType,
			XmlAttributeOverrides overrides)
		{
			// Argument checks sit outside the try block, so null arguments still throw instead of
			// being turned into a null result.
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (projectType == null)
				throw new ArgumentNullException("projectType");
			try
			{
				// The serializer is built for the concrete projectType, so a derived project's
				// members are mapped; overrides may replace the XML mapping of any member.
				XmlSerializer formatter = new XmlSerializer(projectType, overrides);
				// All three handlers are empty, so elements, attributes and objects the type does
				// not know are skipped without any report.
				formatter.UnknownElement += new XmlElementEventHandler(formatter_UnknownElement);
				formatter.UnknownAttribute += new XmlAttributeEventHandler(formatter_UnknownAttribute);
				formatter.UnreferencedObject += new UnreferencedObjectEventHandler(formatter_UnreferencedObject);
				return (Project)formatter.Deserialize(reader);
			}
			catch (Exception)
			{
			}
			// Any exception while parsing ends here and yields null, which Open returns unchanged
			// without running any fix-up.
			return null;
		}

		private static void formatter_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{
		}

		private static void formatter_UnknownElement(object sender, XmlElementEventArgs eventArgs)
		{
		}

		private static void formatter_UnreferencedObject(object sender, UnreferencedObjectEventArgs eventArgs)
		{
		}

		/// <summary>
		/// Load a project.
		/// </summary>
		/// <param name="path">The absolute path name to the project file.</param>
		/// <param name="projectType">The type of project.</param>
		/// <param name="overrides">Allows you to override the projects XML serialize deserialize behavior.</param>
		/// <returns>Returns a non-null project if the project file is valid.</returns>
		protected static Project Open(string path, Type projectType, XmlAttributeOverrides overrides)
		{
			// Null arguments are rejected before any file is opened.
			if (path == null)
				throw new ArgumentNullException("path");
			if (projectType == null)
				throw new ArgumentNullException("projectType");

			ZipFile zipFile = null;
			StreamReader reader = null;

			try
			{
				// A zip project keeps its XML as entry 0; Save adds project.xml before
				// manifest.xml, so that entry is the project file.
				if (ZipFile.IsZipFile(path))
				{
					zipFile = new ZipFile(path);
					reader = new StreamReader(zipFile[0].OpenReader());
				}
				else
					reader = new StreamReader(path);
				// A null result means the XML could not be read; reader errors such as a missing
				// file throw earlier and propagate after the finally block.
				Project p = Project.Deserialize(reader, projectType, overrides);
				reader.Close();

				if (p != null)
				{
					// Clearing and re-adding leaves exactly one "Imported Images" entry, whatever
					// group list the file held.
					p.ImageGroups.Clear();
					p.ImageGroups.Add("Imported Images");
					// The cache gets the project path with ".imagecache" appended, and the archive
					// to read images from; for a plain XML file zipFile is still null here.
					p.ImageCache = new ImageCache(path + ".imagecache", zipFile);
					string folder = System.IO.Path.GetDirectoryName(path);
					string oldFolder = System.IO.Path.GetDirectoryName(p.Path);
					// A missing stored Path or a blank OutputPath falls back to the folder holding
					// the opened file.
					if (p.Path == null || p.OutputPath == null || p.OutputPath.Trim().Length == 0)
					{
						p.OutputPath = folder;
					}
					else
					{
						// Example: stored Path C:\Old\p.xml and OutputPath C:\Old\out, opened from
						// D:\New\p.xml, gives folder D:\New and OutputPath D:\New\out; paths that
						// do not start with the old folder are left unchanged.
						if (oldFolder != null && p.OutputPath.StartsWith(oldFolder))
						{
							p.OutputPath = folder + p.OutputPath.Substring(oldFolder.Length);
						}
					}
					// Language and OutputStyles are re-rooted in the same way, but a null value is
					// left null.
					if (p.Language != null)
					{
						if (oldFolder != null && p.Language.StartsWith(oldFolder))
						{
							p.Language = folder + p.Language.Substring(oldFolder.Length);
						}
					}
					if (p.OutputStyles != null)
					{
						if (oldFolder != null && p.OutputStyles.StartsWith(oldFolder))
						{
							p.OutputStyles = folder + p.OutputStyles.Substring(oldFolder.Length);
						}
					}
					// Path is overwritten only after the re-rooting above, because the old folder
					// is read from the stored value.
					p.Path = path;
					p.IsDirty = false;
					// PrepareForUpgrade runs last, once Path and ImageCache already point at the
					// opened file.
					p.PrepareForUpgrade();
				}
				return p;
			}
			finally
			{
				if (reader != null)
					reader.Close();
				if (zipFile != null)
					zipFile.Dispose();
			}
		}

		/// <summary>
		/// Save a project file.
		/// </summary>
		/// <param name="path">Path to project file.</param>
		public void Save(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			// Save re-roots OutputPath from the previous Path folder to the target folder, using
			// the same rule as Open.
			String folder = System.IO.Path.GetDirectoryName(path);
			String oldFolder = System.IO.Path.GetDirectoryName(this.mPath);
			if (mOutputPath == null || mOutputPath.Trim().Length == 0)
			{
				mOutputPath = folder;
			}
			else
			{
				if (oldFolder != null && mOutputPath.StartsWith(oldFolder))
				{
					mOutputPath = folder + mOutputPath.Substring(oldFolder.Length);
				}
			}

			string tempFile = null;
			string tempManifest = null;
			string backupFile = null;
			XmlWriter writer = null;
			ZipFile zipFile = null;

			XmlWriterSettings settings = new XmlWriterSettings();
			// Entitize writes newline characters as character references, so reading the file back
			// does not normalize them away.
			settings.NewLineHandling = NewLineHandling.Entitize;
			try
			{
				// An existing file is first moved to a random name in the same folder, so it can
				// be put back if writing the new one fails.
				if (File.Exists(path))
				{
					string backupPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetRandomFileName());
					File.Move(path, backupPath);
					backupFile = backupPath;
				}


				// With no images, the project is written straight to path as plain XML; otherwise
				// a zip is built from temporary files.
				if (mImageCache == null || mImageCache.ImageCount == 0)
				{
					writer = XmlWriter.Create(path, settings);
					Serialize(writer);
				}
				else
				{
					zipFile = new ZipFile();
					tempFile = System.IO.Path.GetTempFileName();
					writer = XmlWriter.Create(tempFile, settings);
					Serialize(writer);
					writer.Close();
					// The project XML is added before the manifest, matching Open, which reads
					// entry 0 of an archive.
					zipFile.AddFile(tempFile).FileName = "project.xml";
					Manifest manifest = new Manifest();
					// The cache records its images into the manifest first, and then adds the
					// image data itself to the archive.
					ImageCache.Save(manifest);
					tempManifest = System.IO.Path.GetTempFileName();
					writer = XmlWriter.Create(tempManifest, settings);
					manifest.Serialize(writer);
					writer.Close();
                    zipFile.AddFile(tempManifest).FileName = "manifest.xml";
					ImageCache.Save(zipFile);
					zipFile.Save(path);
					// After saving under a new name, the cache is closed and reopened against the
					// archive just written, so later image reads come from the new file.
					if (path != this.mPath)
					{
						if (ImageCache != null)
							ImageCache.Close();
						zipFile.Dispose();
						zipFile = new ZipFile(path);
						ImageCache = new ImageCache(path + ".imagecache", zipFile);
					}
				}
				// Deleting the backup and clearing backupFile marks success; the finally block
				// restores the backup only while backupFile is still set.
				if (backupFile != null)
				{
					File.Delete(backupFile);
					backupFile = null;
				}
				this.mPath = path;
				this.mIsDirty = false;
			}
			finally
			{
				if (zipFile != null)
					zipFile.Dispose();
				if (writer != null)
					writer.Close();
				// Temporary XML files are removed whether or not the save succeeded.
				if (tempFile != null)
				{
					File.Delete(tempFile);
				}
				if (tempManifest != null)
				{
					File.Delete(tempManifest);
				}
                // After a failure, the partly written file is deleted and the backup moved back;
                // IOException and AccessViolationException raised by this restore are swallowed,
                // so the first exception propagates.
                if (backupFile != null)
                {
                    try
                    {
                        File.Delete(path);
                        File.Move(backupFile, path);
                    }
                    catch (IOException) { }
                    catch (AccessViolationException) { }
                }
            }
		}

		/// <summary>
		/// Load data associated with the project.
		/// </summary>
		public virtual void Load()
		{
		}

		/// <summary>
		/// Close resources associated with the project.
		/// </summary>
		public virtual void Close()
		{
			// Closing releases the image cache, which may hold the project archive open.
			if (ImageCache != null)
				ImageCache.Close();
		}

		/// <summary>
		/// Build output files.
		/// </summary>
		/// <param name="license">TechWriter license.</param>
		/// <param name="view">If true automatically launch output viewers.</param>
		public void Build(TechWriterLicense license, bool view)
		{
			// A null output name makes the abstract overload build every configured output.
			Build(license, null, view);
		}

        /// <summary>
        /// Build a particular output.
        /// </summary>
        /// <param name="license">TechWriter license.</param>
        /// <param name="outputName">Name of output to build (or null to build all outputs).</param>
        /// <param name="view">If true automatically launch output viewers.</param>
        public abstract bool Build(TechWriterLicense license, string outputName, bool view);

        /// <summary>
        /// Build a particular output using the given content writer.
        /// </summary>
        /// <param name="license">TechWriter license.</param>
        /// <param name="outputName">Name of output to build (or null to build all outputs).</param>
        /// <param name="view">If true automatically launch output viewers.</param>
        /// <param name="content">Content writer that maps the sources.</param>
        /// <param name="projectType">Prefix of the project type's language text keys.</param>
        public bool Build(TechWriterLicense license, string outputName, bool view, Content content, string projectType)
        {
			// The content object must be non-null as well, since its TextMap is read before
			// anything is written.
			if (license == null)
				throw new ArgumentNullException("license");
			
			string tempFile = null;
			XmlTextWriter writer = null;
            try
            {
				// This annotation object is only a lookup key: it first finds a Title override for
				// "Sources" in the project's annotations.
				Annotation title = new Annotation("Sources", string.Empty, AnnotationType.Title);
				Dictionary<string, Annotation> annotationMap = Annotation.ListToDictionary(this.Annotations);
				// Without an override, the title is TextMap["ReferenceTitle"] formatted with the
				// project Name as its {0} argument.
				string buildTitle = Annotation.GetText(annotationMap, title, string.Format(content.TextMap["ReferenceTitle"], this.Name));
				// Switching the same key to Description lets the summary step below look up the
				// description override.
				title.AnnotationType = AnnotationType.Description;
                
				// Create temporary directory for all temporary output files.
				tempFile = System.IO.Path.GetTempFileName();
				// The unique temporary file name is turned into a folder by deleting the file and
				// creating a directory of the same name; the finally block deletes it recursively.
				System.IO.File.Delete(tempFile);
				System.IO.Directory.CreateDirectory(tempFile);
				string imageFolder = tempFile + "\\images";
				System.IO.Directory.CreateDirectory(imageFolder);
				content.ImageFolder = imageFolder;

				// Trial and beta licenses also get a watermark image copied into the images
				// folder.
				if (license.LicenseType == LicenseType.Trial || license.LicenseType == LicenseType.Beta)
					Output.CopyResource("watermark.png", imageFolder);

				// These icon images are copied into every build, whatever the outputs need.
				Output.CopyResource("PrimaryKeyPrint.png", imageFolder);
				Output.CopyResource("PrimaryKeyScreen.gif", imageFolder);
				Output.CopyResource("AllPrint.png", imageFolder);
				Output.CopyResource("ChoicePrint.png", imageFolder);
				Output.CopyResource("SequencePrint.png", imageFolder);
				Output.CopyResource("AllScreen.gif", imageFolder);
				Output.CopyResource("ChoiceScreen.gif", imageFolder);
				Output.CopyResource("SequenceScreen.gif", imageFolder);
				// Create docbook XML output file.
				writer = new XmlTextWriter(tempFile + "\\output.xml", Encoding.UTF8);
				// The root is a DocBook 5.0 article in the DocBook namespace, written as a default
				// namespace attribute.
				writer.WriteStartElement("article");
				writer.WriteAttributeString("xmlns", "http://docbook.org/ns/docbook");
				writer.WriteAttributeString("version", "5.0");
				writer.WriteElementString("title", buildTitle);
				// The Footer getter always returns null, so titleabbrev is written from a null
				// value.
				writer.WriteElementString("titleabbrev", this.Footer);
				writer.WriteStartElement("info");
				writer.WriteStartElement("editor");
				writer.WriteElementString("personname", "");
				writer.WriteElementString("email", "");
				writer.WriteEndElement();
				writer.WriteStartElement("keywordset");
				writer.WriteElementString("keyword", buildTitle);
				writer.WriteEndElement();
				// The cover is a layout table with three rows, holding the top, middle and bottom
				// cover sections with matching vertical alignment.
				writer.WriteStartElement("cover");
				writer.WriteStartElement("informaltable");
				writer.WriteAttributeString("class", "layout");
				writer.WriteStartElement("tbody");
				writer.WriteStartElement("tr");
				writer.WriteStartElement("td");
				writer.WriteAttributeString("valign", "top");
				content.WriteDescription(writer, this.CoverPage.TopSection);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteStartElement("tr");
				writer.WriteStartElement("td");
				writer.WriteAttributeString("valign", "middle");
				content.WriteDescription(writer, this.CoverPage.MiddleSection);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteStartElement("tr");
				writer.WriteStartElement("td");
				writer.WriteAttributeString("valign", "bottom");
				content.WriteDescription(writer, this.CoverPage.BottomSection);
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				// Six annotation elements follow, one for each header and footer position, each
				// tagged with a role such as header-left and holding that section's fragment.
				writer.WriteStartElement("annotation");
				writer.WriteAttributeString("role", "header-left");
				content.WriteDescription(writer, this.HeaderFooter.HeaderLeft);
				writer.WriteEndElement();
				writer.WriteStartElement("annotation");
				writer.WriteAttributeString("role", "header-center");
				content.WriteDescription(writer, this.HeaderFooter.HeaderCenter);
				writer.WriteEndElement();
				writer.WriteStartElement("annotation");
				writer.WriteAttributeString("role", "header-right");
				content.WriteDescription(writer, this.HeaderFooter.HeaderRight);
				writer.WriteEndElement();
				writer.WriteStartElement("annotation");
				writer.WriteAttributeString("role", "footer-left");
				content.WriteDescription(writer, this.HeaderFooter.FooterLeft);
				writer.WriteEndElement();
				writer.WriteStartElement("annotation");
				writer.WriteAttributeString("role", "footer-center");
				content.WriteDescription(writer, this.HeaderFooter.FooterCenter);
				writer.WriteEndElement();
				writer.WriteStartElement("annotation");
				writer.WriteAttributeString("role", "footer-right");
				content.WriteDescription(writer, this.HeaderFooter.FooterRight);
				writer.WriteEndElement();
				// This closes the info element opened before the editor.
				writer.WriteEndElement();
				// The summary adds an optional description section and a table listing every
				// source, unless the project omits it.
				if (!this.OmitDocumentSummary)
				{
					// The Description annotation override is used if present, otherwise
					// this.Description; when the result is null, the description section is
					// skipped.
					DocBookFragment desc = Annotation.GetXml(annotationMap, title, this.Description);
					if (desc != null)
					{
						writer.WriteStartElement("section");
						writer.WriteAttributeString("role", "inline");
						// Text keys are built from the projectType prefix, for example prefix "X"
						// reads "XsTopicDescription", "XsTopicTitle", "XNameHeading" and
						// "XDescriptionHeading".
						writer.WriteElementString("title", content.TextMap[projectType + "sTopicDescription"]);
						content.WriteDescription(writer, desc);
						writer.WriteEndElement();
					}

					writer.WriteStartElement("section");
					writer.WriteAttributeString("role", "inline");
					writer.WriteElementString("title", content.TextMap[projectType + "sTopicTitle"]);
					writer.WriteStartElement("informaltable");
					writer.WriteAttributeString("class", "reference");
					// With source comments, the table has a 25% name column and a 75% description
					// column; without them, a single full-width name column.
					if (this.IncludeSourceComments)
					{
						Content.WriteColumnWidthElement(writer, "25%");
						Content.WriteColumnWidthElement(writer, "75%");
					}
					else
					{
						Content.WriteColumnWidthElement(writer, "100%");
					}
					writer.WriteStartElement("thead");
					writer.WriteStartElement("tr");
					Content.WriteColumnHeadingElement(writer, content.TextMap[projectType + "NameHeading"]);
					if (this.IncludeSourceComments)
					{
						Content.WriteColumnHeadingElement(writer, content.TextMap[projectType + "DescriptionHeading"]);
					}
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteStartElement("tbody");
					// Each source gets one row with a link cell whose target id comes from
					// GenerateIdRef(name, "Sources"), plus a description cell when comments are
					// included.
					foreach (Source source in Sources)
					{
						Dictionary<string, Annotation> annotations = Annotation.ListToDictionary(source.Annotations);

						// The description shown comes from the source after its own annotations
						// are applied, not from the raw source.
						IDescribable replacement = source.ApplyAnnotations(source, "Sources", annotations, source.Title);
						writer.WriteStartElement("tr");
						Content.WriteLinkCell(writer, source.Name, content.GenerateIdRef(source.Name, "Sources"));
						if (this.IncludeSourceComments)
						{
							content.WriteDescriptionCell(writer, replacement.Description);
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				// Each source is mapped into the same open article; Title, Name and Source on
				// content are set before each Map call.
				foreach (Source source in Sources)
				{
					content.Title = string.Format(content.TextMap["ReferenceTitle"], source.Name);
					content.Name = source.Name;
					content.Source = source.Name;
					content.Map(Sources, writer);
				}
				// References are checked once all sources are mapped, before the article root is
				// closed.
				content.VerifyReferences();
				writer.WriteEndElement();
				writer.Close();

				// The style sheet is validated before any output is published, so an invalid sheet
				// throws and no output is built.
				XmlDocument styles = this.GetOutputStyles();
				for (int i = 0; i < Outputs.Count; i++)
				{
					Output output = Outputs[i];
					// Output names match without regard to case; a null outputName selects every
					// output in list order.
					if (outputName == null || output.Name.Equals(outputName, StringComparison.OrdinalIgnoreCase))
					{
						output.OutputFolder = OutputPath;
						output.Publish(license, this, tempFile + "\\output.xml", content.TextMap, tempFile + "\\images", styles);
						if (view)
							output.LaunchViewer();
						// A named build returns true after its first match; otherwise the loop
						// runs to the end and the method returns false, which also happens when no
						// name matched.
						if (outputName != null)
							return true;
					}
				}
				return false;
			}
			finally
			{
				// Cleanup runs on success, on an early return and on failure.
				if (writer != null)
					writer.Close();
				if (tempFile != null)
					System.IO.Directory.Delete(tempFile, true);
			}
        }

		/// <summary>
		/// Prepare a project to be the version for the current release.
		/// </summary>
		public virtual void PrepareForUpgrade()
		{
			// Each source upgrades itself with a reference to this project.
			foreach (Source s in this.Sources)
			{
				s.PrepareForUpgrade(this);
			}
		}

		/// <summary>
		/// Rename a source and change all references to the source name.
		/// </summary>
		/// <param name="oldName">Old source name.</param>
		/// <param name="newName">New source name.</param>
		public void RenameSource(string oldName, string newName)
		{
			// Image groups of the form prefix.name are rewritten when the part after the first dot
			// equals the raw old name, for example "X.Old" becomes "X.New"; groups without a dot
			// are skipped.
			string[] keys = this.ImageCache.GetAllImageKeys();
			foreach (string key in keys)
			{
				ImageFile imageFile = this.ImageCache.GetImageFile(key);
				int pos = imageFile.Group.IndexOf('.');
				if (pos != -1)
				{
					if (imageFile.Group.Substring(pos + 1) == oldName)
					{
						string updated = imageFile.Group.Substring(0, pos + 1) + newName;
						this.ImageCache.RenameImage(key, imageFile.Name, updated);
					}
				}
			}
			// Annotations on the project and on every source are rewritten the same way.
			foreach (Annotation a in this.Annotations)
			{
				RenameAnnotationReferences(a, oldName, newName);
			}
			foreach (Source s in this.Sources)
			{
				foreach (Annotation a in s.Annotations)
				{
					RenameAnnotationReferences(a, oldName, newName);
				}
			}
		}

		private void RenameAnnotationReferences(Annotation annotation, string oldName, string newName)
		{
			// References in annotation XML are compared in encoded form, unlike the image groups
			// in RenameSource, which use the raw names.
			oldName = Source.EncodeSourceName(oldName);
			newName = Source.EncodeSourceName(newName);

			if (annotation.Xml != null)
			{
				XmlDocument dom = new XmlDocument();
				dom.PreserveWhitespace = true;
				// The fragment is wrapped in a single root so that several top-level nodes can be
				// parsed; PreserveWhitespace keeps the text spacing unchanged when the fragment is
				// rebuilt.
				dom.LoadXml("<xml>" + annotation.Xml.InnerXml + "</xml>");
				// Matching on local-name() finds imagedata elements whatever namespace prefix they
				// carry.
				XmlNodeList images = dom.SelectNodes("//*[local-name() = 'imagedata']");
				foreach (XmlNode n in images)
				{
					XmlNode fileRef = n.Attributes.GetNamedItem("fileref");
					if (fileRef != null && fileRef.Value != null)
					{
						string value = fileRef.Value;
						// fileref and linkend values follow the same prefix.sourceName form as
						// image groups, and only the source name after the first dot is replaced;
						// a '#' and the item name after it stay.
						int pos = value.IndexOf('.');
						// Example: "img.Old#pic" gives pos 3 and end 7, so "Old" is compared and
						// replaced, giving "img.New#pic"; "img.Old" has no '#', so end equals its
						// length and nothing is appended.
						int end = (value + "#").IndexOf('#', pos + 1);
						if (pos != -1)
						{
							if (value.Substring(pos + 1, end - pos - 1) == oldName)
							{
								fileRef.Value = value.Substring(0, pos + 1) + newName + value.Substring(end);
							}
						}
					}
				}

				// Link targets in linkend attributes use the same form and the same replacement
				// rule.
				XmlNodeList links = dom.SelectNodes("//*[local-name() = 'link']");
				foreach (XmlNode n in links)
				{
					XmlNode linkEnd = n.Attributes.GetNamedItem("linkend");
					if (linkEnd != null && linkEnd.Value != null)
					{
						string value = linkEnd.Value;
						int pos = value.IndexOf('.');
						int end = (value + "#").IndexOf('#', pos + 1);
						if (pos != -1)
						{
							if (value.Substring(pos + 1, end - pos - 1) == oldName)
							{
								linkEnd.Value = value.Substring(0, pos + 1) + newName + value.Substring(end);
							}
						}
					}
				}


				// The fragment is always rebuilt from the edited DOM, even when no reference
				// changed.
				annotation.Xml = new DocBookFragment(dom.SelectNodes("/xml/node()"));
			}
		}

		/// <summary>
		/// Loads the custom style sheet, or the embedded default when none is set, and requires
		/// every listed style to define every listed font property; every problem throws
		/// ApplicationException.
		/// </summary>
		public XmlDocument GetOutputStyles()
		{
			Assembly thisExe;
			thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			Stream file = null;
			
			// There are nineteen required style names; each must appear as the name of some
			// attribute-set.
			Dictionary<string, bool> seenStyles = new Dictionary<string, bool>();
			seenStyles.Add("Heading1", false);
			seenStyles.Add("Heading2", false);
			seenStyles.Add("Heading3", false);
			seenStyles.Add("Heading4", false);
			seenStyles.Add("CodeListing", false);
			seenStyles.Add("Normal", false);
			seenStyles.Add("TocTitle", false);
			seenStyles.Add("Toc1", false);
			seenStyles.Add("Toc2", false);
			seenStyles.Add("Toc3", false);
			seenStyles.Add("Toc4", false);
			seenStyles.Add("Title", false);
			seenStyles.Add("Subheading", false);
			seenStyles.Add("TableHeading", false);
			seenStyles.Add("IndexHeading", false);
			seenStyles.Add("IndexTerm", false);
			seenStyles.Add("IndexPage", false);
			seenStyles.Add("Footer", false);
			seenStyles.Add("Header", false);

			// There are five required properties; each attribute-set must contain an xsl:attribute
			// for all of them.
			Dictionary<string, bool> seenAttributes = new Dictionary<string, bool>();
			seenAttributes.Add("font-family", false);
			seenAttributes.Add("font-style", false);
			seenAttributes.Add("font-weight", false);
			seenAttributes.Add("font-size", false);
			seenAttributes.Add("color", false);

			try
			{
				// A null or empty OutputStyles falls back to the OutputStyles.xsl resource
				// embedded in this assembly.
				if (string.IsNullOrEmpty(mOutputStyles))
					file = thisExe.GetManifestResourceStream("Jaltetor.TechWriter.Common.OutputStyles.xsl");
				else
					file = File.Open(mOutputStyles, FileMode.Open, FileAccess.Read);
				XmlDocument document = new XmlDocument();
				// With no resolver, external references such as DTDs are not fetched while the
				// document loads.
				document.XmlResolver = null;
				document.Load(file);
				// The root must be a stylesheet element in the XSLT namespace.
				if (document.DocumentElement.LocalName != "stylesheet")
				{
					throw new ApplicationException(String.Format("The document element for the custom style sheet should be called stylesheet not {0}.", document.DocumentElement.LocalName));
				}

				if (document.DocumentElement.NamespaceURI != "http://www.w3.org/1999/XSL/Transform")
				{
					throw new ApplicationException(String.Format("The XML namespace used by the custom style sheet file should be http://www.w3.org/1999/XSL/Transform not {0}.", document.DocumentElement.NamespaceURI));
				}
				XmlNameTable names = new NameTable();
				XmlNamespaceManager manager = new XmlNamespaceManager(names);
				manager.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
				// Only top-level xsl:attribute-set children of the stylesheet are checked.
				XmlNodeList l = document.SelectNodes("/xsl:stylesheet/xsl:attribute-set", manager);
				foreach (XmlNode n in l)
				{
					XmlAttribute attribute = n.Attributes["name"];
					if (attribute == null)
					{
						throw new ApplicationException(String.Format("Each attribute-set element must include a name attribute. One or more are missing."));
					}
					if (!seenStyles.ContainsKey(attribute.Value))
					{
						throw new ApplicationException(String.Format("One of the attribute-set elements has an unrecognized name attribute value: {0}.", attribute.Value));
					}
					// A repeated attribute-set name is not rejected; it only marks that style as
					// seen again.
					seenStyles[attribute.Value] = true;
					XmlNodeList fonts = n.SelectNodes("xsl:attribute", manager);
					foreach (XmlNode fontNode in fonts)
					{
						XmlAttribute fontAttribute = fontNode.Attributes["name"];
						if (fontAttribute == null)
						{
							throw new ApplicationException(String.Format("An attribute element in attribute-set {0} is missing a name attribute. One or more are missing.", attribute.Value));
						}
						if (!seenAttributes.ContainsKey(fontAttribute.Value))
						{
							throw new ApplicationException(String.Format("An attribute element in attribute-set {0} has an unrecognized name attribute value: {1}.", attribute.Value, fontAttribute.Value));
						}
						seenAttributes[fontAttribute.Value] = true;

						// Value checks cover four of the five properties; font-family accepts any
						// text.
						switch (fontAttribute.Value)
						{
							case "font-weight":
								// Accepted values are:
								// normal
								// bold
								if (fontNode.InnerText != "bold" && fontNode.InnerText != "normal")
								{
									throw new ApplicationException(String.Format("The font-weight attribute in attribute-set {0} has an unrecognized value: {1}.  Only bold and normal values are supported.", attribute.Value, fontNode.InnerText));
								}
								break;
							case "font-style":
								// Accepted values are:
								// normal
								// italic
								if (fontNode.InnerText != "italic" && fontNode.InnerText != "normal")
								{
									throw new ApplicationException(String.Format("The font-style attribute in attribute-set {0} has an unrecognized value: {1}.  Only italic and normal values are supported.", attribute.Value, fontNode.InnerText));
								}
								break;
							case "font-size":
								// Accepted values are:
								// NNpt
								Regex fontSizePattern = new Regex("^(\\d*(\\.\\d*)?)(.*)$");
								Match fontSizeMatch = fontSizePattern.Match(fontNode.InnerText);
								if (fontSizeMatch.Success && !string.IsNullOrEmpty(fontSizeMatch.Groups[1].Value))
								{
									string number = fontSizeMatch.Groups[1].Value;
									string unit = fontSizeMatch.Groups[3].Value;
									if (unit != "pt")
									{
										throw new ApplicationException(String.Format("The font-size attribute in attribute-set {0} has an unrecognized unit of measure: {1}.  Only pt is supported.", attribute.Value, unit));
									}
								}
								else
								{
									throw new ApplicationException(String.Format("The font-size attribute in attribute-set {0} has an unrecognized value: {1}.", attribute.Value, fontNode.InnerText));
								}
								break;
							case "color":
								// Accepted values are:
								// #XXXXXX
								// any color constant from System.Drawing.KnownColor
								string colorValue = fontNode.InnerText;
								// A hex color may have at most six digits after '#', so "#FFF"
								// passes; "#" alone parses an empty string, which throws
								// FormatException and is reported.
								if (colorValue.StartsWith("#"))
								{
									if (colorValue.Length > 7)
									{
										throw new ApplicationException(String.Format("The color attribute in attribute-set {0} has an unrecognized value: {1}.", attribute.Value, colorValue));
									}
									try
									{
										int.Parse(colorValue.Substring(1), System.Globalization.NumberStyles.AllowHexSpecifier);
									}
									catch (FormatException)
									{
										throw new ApplicationException(String.Format("The color attribute in attribute-set {0} has an unrecognized value: {1}.", attribute.Value, colorValue));
									}
								}
								else
								{
									try
									{
										// Names are matched against KnownColor without regard to
										// case, so "red" and "Red" both pass.
										Enum.Parse(typeof(KnownColor), colorValue, true);
									}
									catch (ArgumentException)
									{
										throw new ApplicationException(String.Format("The color attribute in attribute-set {0} has an unrecognized value: {1}.", attribute.Value, colorValue));
									}
								}
								break;
							default:
								break;
						}
					}
					// Any property not seen in this set makes the whole sheet invalid.
					foreach (string s in seenAttributes.Keys)
					{
						if (seenAttributes[s] == false)
						{
							throw new ApplicationException(String.Format("The attribute-set {0} is missing an attribute for the property {1}", attribute.Value, s));
						}
					}
					// The flags are reset for the properties this set defined, so the next set is
					// checked from a clean state.
					foreach (XmlNode fontNode in fonts)
					{
						XmlAttribute fontAttribute = fontNode.Attributes["name"];
						seenAttributes[fontAttribute.Value] = false;
					}
				}
				// After all sets are read, every required style must have been seen at least once.
				foreach (string s in seenStyles.Keys)
				{
					if (seenStyles[s] == false)
					{
						throw new ApplicationException(String.Format("The custom style sheet is missing an attribute-set for one of the styles: {0}", s));
					}
				}
				// The validated DOM itself is returned and passed to each output's Publish.
				return document;
			}
			catch (UnauthorizedAccessException x)
			{
				// File access and parse errors are wrapped in ApplicationException; the
				// ApplicationExceptions thrown by the checks above pass through unwrapped.
				throw new ApplicationException("Unable to access style sheet file.", x);
			}
			catch (IOException x)
			{
				throw new ApplicationException("Unable to open style sheet file.", x);
			}
			catch (XmlException x)
			{
				throw new ApplicationException("Unable to parse custom style sheet file.", x);
			}
			finally
			{
				// The stream is closed whether the sheet came from the resource or from a file.
				if (file != null)
					file.Close();
			}
		}

		public abstract IDescribable Clone();

		public abstract SortedDictionary<string, string> GetLanguageText(string customFile);

		public virtual AnnotationCache BuildAnnotationCache()
		{
			// The cache receives one Add call per source, holding that source's annotations.
			AnnotationCache cache = new AnnotationCache();
			foreach (Source s in this.Sources)
			{
				cache.Add(s.Annotations, s);
			}
			return cache;
		}

		public abstract void Upgrade();

		public abstract void Serialize(XmlWriter writer);

		public abstract ObjectCache BuildObjectCache(Source source);

		public abstract List<Source> Sources { get; set; }
	}

}
