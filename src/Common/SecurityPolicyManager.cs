using System.Diagnostics;
using System.IO;
using CALVILIO.POS.Setup.Common.UI;

namespace CALVILIO.POS.Setup.Common;

public class SecurityPolicyManager
{
    /// <summary>
    /// Applies the security template embedded as resourceName with secedit and returns its exit
    /// code. The template and secedit's database are temporary files.
    /// </summary>
    public int Apply(string resourceName)
    {
        var templateFile = Path.Combine(Path.GetTempPath(), "SecurityConfig.inf");
        var databaseFile = Path.ChangeExtension(templateFile, ".sdb");
        Util.Log.Debug($"Aplicando directiva de seguridad {resourceName}");
        Util.ExtractResourceToFile(resourceName, templateFile);
        using var process = Process.Start(new ProcessStartInfo("secedit.exe", $"/configure /db \"{databaseFile}\" /cfg \"{templateFile}\" /quiet") { CreateNoWindow = true, UseShellExecute = false });
        process.WaitForExit();
        File.Delete(templateFile);
        File.Delete(databaseFile);
        Util.Log.Debug($"Aplicada directiva de seguridad con código {process.ExitCode}");
        if (process.ExitCode != 0)
            UIFacade.ShowError($"No ha sido posible aplicar la directiva de seguridad de Ágora.\r\n\r\nCódigo de Error: {process.ExitCode}");
        return process.ExitCode;
    }
}
