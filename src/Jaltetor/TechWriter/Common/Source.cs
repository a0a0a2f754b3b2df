using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace Jaltetor.TechWriter.Common
{
	public class SourceFactory
	{
		public static Source CreateSourceProvider( SourceType sourceType )
		{
			// Only providers with a public parameterless constructor can be created. Any other
			// provider yields null, as does a type that does not derive from Source, because of
			// the "as" cast.
			ConstructorInfo ci = sourceType.ProviderType.GetConstructor(Type.EmptyTypes);

			if (ci != null)
			{
				return ci.Invoke(null) as Source;
			}

			return null;
		}
	}

    public abstract class Source : IDescribable
    {
        #region Data

        /// <summary>
        /// Label for Sources node in item viewer
        /// </summary>
        public const string SourceItems = "Sources";

        /// <summary>
        /// Maximum sources to preview so that the UI isn't locked
        /// up for extended periods of time.
        /// </summary>
        public const int MaximumPreviewItems = 500;


        private string mName;
        private string mStatus;
        private List<Filter> mFilters = new List<Filter>();
        private List<Annotation> mAnnotations = new List<Annotation>();
        private CommentModel mCommentModel;
        private DocBookFragment mRemarks = new DocBookFragment();
        List<string> mImageGroups = new List<string>();

        #endregion

        #region Abstract

        /// <summary>
        /// Gets property controls
        /// </summary>
        /// <returns>Property controls</returns>
        public abstract Control[] GetPropertyControls();

        /// <summary>
        /// Gets description
        /// </summary>
        /// 
        [Browsable(false)]
        public abstract DocBookFragment Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets name
        /// </summary>
        public abstract string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Gets source type
        /// </summary>
        public abstract string SourceType
        {
            get;
        }

        /// <summary>
        /// Gets source family
        /// </summary>
        public abstract string SourceFamily
        {
            get;
        }

        /// <summary>
        /// Path to source
        /// </summary>
        [XmlIgnore]
        public abstract string Location
        {
            get;
        }

        /// <summary>
        /// Loads a source file
        /// </summary>
        /// <param name="settings">Settings instance</param>
        public abstract void Load( ISettings settings );

        /// <summary>
        /// Verifies items stored in the source file
        /// </summary>
        /// <param name="settings">Settings instance</param>
        /// <returns>List of verified items</returns>
        public abstract List<IDescribable> Verify( ISettings settings );

        /// <summary>
        /// Applies the filters to the source items
        /// </summary>
        public abstract void ApplyFilters();

        /// <summary>
        /// Gets the label for the system-defined item type in the provided language
        /// </summary>
        /// <param name="itemType">System-defined item type</param>
        /// <returns>Label specific to the language</returns>
        public abstract string GetItemTypeLabel(string itemType);

        /// <summary>
        /// Gets the system-defined item type for the item.
        /// </summary>
        /// <param name="item">Source task</param>
        /// <returns>Type of the item</returns>
        public abstract string GetTypeOfItem(IDescribable item);

        /// <summary>
        /// Retrieves the types of the main items defined by the source. For
        /// example, the C# source would return ClassItems and MethodItems.
        /// </summary>
        /// <returns>Types of the top level items</returns>
        public abstract List<string> GetTopLevelItemTypes();

        /// <summary>
        /// Gets top level items of a certain type.
        /// </summary>
        /// <param name="itemType">Type of item</param>
        /// <returns>List of items</returns>
        public abstract List<IDescribable> GetTopLevelItems(string itemType);

        /// <summary>
        /// Retrieves the items that are parented by the specified item.
        /// </summary>
        /// <param name="item">Item instance</param>
        /// <param name="itemType">Item type</param>
        /// <param name="subItemType">Sub-item type</param>
        /// <returns>List of the sub-items</returns>
        /// <remarks>
        /// For example, a C# method is parented by a class, therefore,
        /// the list of methods in a class should be provided by calling
        /// GetSubItems with the class instance and then specifying the
        /// method item type (MethodItem).
        /// </remarks>
        public abstract List<IDescribable> GetSubItems(IDescribable item, string itemType, string subItemType);

        /// <summary>
        /// Gets the dependent sources of the given source.
        /// </summary>
        /// <returns>List of dependent sources</returns>
        public abstract List<Source> GetDependencies();

        /// <summary>
        /// Gets annotations with names that don't match anything in the source
        /// </summary>
        /// <returns>Collection of mismatched annotations</returns>
        public abstract List<Annotation> GetMismatchedAnnotations();

        /// <summary>
        /// Remove unreferenced annotations
        /// </summary>
        public abstract void MinimizeAnnotations();

		/// <summary>
		/// Write annotations to XmlWriter
		/// </summary>
		/// <param name="project">Project reference</param>
		/// <param name="writer">Writer</param>
		/// <param name="commentModel">Comment model</param>
		public abstract void WriteAnnotationsToXml(ISettings project, XmlWriter writer, CommentModel commentModel);

        public abstract bool ValidItem( ref string itemName, ref string itemType );

        #endregion 

        #region Constructor

        protected Source()
        {
        }

        #endregion

        #region Properties

        [XmlIgnore]
        public List<string> ImageGroups
        {
            get { return mImageGroups; }
            set { mImageGroups = value; }
        }

        /// <summary>
        /// Name of the source
        /// </summary>
        [Description("Name of source")]
        [Category("Design")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Remarks for display in the TechWriter application
        /// </summary>
        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        /// <summary>
        /// Label for tree nodes and UI
        /// </summary>
        [XmlIgnore]
        public string Label 
        {
            get { return Name; }
        }

        /// <summary>
        /// Annotations in this source
        /// </summary>
        [XmlElement(typeof(Annotation), ElementName="Annotation")]
        public List<Annotation> Annotations
        {
            get { return mAnnotations; }
            set { mAnnotations = value; }
        }

        /// <summary>
        /// Source's filters
        /// </summary>
        [XmlElement(typeof(Filter), ElementName="Filter")]
        public List<Filter> Filters
        {
            get { return mFilters; }
            set { mFilters = value; }
        }

        /// <summary>
        /// Source verification status
        /// </summary>
        [XmlIgnore]
        public string Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }

        public CommentModel CommentModel
        {
            get { return mCommentModel; }
            set { mCommentModel = value; }
        }

        public bool Exclude
        {
            // Sources are never excluded. The property is fixed to satisfy IDescribable.
            get { return false; }
        }

        public virtual bool IsGlobal
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Provides object's textual representation
        /// </summary>
        /// <returns>The name of the source</returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Creates a duplicate instance of this item
        /// </summary>
        /// <returns>Duplicate item instance</returns>
        public IDescribable Clone()
        {
            // This is a shallow copy. Filters, Annotations, ImageGroups, Remarks and CommentModel
            // are shared with the original, so changing those lists through the clone also changes
            // this source.
            return this.MemberwiseClone() as Source;
        }

        /// <summary>
        /// Builds a map of sources keyed by source name.
        /// </summary>
        /// <param name="sources">Sources list</param>
        /// <returns>Sources keyed by name</returns>
        public static Dictionary<string,Source> ListToDictionary(List<Source> sources)
        {
            Dictionary<string,Source> map = new Dictionary<string,Source>();

            foreach ( Source source in sources )
            {
                // Dictionary.Add throws ArgumentException when two sources share a name, and
                // throws ArgumentNullException when a source's name is null.
                map.Add(source.Name,source);
            }

            return map;
        }

        /// <summary>
        /// Gets the suggested name for a newly added source
        /// </summary>
        /// <returns>Suggested name</returns>
        public virtual string SuggestName()
        {
            // This depends on Location, which is abstract. A Location with no file extension is
            // returned as it is.
            return Path.GetFileNameWithoutExtension(Location);
        }

		/// <summary>
		/// Prepares the source for upgrade so that the Upgrade
		/// method can verify the project instance.
		/// </summary>
		public virtual void PrepareForUpgrade( Project project )
		{
		}

		/// <summary>
		/// Applies annotations to an item
		/// </summary>
		/// <param name="item">Item instance</param>
		/// <param name="itemType">Item type</param>
		/// <param name="annotationMap">Annotation map</param>
		/// <param name="defaultTitle">Default title if not provided by the annotations</param>
		/// <remarks>This function is used to display items</remarks>
		/// <returns>Item with changes</returns>
		public IDescribable ApplyAnnotations(IDescribable item, string itemType, Dictionary<string,Annotation> annotationMap, string defaultTitle)
		{
			// The annotations are applied to a clone, so the displayed item changes while the
			// source item keeps its own description and title.
			IDescribable newItem = item.Clone();

			// A single Annotation serves as the lookup key for both queries. Only its type changes
			// between them, so the description and the title are looked up under the same item
			// type and name.
			Annotation reference = new Annotation( itemType, item.Name, AnnotationType.Description );
			// The item's own description is the fallback when the map holds no description
			// annotation.
			newItem.Description = Annotation.GetXml( annotationMap, reference, item.Description );

			reference.AnnotationType = AnnotationType.Title;
			// The title falls back to defaultTitle, not to the item's current title.
			newItem.Title = Annotation.GetText(annotationMap, reference, defaultTitle );

            return newItem;
		}

		/// <summary>
		/// Formats comments as specified by the comment model
		/// </summary>
		/// <param name="item">Item instance</param>
		/// <param name="model">Comment model instance</param>
		/// <param name="summaryOnly">Flag indicating whether all or summary only comments should be provided</param>
		/// <returns>Formatted result</returns>
		public string FormatComments( IDescribable item, CommentModel model , bool summaryOnly )
		{
			CommentBlock block = new CommentBlock();

			block.Summary = item.Description;

			return block.Format( model, summaryOnly );
		}

		/// <summary>
		/// Parses comment text using the provided comment model
		/// </summary>
		/// <param name="comments">Comments to parse</param>
		/// <param name="item">Item instance</param>
		public void ParseComments( string comments, IDescribable item )
		{
			// only parse if comments are provided
			if (comments != null)
			{
				// parse the comments according to the model
				CommentBlock block = CommentBlock.Parse(comments, this.CommentModel);

				// set description
				if (block.Summary != null)
				{
					// A parsed block with no summary leaves the existing description untouched. A
					// null comment string is ignored entirely.
					item.Description = block.Summary;
				}
			}
		}

		public virtual string GenerateTopicReference()
		{
			// Topic references have the form "Type.SourceName", or "Type.SourceName#ItemName" for
			// an item. Spaces become '+', so a source called "My Lib" gives "Sources.My+Lib".
			return EncodeTopic(Source.SourceItems) +
				   "." + EncodeSourceName(Name);
		}

		public virtual string GenerateTopicReference( string itemType )
		{
			return EncodeTopic(itemType) +
   				   "." + EncodeSourceName(Name);
		}

		public virtual string GenerateTopicReference( IDescribable item )
		{
			// The item type comes from the derived source's GetTypeOfItem, so the derived source
			// must return a non-null type for every item it hands out.
			return EncodeTopic(GetTypeOfItem( item )) + 
				   "." + EncodeSourceName(Name) +
				   "#" + EncodeTopic(item.Name);
		}

		public static string EncodeSourceName( string name )
		{
			// Only spaces are encoded. A name that contains '.' or '#' makes the reference
			// ambiguous. A null name throws.
			return name.Replace(' ','+');
		}

		protected string EncodeTopic( string name )
		{
			return name.Replace(' ','+');
		}

		public virtual string MakeSingular( string plural )
		{
			// The suffixes are tested in order, so "ies" wins over the plain "s" rule. For
			// example, "Properties" becomes "Property", "Classes" becomes "Class" and "Methods"
			// becomes "Method". A word already singular that ends in "s", such as "Status", loses
			// its final letter.
			if (plural.EndsWith("ies"))
			{
				return plural.Substring(0,plural.Length-3) + "y";
			}
			else if (plural.EndsWith("shes") || plural.EndsWith("ches") ||
					 plural.EndsWith("ses")  || plural.EndsWith("zzes") ||
					 plural.EndsWith("oes"))
			{
				return plural.Substring(0,plural.Length-2);
			}
			else if (plural.EndsWith("s"))
			{
				return plural.Substring(0,plural.Length-1);
			}

			return plural;
		}

		/// <summary>
		/// Compares two DocBook XML fragments to determine if their node
		/// structures are exactly the same.
		/// </summary>
		/// <param name="frag1">First fragment</param>
		/// <param name="frag2">Second fragment</param>
		/// <returns>True if they are the same, false to the contrary</returns>
		/// <remarks>
		/// This function uses the serialized source XML to make the comparison.
		/// </remarks>
		protected bool IsXmlEqual( DocBookFragment frag1, DocBookFragment frag2 )
		{
			// Null and an empty fragment count as equal, so a null fragment matches one with no
			// nodes. A null fragment matches a fragment with content only when that one is also
			// null.
			if (frag1 == null)
			{
				if (frag2 == null || frag2.Nodes.Count == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			if (frag2 == null)
			{
				if (frag1.Nodes.Count == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			// The comparison is on the serialized XML string, so differences in whitespace or
			// attribute order make two fragments unequal.
			return frag1.InnerXml == frag2.InnerXml;
		}

		protected bool IsTextEqual( string text1, string text2 )
		{
			// Null and the empty string count as equal. Otherwise the comparison is ordinal and
			// case-sensitive.
			if (text1 == null)
			{
				if (text2 == null || text2.Length == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			if (text2 == null)
			{
				if (text1.Length == 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			return text1 == text2;
		}

		/// <summary>
		/// Removes any non-displayable data from the text
		/// </summary>
		/// <param name="text">Text to convert</param>
		/// <returns>Possibly modified string</returns>
		public string NormalizeText( string text )
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();

			foreach (char c in text.ToCharArray())
			{
				// Control characters 0 to 8 become spaces. Tab, line feed, carriage return and all
				// later characters pass through unchanged. The output length always equals the
				// input length, and a null text throws.
				if (c <= 8)
				{
					results.Append(' ');
				}
				else
				{
					results.Append(c);
				}
			}

			return results.ToString();
		}

		/// <summary>
		/// Examines the qualified item data to see if it is a valid item in this source
		/// </summary>
		/// <param name="itemName">Item name reference (qualified item name)</param>
		/// <param name="itemType">Item type reference</param>
		/// <returns>True if it is this source, false if not</returns>
		/// <remarks>
		/// The <paramref name="itemName"/> and <paramref name="itemType"/> will
		/// be non-null if they are valid within this source. For example, if the
		/// item name comes in as 'CHelloWorld' and the item type comes in null, this
		/// function would perform a lookup in a C# source and see if 'CHelloWorld' is
		/// a class item. If it is, the item type would be set to the type of the item.
		/// </remarks>
		public virtual bool ValidQualifiedItem( ref string itemName, ref string itemType )
		{
			// The base class claims no qualified items. Derived sources override this to resolve
			// names and fill in the item type.
			return false;
		}

        #endregion
    }
    public class DocBookOutput : Output
    {
        public DocBookOutput(string name, string fileName)
            : this()
        {
            if (name == null) { throw new ArgumentNullException("name"); }
            if (fileName == null) { throw new ArgumentNullException("fileName"); }
            Name = name;
            // Any extension on the given name is replaced, so "guide.txt" becomes "guide.xml". The
            // FileName setter then sees ".xml" and adds nothing.
            FileName = Path.GetFileNameWithoutExtension(fileName) + ".xml";
        }
        public DocBookOutput() { }
        public override string FileName
        {
            get
            {
                return base.FileName;
            }
            set
            {
                base.FileName = value;
                // Appends ".xml" only to a non-empty name whose lowercase form lacks it, so
                // "Guide.XML" stays as it is and "guide" becomes "guide.xml". A null or empty name
                // is stored unchanged.
                if (base.FileName != null && base.FileName.Length > 0 && !base.FileName.ToLower().EndsWith(".xml"))
                    base.FileName += ".xml";
            }
        }
        public override System.Windows.Forms.Control PropertyControl
        {
            get
            {
                // Returns a new editor control on every read, and each control is bound to this
                // output.
                return new DocBookGroup(this);
            }
        }
        public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder, XmlDocument styles)
        {
            if (license == null) { throw new ArgumentNullException("license"); }
            if (settings == null) { throw new ArgumentNullException("settings"); }
            if (input == null) { throw new ArgumentNullException("input"); }
            // The file name is checked before any temp folder is created, so invalid names leave
            // nothing on disk.
            if (!Output.IsFileNameValid(FileName))
                throw new ApplicationException("The output file name contains invalid characters.");

            string tempTarget = null;
            try
            {
                // create temp folder
                tempTarget = Path.GetTempFileName();
                File.Delete(tempTarget);
                Directory.CreateDirectory(tempTarget);

                // copy watermark resource to temp folder
                Output.CopyResource("watermark.png", tempTarget);

                // create our minimal stylesheet
                System.Xml.Xsl.XsltArgumentList xal = new System.Xml.Xsl.XsltArgumentList();
                // The transform receives the scratch folder that holds the watermark. The folder is
                // deleted in the finally block, so GenerateDocBook.xslt refers to nothing in it.
                xal.AddParam("imageFolder", "", tempTarget);
                xal.AddParam("license", "", license.LicenseType == LicenseType.Trial ? "trial" : "full");

                // run the transformation
                Output.Transform(input, "GenerateDocBook.xslt", OutputFolder + "\\" + FileName, xal);

                // verify the DocBook document
                System.Xml.XmlReaderSettings rs = new System.Xml.XmlReaderSettings();
                // Reads the whole generated file once with default reader settings. A malformed
                // document throws from Read, so the build fails here rather than leaving a broken
                // file for the user. The reader is closed either way.
                using (System.Xml.XmlReader s = System.Xml.XmlReader.Create(OutputFolder + "\\" + FileName, rs))
                {
                    while (!s.EOF)
                    {
                        s.Read();
                    }
                }
            }
            catch (System.Xml.Schema.XmlSchemaValidationException ex)
            {
                throw new ApplicationException(ex.Message);
            }
            catch (System.IO.FileNotFoundException)
            {
                // FileNotFoundException derives from IOException. This rethrow keeps it, with its
                // stack, out of the IOException handler below, whose message is about an open
                // DocBook file.
                throw;
            }
            catch (System.IO.IOException ex)
            {
                throw new ApplicationException(
                    "TechWriter was unable to create the DocBook output file due to the following system error:" +
                    "\n\n" + ex.Message +
                    "\n\nThis problem is usually caused by having the DocBook file open for viewing. " +
                    "Please close your DocBook application and try the build again."
                    );
            }
            catch (System.UnauthorizedAccessException ex)
            {
                throw new ApplicationException(
                    "TechWriter was unable to create the DocBook output file due to the following system error:" +
                    "\n\n" + ex.Message +
                    "\n\nThis problem is usually caused by an invalid output folder. " +
                    "Please try a different output folder and try the build again."
                    );
            }
            finally
            {
                // delete watermark from disk
                if (tempTarget != null)
                {
                    // Removes the scratch folder and the watermark copied into it on every exit
                    // path, including after an exception. If the temp file was created but the
                    // directory was not, this call throws from the finally block and hides the
                    // original exception.
                    Directory.Delete(tempTarget, true);
                }
            }
        }

        private static System.Xml.Schema.XmlSchema LoadSchema(string location)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The resource name is the assembly namespace prefix followed by the given location. A
            // missing resource gives a null stream, and Read then fails.
            Stream stream = assembly.GetManifestResourceStream("Jaltetor.TechWriter.Common." + location);
            System.Xml.Schema.XmlSchema schema = System.Xml.Schema.XmlSchema.Read(stream, null);
            stream.Close();
            return schema;
        }
    }

    public class HtmlParseError
    {
        private HtmlParseErrorCode _code;
        private int _line;
        private int _linePosition;
        private int _streamPosition;
        private string _sourceText;
        private string _reason;

        internal HtmlParseError(
            HtmlParseErrorCode code,
            int line,
            int linePosition,
            int streamPosition,
            string sourceText,
            string reason)
        {
            _code = code;
            _line = line;
            _linePosition = linePosition;
            _streamPosition = streamPosition;
            _sourceText = sourceText;
            _reason = reason;
        }

        public HtmlParseErrorCode Code
        {
            get { return _code; }
        }

        public int Line
        {
            get { return _line; }
        }

        public int LinePosition
        {
            get { return _linePosition; }
        }

        public int StreamPosition
        {
            get { return _streamPosition; }
        }

        public string SourceText
        {
            get { return _sourceText; }
        }

        public string Reason
        {
            get { return _reason; }
        }
    }
}
