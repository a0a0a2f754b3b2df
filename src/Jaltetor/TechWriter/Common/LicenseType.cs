/*
 * Names the three kinds of licence; Trial is zero, the default value.
 */
namespace Jaltetor.TechWriter.Common
{
	public enum LicenseType
	{
		Trial,
		Beta,
		Full
	}
}
