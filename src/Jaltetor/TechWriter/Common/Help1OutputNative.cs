using System.Runtime.InteropServices;

namespace Jaltetor.TechWriter.Common {
	public partial class Help1Output {

		// **************************************************
		// HTML Help compiler (hha.dll)
		// **************************************************

		// Receives one message of the compiler; returning 1 lets it go on.
		delegate int CompileCallback(string message);

		[StructLayout(LayoutKind.Sequential)]
		struct HtmlHelpData {
			public int SizeIn;
		}

		// Compiles the project file into the compiled file its [OPTIONS] name. Errors go to
		// errorCallback, progress to statusCallback. Returns 1 on success.
		[DllImport("hha.dll", CharSet = CharSet.Ansi)]
		static extern int HHA_CompileHHP(string projectFile, CompileCallback errorCallback, CompileCallback statusCallback, ref HtmlHelpData data);
	}
}
