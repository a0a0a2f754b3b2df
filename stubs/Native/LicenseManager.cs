// Stand-in for the native licence-validation library behind Jaltetor.TechWriter.Native,
// which cannot be had here. It refuses every serial number: no key is valid.
namespace Jaltetor.TechWriter.Native
{
	public class LicenseManager
	{
		public int ValidateSerialNumber(string key, string user, string reserved, string publisher)
		{
			return 0;
		}
	}
}
