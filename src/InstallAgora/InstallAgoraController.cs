/*
 * Drives the installation wizard dialog as a state machine over wizard.Mode: Next and Back move
 * between screens, and Cancel aborts. Install shows the modal wizard and returns exitCode.
 * Stepping past the Install screen runs the Windows Installer package on a pool thread while the
 * UI thread keeps pumping messages. The package result decides whether the wizard reaches End or
 * aborts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using CALVILIO.POS.Setup.Common;
using CALVILIO.POS.Setup.Common.UI;

namespace CALVILIO.POS.Setup.InstallAgora;

public class InstallAgoraController {
	private WizardForm wizard;
	/// <summary>
	/// Reset to -1 on each Install call and overwritten only by the package run, so a cancelled
	/// wizard reports -1.
	/// </summary>
	private int exitCode;

	public int Install() {
		exitCode = -1;
		// The wizard field must be set before ShowDialog, because Next, Back and Cancel call back
		// into this controller while the dialog is open.
		using (wizard = new WizardForm(this)) {
			wizard.ShowDialog();
			return exitCode;
		}
	}

	public void Cancel()
	{
        Util.Log.Debug("El usuario ha decidido cancelar la instalación de Ágora");
        // Setting DialogResult on the modal form closes it, so ShowDialog returns and Install
        // hands back exitCode.
        wizard.DialogResult = DialogResult.Abort;
	}

	public void Next()
	{
		// The forward order is Welcome, SelectOptions, Install, Progress, End. Progress has no
		// case, so Next while the package runs throws.
		switch (wizard.Mode)
        {
			case Mode.Welcome:
                wizard.Mode =Mode.SelectOptions;
				break;
			case Mode.SelectOptions:
				wizard.Mode = Mode.Install;
				break;
			case Mode.Install:
				wizard.Mode = Mode.Progress;
				InstallMsi();
				break;
            case Mode.End:
                wizard.DialogResult = DialogResult.OK;
				break;
			default:
				throw new ArgumentException("No se puede navegar a la siguiente pantalla");
		}
    }

	private void InstallMsi()
	{
		bool finished = false;
		ThreadPool.QueueUserWorkItem(x => {
			var exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Util.Log.Debug(string.Format("Current Path: {0}", exePath));
            Util.Log.Debug("Lanzando la instalación de la aplicación");
            var msiFilePath = Path.Combine(Path.Combine(exePath, "Agora Restaurant"), "data.msi");
            Application.DoEvents();
            Util.Log.Debug(string.Format("Lanzando proceso para {0}", msiFilePath));
			exitCode = Util.ExecuteMsiUsingSilentMode(msiFilePath, wizard.InstallLocation, wizard.Features);
            Util.Log.Debug(string.Format("Terminada instalación de la aplicación con exitCode = {0}", exitCode));
            finished = true;
        });
        // Polling every 50 ms with DoEvents keeps the wizard painting while the caller of Next
        // stays blocked here until the worker sets finished.
        while (!finished)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        // Only 0 reaches the End screen. Any other code, including a reboot request, shows the
        // error and aborts, and Install still returns that code.
        if (exitCode == 0)
        {
            wizard.Mode = Mode.End;
            return;
        }
        UIFacade.ShowError($"Se ha producido un error al ejecutar el paquete de instalación de Ágora. La instalación será cancelada.\r\n\r\nCódigo de error: {exitCode}");
        wizard.DialogResult = DialogResult.Abort;
    }

	public void Back()
	{
		// Back works only from SelectOptions and Install; any other screen throws.
		switch (wizard.Mode)
		{
			case Mode.SelectOptions:
				wizard.Mode = Mode.Welcome;
				break;
			case Mode.Install:
				wizard.Mode = Mode.SelectOptions;
				break;
			default:
				throw new ArgumentException("No se puede navegar a la pantalla anterior");
		}
	}
}
