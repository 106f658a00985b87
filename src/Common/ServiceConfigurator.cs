using System.Diagnostics;

namespace CALVILIO.POS.Setup.Common;

public static class ServiceConfigurator
{
    /// <summary>
    /// Makes the Ágora service start with Windows. Only a server install has the service.
    /// </summary>
    public static void ConfigureService()
    {
        if (!Util.IsAgoraServerInstalled)
            return;

        Util.Log.Debug("Configurando inicio automático del servicio de Ágora");
        // sc.exe needs the space after "start=".
        using var process = Process.Start(new ProcessStartInfo("sc.exe", "config \"Ágora\" start= auto") { CreateNoWindow = true, UseShellExecute = false });
        process.WaitForExit();
        Util.Log.Debug($"Configurado servicio de Ágora con código {process.ExitCode}");
    }
}
