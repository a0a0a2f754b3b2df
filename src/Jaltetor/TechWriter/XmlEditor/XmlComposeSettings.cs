using System.Drawing;

namespace Jaltetor.TechWriter.XmlEditor
{
	/// <summary>
	/// The font and colours new text starts with. While enabled, each change is applied to the
	/// owning editor at once.
	/// </summary>
	public class XmlComposeSettings
	{
		private XmlEditorControl mOwner;
		private bool mEnabled;
		private Font mDefaultFont = new Font("Arial", 10);
		private Color mForeColor = Color.Black;
		private Color mBackColor = Color.White;

		public XmlComposeSettings(XmlEditorControl owner)
		{
			mOwner = owner;
		}

		public bool Enabled
		{
			get { return mEnabled; }
			set
			{
				mEnabled = value;
				Apply();
			}
		}

		public Font DefaultFont
		{
			get { return mDefaultFont; }
			set
			{
				mDefaultFont = value;
				Apply();
			}
		}

		public Color ForeColor
		{
			get { return mForeColor; }
			set
			{
				mForeColor = value;
				Apply();
			}
		}

		public Color BackColor
		{
			get { return mBackColor; }
			set
			{
				mBackColor = value;
				Apply();
			}
		}

		/// <summary>
		/// The compose-settings command argument: "bold,italic,underline,size,fore,back,face", with
		/// the size as an HTML font size (1-7) and colours as "r.g.b".
		/// </summary>
		public string CommandString
		{
			get
			{
				return string.Format("{0},{1},{2},{3},{4}.{5}.{6},{7}.{8}.{9},{10}",
					mDefaultFont.Bold ? 1 : 0, mDefaultFont.Italic ? 1 : 0, mDefaultFont.Underline ? 1 : 0,
					HtmlFontSize(mDefaultFont.SizeInPoints),
					mForeColor.R, mForeColor.G, mForeColor.B, mBackColor.R, mBackColor.G, mBackColor.B,
					mDefaultFont.Name);
			}
		}

		/// <summary>
		/// Same steps as the editor's SelectionFont: 8, 10, 12, 18, 24, 36 points and above.
		/// </summary>
		private static int HtmlFontSize(float points)
		{
			float[] limits = { 8, 10, 12, 18, 24, 36 };
			for (int i = 0; i < limits.Length; i++)
			{
				if (points <= limits[i])
				{
					return i + 1;
				}
			}
			return 7;
		}

		private void Apply()
		{
			if (mEnabled && mOwner != null)
			{
				mOwner.setDefaultFont();
			}
		}
	}
}
