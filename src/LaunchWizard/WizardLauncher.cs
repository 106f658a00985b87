using System.Diagnostics;
using System.IO;
using CALVILIO.POS.Setup.Common;
using CALVILIO.POS.Setup.Common.UI;

namespace CALVILIO.POS.Setup.LaunchWizard;

public class WizardLauncher
{
    /// <summary>
    /// Blocks behind the wait form until Wizard.exe exits. wizardProcess is assigned inside the
    /// callback, so reading ExitCode assumes the callback has run by the time the wait form
    /// returns.
    /// </summary>
    public int Launch() {
        Util.Log.Debug("Ejecutando wizard de configuración");
        Process wizardProcess = null;
        UIFacade.ShowWaitFormWhileRunning("Ejecutando Asistente de Configuración. Por favor, espere...", w => {
            var path = Util.GetInstallPath();
            wizardProcess = new Process {
                StartInfo = {
                    WorkingDirectory = path,
                    FileName = Path.Combine(path, "Wizard.exe"),
                    Arguments = "--install"
                }
            };
            Util.Log.Debug($"Ejecutando {wizardProcess.StartInfo.FileName}");
            wizardProcess.Start();
            // Waits until the wizard's window is ready for input, then keeps waiting until the
            // process exits.
            wizardProcess.WaitForInputIdle();
            
            wizardProcess.WaitForExit();
        });
        Util.Log.Debug($"Wizard ejecutado con código de retorno = {wizardProcess.ExitCode}");
        return wizardProcess.ExitCode;
    }
}
