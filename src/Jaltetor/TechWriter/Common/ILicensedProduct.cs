using System.Configuration;

namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// The product a licence is issued for: its settings store and the codes a licence key is
	/// checked against.
	/// </summary>
	public interface ILicensedProduct
	{
		SettingsBase Settings { get; }

		string ProductCode { get; }

		string BundleCode { get; }

		string PublisherKey { get; }

		string BundleKey { get; }
	}
}
