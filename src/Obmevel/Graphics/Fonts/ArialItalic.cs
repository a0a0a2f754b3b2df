/*
 * Builds the Arial Italic font data stream by decompressing an embedded assembly resource when the
 * nested Resource object is constructed.
 */
using System.IO;

using Obmevel.Utils;

namespace Obmevel.Graphics.Fonts
{
	/// <summary>
	/// Шрифт Arial Italic.
	/// </summary>
	public partial class ArialItalic : Font, IResource
	{
		#region Класс Resource

		private partial class Resource
		{
			public Resource() {
				_stream = new Inflater.Engine().Inflate(this.GetType().Assembly.GetManifestResourceStream("Obmevel.Graphics.Fonts.ArialItalic.fnt"));
			}

			public Stream Stream
			{
				get
				{
					// Hands back the stream inflated in the constructor, so reading this property
					// does no decompression.
					return _stream;
				}
			}
		}

		#endregion
	}
}
