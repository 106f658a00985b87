/*
 * Starts, launches and stops the Ágora programs during setup. RestartServerIfInstalled starts the
 * Windows service named "Ágora" if it is stopped, then polls for the flag file that signals the
 * server is listening. ExecuteRequiredApplicationsAfterInstall launches executables relative to
 * the install path through ExecuteFromInstallPath. KillRequiredApplications stops the service and
 * then kills matching processes by name. The first two methods run their work inside
 * UIFacade.ShowWaitFormWhileRunning, so a wait message is shown while the work runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using CALVILIO.POS.Setup.Common.UI;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.Common;

public static class AgoraProcessManager
{
    /// <summary>
    /// If an Agora server is installed, start the server.
    /// </summary>
    public static void RestartServerIfInstalled()
    {
        if (!Util.IsAgoraServerInstalled)
        {
            return;
        }

        UIFacade.ShowWaitFormWhileRunning("Iniciando servicio de Ágora. Por favor, espere...", _ =>
        {
            // Run the service
            var serviceController = new ServiceController("Ágora");
            // Start is called only from the Stopped state; a service that is already running is
            // left as it is, so nothing is actually restarted in that case.
            if (serviceController.Status == ServiceControllerStatus.Stopped)
            {
                serviceController.Start();
            }

            // Wait until the server is listening for clients
            var startTime = DateTime.Now;
            // Polls every 100 ms for at most 30 seconds; if the flag file never appears, the loop
            // simply ends and the method returns without reporting any error.
            while ((DateTime.Now - startTime) < TimeSpan.FromSeconds(30) && !File.Exists(Util.ServerStartedFlagFile))
            {
                Thread.Sleep(100);
            }
        });
    }

    public static void ExecuteRequiredApplicationsAfterInstall(bool restartAgoraPos = false)
    {
        UIFacade.ShowWaitFormWhileRunning("Ejecutando Ágora. Por favor, espere...", _ =>
        {
            // Ejecutar el ServerCfg.exe
            if (Util.IsAgoraServerInstalled)
            {
                ExecuteFromInstallPath(@"ServerCfg.exe", false);
            }

            if (restartAgoraPos)
            {
                // Ejecutar AgoraPos
                ExecuteFromInstallPath(@"pos\AgoraPos.exe", false);
            }
        });
    }

    private static void ExecuteFromInstallPath(string filename, bool waitForInputIdle)
    {
        var installPath = Util.GetInstallPath();
        // filename may include a subfolder, as in pos\AgoraPos.exe, but the working directory
        // stays the install root, not the executable's own folder.
        var executablePath = Path.Combine(installPath, filename);

        Util.Log.Debug($"Ejecutando {executablePath}");

        var process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = executablePath,
                WorkingDirectory = installPath,
            }
        };
        process.Start();

        if (waitForInputIdle)
        {
            // Both calls in this class pass false, so the launched programs are not waited on.
            process.WaitForInputIdle();
        }
    }

    public static void KillRequiredApplications()
    {
        var services = new List<ServiceController>(ServiceController.GetServices());

        // Checks that the service exists before touching it, so machines without the server go
        // straight to killing processes.
        var agoraService = services.Find(s => s.ServiceName == "Ágora");
        if (agoraService != null)
        {
            var serviceController = new ServiceController("Ágora");
            if (serviceController.Status != ServiceControllerStatus.Stopped)
            {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.MaxValue);
            }
        }

        List<string> applicationsToKill =
        [
            "PosCfg", 
            "Agora",
            "AgoraAdmin",
            "RemoteSupport",
            "Wizard",
            "ServerCfg",
            "AgoraServer",
            "NativeBridge",
            "AgoraPos"
        ];

        foreach (var process in Process.GetProcesses())
        {
            // ProcessName carries no .exe extension and is matched exactly and case-sensitively
            // against the list.
            if (applicationsToKill.Contains(process.ProcessName))
            {
                if (process.HasExited)
                {
                    Util.Log.Debug($"No es necesario cerrar el proceso {process.ProcessName} porque ya ha terminado");
                    continue; // El proceso ya ha terminado por algún motivo, nada que hacer
                }

                Util.Log.Debug($"Intentando cerrar proceso {process.ProcessName}");
                process.Kill();
                Util.Log.Debug($"Proceso {process.ProcessName} cerrado");
            }
        }
    }
}
