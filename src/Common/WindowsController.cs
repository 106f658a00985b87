using System.Diagnostics;

namespace CALVILIO.POS.Setup.Common;

public static class WindowsController
{
    /// <summary>
    /// Restarts Windows at once. The call returns while the shutdown is under way.
    /// </summary>
    public static void Reboot()
    {
        Util.Log.Debug("Reiniciando Windows");
        Process.Start(new ProcessStartInfo("shutdown.exe", "/r /t 0") { CreateNoWindow = true, UseShellExecute = false });
    }
}
