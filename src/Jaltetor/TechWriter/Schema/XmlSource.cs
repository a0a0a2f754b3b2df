/*
 * Turns an XML instance document into schema information by parsing the file, inferring an XSD
 * schema set from its contents, and loading the schema that matches the chosen namespace into this
 * source. Schemas inferred for any other namespace become separate XmlSource dependencies that
 * point at the same file, and GetDependencies returns them. Load(ISettings) maps the project's
 * namespaces and then calls Load(path), which opens the file and passes it to Load(XmlReader) for
 * inference. Namespace prefixes declared in the document are recorded through AddPrefix, so
 * FindPrefix can later name each dependency.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Schema
{
   public class XmlSource : XsdSource
   {
      #region Constructor
      public XmlSource()
      {
      }
      #endregion

      #region Methods
      /// <summary>
      /// Provides access to the UserControls used to set various properties of the object.
      /// </summary>
      /// <returns>An array of UserControls used to set the properties on this object.</returns>
      public override Control[] GetPropertyControls()
      {
         // Both property pages are bound to this same instance.
         Control[] pages ={new XmlSourcePage(this),new VerifySchemaPage(this)};
         return pages;
      }

      /// <summary>
      /// Loads an XML file located at Schema Path.
      /// </summary>
      /// <param name="project">Project Settings.</param>
      public override void Load(ISettings project)
      {
         if (project == null) throw new ArgumentNullException("project");
         if (SchemaPath == null) throw new InvalidOperationException("SchemaPath property not set.");
         // Only a SchemaProject carries namespace mappings, so other settings types go straight to
         // loading the file.
         if ((project as SchemaProject) != null)
         {
            MapNamespaces((project as SchemaProject).Namespaces);
         }
         Load(SchemaPath);
      }

      public void Load(string path)
      {
         // Status stays "Offline" if any step throws, and becomes "Connected" only after
         // Load(reader) returns.
         Status = "Offline";
         XmlReader reader = null;
         try
         {
            XmlReaderSettings settings = new XmlReaderSettings();
            // A document with a DOCTYPE can still be parsed, but with a null resolver no external
            // DTD or entity is fetched.
            settings.ProhibitDtd = false;
            settings.XmlResolver = null;
            reader = XmlReader.Create(path, settings);
            Load(reader);
            reader.Close();
            Status = "Connected";
         }
         catch (IOException ex)
         {
            // IO failures are rethrown as DataException, matching how Load(XmlReader) wraps its
            // parse and inference errors.
            throw new DataException(ex.Message);
         }
         finally
         {
            // This second Close covers the case where an exception skipped the Close inside the
            // try.
            if (reader != null) reader.Close();
         }
      }

      public void Load(XmlReader reader)
      {
         try
         {
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            // A TargetNamespace that has been set overrides the root element's namespace. An empty
            // result becomes null so it compares equal to the TargetNamespace of an inferred
            // schema that has no namespace.
            string ns = doc.DocumentElement.NamespaceURI;
            if (TargetNamespace != null)
            {
               ns = TargetNamespace.Namespace;
            }
            if (string.IsNullOrEmpty(ns))
            {
               ns = null;
            }

            // The original reader has been consumed by doc.Load, so the XML is reread from
            // OuterXml: once here for inference and once more below for scanning namespaces.
            StringReader r = new StringReader(doc.OuterXml);
            reader = XmlReader.Create(r);
            
            XmlSchemaInference inference = new XmlSchemaInference();
            XmlSchemaSet xss = inference.InferSchema(reader);
            using (r = new StringReader(doc.OuterXml))
            {
               using (XmlTextReader tr = new XmlTextReader(r))
               {
                  tr.XmlResolver = null;
                  LoadNamespaces(tr);
               }
            }
            // The list is replaced on every load, so dependencies from an earlier load are
            // dropped.
            mDependencies = new List<Source>();
            foreach (XmlSchema s in xss.Schemas())
            {
               // For example, a root in "urn:a" with children in "urn:b" infers two schemas: the
               // "urn:a" one loads into this source and the "urn:b" one becomes a dependency.
               if (s.TargetNamespace == ns)
               {
                  Load(s, false);
               }
               else
               {
                  XmlSource d = new XmlSource();
                  d.TargetNamespace = new SchemaNamespace();
                  if (s.TargetNamespace != null)
                  {
                     d.TargetNamespace.Namespace = s.TargetNamespace;
                  }
                  else
                  {
                     // A schema with no target namespace gets an empty string rather than null.
                     d.TargetNamespace.Namespace = string.Empty;
                  }
                  // The prefix comes from those recorded by LoadNamespaces, and it also becomes
                  // the dependency's Name.
                  d.TargetNamespace.Prefix = FindPrefix(d.TargetNamespace.Namespace);
                  d.SchemaPath = SchemaPath;
                  d.Name = d.TargetNamespace.Prefix;
                  mDependencies.Add(d);
               }
            }
         }
         catch (XmlSchemaInferenceException ex)
         {
            throw new DataException(ex.Message);
         }
         catch (XmlException ex)
         {
            throw new DataException(ex.Message);
         }
         catch (IOException ex)
         {
            throw new DataException(ex.Message);
         }
      }

      private void LoadNamespaces(XmlTextReader reader)
      {
         try
         {
            while (!reader.EOF)
            {
               if (reader.NodeType == XmlNodeType.Element)
               {
                  // Local scope returns only the declarations made on this element, so each prefix
                  // is added where it is declared.
                  IDictionary<string, string> dict = reader.GetNamespacesInScope(XmlNamespaceScope.Local);
                  foreach (string key in dict.Keys)
                  {
                     AddPrefix(dict[key], key);
                  }
               }
               // The reader starts before the first node, so the first pass sees no element and
               // this Read moves it onto the document.
               reader.Read();
            }
         }
         finally
         {
            if (reader != null) reader.Close();
         }
      }

      public override List<Source> GetDependencies()
      {
         // A null list means no load has run yet, while a load that finds no other namespaces
         // leaves an empty list.
         if (mDependencies == null)
         {
            throw new InvalidOperationException("Load not yet called.");
         }
         return mDependencies;
      }

      /// <summary>
      /// For each element in Elements, builds an XPath, selects the first matching node in the
      /// file, and stores that node as indented XML in the element's Example.
      /// </summary>
      private void LoadExamples(string path)
      {
         XmlDocument doc = new XmlDocument();
         doc.XmlResolver = null;
         doc.Load(path);
         NameTable table = new NameTable();
         XmlNamespaceManager nsmgr = new XmlNamespaceManager(table);

         string prefix = null;
         if (TargetNamespace != null && TargetNamespace.Namespace != null)
         {
            // This yields an empty string when the namespace is the default one.
            prefix = doc.DocumentElement.GetPrefixOfNamespace(TargetNamespace.Namespace);
            // A default namespace has no prefix, but XPath needs one to match its names.
            if (prefix.Length == 0 && TargetNamespace.Namespace.Length > 0)
            {
               prefix = "tns";
            }
            nsmgr.AddNamespace(prefix, TargetNamespace.Namespace);
         }

         foreach (SchemaElement e in Elements)
         {
            // For example, Path "/order", LocalName "item" and a parent named "root" give
            // "/root/order/item", which becomes "/tns:root/tns:order/tns:item" with prefix "tns".
            string xpath = e.Path + "/" + e.LocalName;
            if (e.Parent != null)
            {
               xpath = "/" + SchemaSource.GetLocalName(e.ParentName) + xpath;
            }
            if (prefix != null && prefix.Length > 0)
            {
               // Every step gets the same prefix, so a path only matches when all of its elements
               // are in the target namespace.
               xpath = xpath.Replace("/", "/" + prefix + ":");
            }
            XmlNode node = doc.SelectSingleNode(xpath, nsmgr);
            if (node != null)
            {
               StringWriter w = new StringWriter();
               XmlTextWriter wr = new XmlTextWriter(w);
               try
               {
                  wr.Formatting = Formatting.Indented;
                  wr.Indentation = 2;
                  wr.IndentChar = ' ';
                  node.WriteTo(wr);
                  wr.Flush();
                  wr.Close();
                  w.Close();
                  // XSD namespace declarations are removed from the example text.
                  e.Example = new DocBookFragment(w.ToString().
                     Replace(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "").
                     Replace(" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"", ""));
               }
               finally
               {
                  // These closes repeat the ones above so that the writers are released even if
                  // WriteTo throws.
                  w.Close();
                  wr.Close();
               }
            }
         }
      }
      #endregion

      #region Override
      /// <summary>
      /// The SourceType of this object.
      /// </summary>
      public override string SourceType
      {
         get { return "Xml"; }
      }
      /// <summary>
      /// Returns the location of the source. This can be the Schema Path or the URI.
      /// </summary>
      public override string Location
      {
         get
         {
            if (TargetNamespace != null && !string.IsNullOrEmpty(TargetNamespace.Namespace))
            {
               // For example, this gives "orders.xml (urn:a)".
               return SchemaPath + " (" + TargetNamespace.Namespace + ")";
            }
            return SchemaPath;
         }
      }
      /// <summary>
      /// Given a connected object, <c>Verify</c> returns the top level elements from the source.
      /// </summary>
      /// <param name="settings">Project Settings.</param>
      /// <returns>List of IDescribable objects.</returns>
      public override List<IDescribable> Verify(ISettings settings)
      {
         // The file is reloaded on each call, which also rebuilds the dependency list.
         Load(settings);
         return new List<IDescribable>(Elements.ToArray());
      }
      #endregion

      #region Fields
      /// <summary>
      /// Set by Load(XmlReader) and null until then. GetDependencies relies on this.
      /// </summary>
      private List<Source> mDependencies;
      #endregion
   }
}
