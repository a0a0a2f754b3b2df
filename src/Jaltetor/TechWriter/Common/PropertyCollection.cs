using System.Collections.ObjectModel;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// The image entries of a manifest.
    /// </summary>
    public class PropertyCollection : Collection<PropertyGroup>
    {
    }
}
