using System.Windows.Forms;
using CALVILIO.POS.Setup.Properties;

namespace CALVILIO.POS.Setup;

static class ApplicationConfiguration {
	/// <summary>
	/// Classic rendering, no DPI scaling and the designer's 8.25pt font keep the fixed layouts
	/// sized as designed.
	/// </summary>
	public static void Initialize() {
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(defaultValue: true);
		Application.SetHighDpiMode(HighDpiMode.DpiUnaware);
		Application.SetDefaultFont(new System.Drawing.Font(new System.Drawing.FontFamily("Microsoft Sans Serif"), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point));
	}
}
