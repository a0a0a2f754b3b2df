/*
 * Supplies Courier New Bold Italic font data: the nested Resource constructor inflates the
 * embedded .fnt resource, and Stream hands that result out.
 */
using System.IO;

using Obmevel.Utils;

namespace Obmevel.Graphics.Fonts
{
	/// <summary>
	/// Шрифт Courier New Bold Italic.
	/// </summary>
	public partial class CourierNewBoldItalic : Font, IResource
	{
		#region Класс Resource

		private partial class Resource
		{
			public Resource() {
				_stream = new Inflater.Engine().Inflate(this.GetType().Assembly.GetManifestResourceStream("Obmevel.Graphics.Fonts.CourierNewBoldItalic.fnt"));
			}

			public Stream Stream
			{
				get
				{
					// Returns the stream produced in the constructor, so property access does no
					// inflation.
					return _stream;
				}
			}
		}

		#endregion
	}
}
