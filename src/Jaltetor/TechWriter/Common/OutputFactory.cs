/*
 * Keeps a fixed, process-wide table of the publishing formats and builds publisher objects for
 * them. The table is filled once, on first use of the class. Each format gets an OutputType with a
 * name, a description, a publisher class and an icon loaded from an embedded resource, and is
 * stored under its Id. Callers pick an entry from GetOutputTypes and pass it to
 * CreateOutputPublisher.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;

namespace Jaltetor.TechWriter.Common
{
    public class OutputFactory
    {
        #region Members

        /// <summary>
        /// This is filled by a static initializer, so a failure in InitializeTypes, such as a
        /// missing icon, surfaces as a TypeInitializationException on the first use of the class.
        /// </summary>
        private static Dictionary<string, OutputType> mOutputTypes = InitializeTypes();

        #endregion

        #region Private Methods

        /// <summary>
        /// Entries are keyed by Id, not Name; Dictionary.Add throws if two entries share an Id.
        /// </summary>
        private static Dictionary<string, OutputType> InitializeTypes()
        {
            Dictionary<string, OutputType> ret = new Dictionary<string, OutputType>();

            OutputType p;
            
            // PDF

            p = new OutputType();
            p.Name = "PDF Document";
            p.Description = "An Adobe Acrobat portable document file.";
            p.PublisherType = typeof(PdfOutput);
            OutputFactory.LoadIcon(p, "PdfOutput.png");
            ret.Add(p.Id, p);

            // CHM

            p = new OutputType();
            p.Name = "Compiled Help File";
            p.Description = "A Compiled Help/HTML Help 1.x file.";
            p.PublisherType = typeof(Help1Output);
            OutputFactory.LoadIcon(p, "Help1Output.png");
            ret.Add(p.Id, p);

            // HTM

            p = new OutputType();
            p.Name = "HTML Page";
            p.Description = "A single HTML page.";
            p.PublisherType = typeof(HtmlOutput);
            OutputFactory.LoadIcon(p, "HtmlOutput.png");
            ret.Add(p.Id, p);

            // Web Site

            p = new OutputType();
            p.Name = "Web Site";
            p.Description = "A set of web pages.";
            p.PublisherType = typeof(WebOutput);
            OutputFactory.LoadIcon(p, "WebOutput.png");
            ret.Add(p.Id, p);

            // RTF

            p = new OutputType();
            p.Name = "Word/RTF Document";
            p.Description = "A Word/RTF document.";
            p.PublisherType = typeof(RtfOutput);
            OutputFactory.LoadIcon(p, "RtfOutput.png");
            ret.Add(p.Id, p);

            // DocBook

            p = new OutputType();
            p.Name = "XML (DocBook)";
            p.Description = "A DocBook document.";
            p.PublisherType = typeof(DocBookOutput);
            OutputFactory.LoadIcon(p, "DocBookOutput.png");
            ret.Add(p.Id, p);

            // XPS

            p = new OutputType();
            p.Name = "XPS Document";
            p.Description = "An XML Paper Specification (XPS) document.";
            p.PublisherType = typeof(XpsOutput);
            OutputFactory.LoadIcon(p, "XpsOutput.png");
            ret.Add(p.Id, p);

            return ret;
        }

        /// <summary>
        /// The resource name is the fixed prefix plus the file name, so PdfOutput.png becomes
        /// Jaltetor.TechWriter.Common.Icons.PdfOutput.png.
        /// </summary>
        private static void LoadIcon(OutputType outputType, string iconFile)
        {
            Assembly a = Assembly.GetExecutingAssembly();

            Stream s = a.GetManifestResourceStream("Jaltetor.TechWriter.Common.Icons." + iconFile);
            outputType.Icon = new Bitmap(s);
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// This returns the shared dictionary itself, so changes made by one caller are seen by all
        /// later callers.
        /// </summary>
        public static Dictionary<string, OutputType> GetOutputTypes()
        {
            return OutputFactory.mOutputTypes;
        }

        public static Output CreateOutputPublisher(
            OutputType outputType,
            string name,
            string fileName)
        {

            // Only a public (string, string) constructor is looked up; a publisher class without
            // one gives null here and the method returns null.
            ConstructorInfo ci =
                outputType.PublisherType.GetConstructor(
                new Type[] { typeof(string), typeof(string) });

            if (ci != null)
            {
                // The arguments are passed in the order name, then fileName.
                return ci.Invoke(new object[] { name, fileName }) as Output;
            }
            return null;
        }

        #endregion
    }
}
