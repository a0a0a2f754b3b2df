/*
 * Defines the widget contract and a factory that creates widgets from a static registry of widget
 * types. The registry is built once, when WidgetFactory is first used, and maps each type's Id
 * (its Name) to its description, icon and implementing class. CreateWidgetModule reads a widget
 * element's type and creates that class through its public parameterless constructor. It then
 * collects the element's param children into WidgetParameter objects and binds the widget to a
 * WidgetContext before returning it. WidgetType is the plain record the registry holds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;
using System.IO;

namespace Jaltetor.TechWriter.Common {

  /// <summary>
  /// Implementations are created through a public parameterless constructor. The XML overload of
  /// the factory passes them their context and parameters through Bind before returning them.
  /// </summary>
  public abstract class Widget {
    
    public abstract void Bind(WidgetContext context, List<WidgetParameter> parameters);
    public abstract void Render(XmlWriter writer);
    public abstract void Preview(XmlWriter writer);
    public abstract void Unbind();
  }
  
  public class WidgetFactory {

		// **************************************************
		// Private static members
		// **************************************************

		static Dictionary<string, WidgetType> mWidgetTypes = InitializeTypes();

		// **************************************************
		// Private static methods
		// **************************************************

    static Dictionary<string, WidgetType> InitializeTypes() {
      Dictionary<string, WidgetType> types = new Dictionary<string, WidgetType>();

			// **************************************************
			// Summary
			// **************************************************

			WidgetType widgetType = new WidgetType();
			widgetType.Name = "Summary";
			widgetType.Description = "Summary of items displayed in a table.";
			widgetType.ModuleType = typeof(SummaryWidget);
			LoadIcon(widgetType, "PdfOutput.png");
			types.Add(widgetType.Id, widgetType);

			return types;
    }
  
    static void LoadIcon(WidgetType widgetType, string iconFile) {
      Assembly assembly = Assembly.GetExecutingAssembly();
      // The resource name is the namespace plus the Icons folder, for example
      // "Jaltetor.TechWriter.Common.Icons.PdfOutput.png". If the resource is missing, the stream is
      // null and the Bitmap constructor throws.
      Stream stream = assembly.GetManifestResourceStream("Jaltetor.TechWriter.Common.Icons." + iconFile);
      widgetType.Icon = new Bitmap(stream);
    }

		// **************************************************
		// Public static methods
		// **************************************************

		public static Dictionary<string, WidgetType> GetWidgetTypes() {
			return mWidgetTypes;
		}

		/// <summary>
		/// Builds and binds a widget from its XML element. The "type" attribute must name a
		/// registered type, or the lookup throws KeyNotFoundException. Param elements are selected
		/// with the "f" prefix, so ns must map that prefix.
		/// </summary>
		public static Widget CreateWidgetModule(XmlNode widgetNode, XmlNamespaceManager ns, XPathNavigator navigator, ObjectCache cache, Source source) {

			// **************************************************
			// Create Module
			// **************************************************

			string type = GetText(widgetNode, "@type");
			WidgetType widgetType = mWidgetTypes[type];

			ConstructorInfo ctor = widgetType.ModuleType.GetConstructor(Type.EmptyTypes);
			Widget widget = ctor.Invoke(null) as Widget;

			// **************************************************
			// Build Parameters
			// **************************************************

			List<WidgetParameter> parameters = new List<WidgetParameter>();

			// **************************************************
			// Read Parameters from the widget node
			// **************************************************

			XmlNodeList list = widgetNode.SelectNodes("f:param", ns);
			foreach (XmlNode node in list) {
				WidgetParameter parameter = new WidgetParameter();
				// A missing attribute comes through as null.
				parameter.Label = GetText(node, "@label");
				parameter.Mode = GetMode(node, "@mode");
				parameter.Name = GetText(node, "@name");
				parameter.Value = GetText(node, "@value");
				parameter.Width = GetText(node, "@width");
				parameters.Add(parameter);
			}

			// **************************************************
			// Create WidgetContext and Bind
			// **************************************************

			WidgetContext context = new WidgetContext();
			context.Navigator = navigator;
			context.Select = GetText(widgetNode, "@select");
			context.ObjectCache = cache;
			context.Source = source;
			widget.Bind(context, parameters);

			return widget;
		}

    /// <summary>
    /// Creates an unbound widget of the given type. The name and fileName arguments are not used,
    /// and the method returns null when the type has no public parameterless constructor.
    /// </summary>
    public static Widget CreateWidgetModule(WidgetType widgetType, string name, string fileName) {
      ConstructorInfo ctor = widgetType.ModuleType.GetConstructor(Type.EmptyTypes);
      if (ctor != null) {
        return ctor.Invoke(null) as Widget;
      } else {
        return null;
      }
    }
    
		/// <summary>
		/// Any value other than "edit" or "design", including a missing attribute, gives Display;
		/// the comparison is case-sensitive.
		/// </summary>
		static LayoutMode GetMode(XmlNode context, string path) {
			string mode = GetText(context, path);
			if (mode == "edit") {
				return LayoutMode.Edit;
			} else if (mode == "design") {
				return LayoutMode.Design;
			} else {
				return LayoutMode.Display;
			}
		}
    
		/// <summary>
		/// Returns the Value of the node the path selects (for the attribute paths used here, the
		/// attribute text), or null when nothing matches.
		/// </summary>
		static string GetText(XmlNode context, string path) {
			XmlNode node = context.SelectSingleNode(path);
			if (node != null) {
				return node.Value;
			}
			return null;
		}
	}
  
  public class WidgetType {
    
		// **************************************************
		// Member variables
		// **************************************************

		string mName;
    string mDescription;
    Bitmap mIcon;
    Type mModuleType;
    
		// **************************************************
		// Properties
		// **************************************************

    public Type ModuleType {
      get { return mModuleType; }
      set { mModuleType = value; }
    }
    
    public string Name {
      get { return mName; }
      set { mName = value; }
    }
    
    public string Description {
      get { return mDescription; }
      set { mDescription = value; }
    }
    
    public Bitmap Icon {
      get { return mIcon; }
      set { mIcon = value; }
    }
    
    /// <summary>
    /// Id is the registry key and equals Name, so renaming a type changes the value that widget
    /// elements must use in their "type" attribute.
    /// </summary>
    public string Id {
      get { return Name; }
    }
  }
}
