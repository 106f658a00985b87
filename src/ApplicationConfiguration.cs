using System.Windows.Forms;
using CALVILIO.POS.Setup.Properties;

namespace CALVILIO.POS.Setup;

static class ApplicationConfiguration {
	/// <summary>
	/// Classic rendering keeps the fixed layouts sized as designed. On .NET Framework the process
	/// is already DPI unaware and the default font is the designer's 8.25pt Microsoft Sans Serif.
	/// </summary>
	public static void Initialize() {
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(defaultValue: true);
	}
}
