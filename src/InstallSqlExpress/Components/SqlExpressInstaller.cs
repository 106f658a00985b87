/*
 * Installs SQL Server Express behind a wait form in two child-process steps. The bundled
 * self-extracting setup is unpacked into a temp folder, and an embedded configuration file is
 * written there with machine-specific paths and the current user. Setup.exe then runs against that
 * file. On success or a reboot request, the service start mode is set to auto and the temp folder
 * is deleted; otherwise an error dialog shows the code.
 */
using CALVILIO.POS.Setup.Common.UI;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using CALVILIO.POS.Setup.Common;

namespace CALVILIO.POS.Setup.InstallSqlExpress.Components
{
	public class SqlExpressInstaller : IComponentInstaller {

        /// <summary>
        /// Returns 0 on success, 3010 when setup succeeded but asks for a reboot, -1 when extraction
        /// or setup throws, otherwise the failing extractor or setup exit code. A failure is also
        /// shown in hex, for example 1603 as 0x00000643.
        /// </summary>
        public int Install()
        {
            // Written inside the callback and read after ShowWaitFormWhileRunning returns, so the
            // returned value relies on the callback having run by then.
            int result = 0;
            UIFacade.ShowWaitFormWhileRunning("Instalando Microsoft SQL Server 2022 Express Edition. Por favor, espere...", (WaitForm form) =>
            {
                // This is a fixed folder under the user temp path. Failures skip the deletion
                // below, so a later run reuses whatever was left there.
                var setupFolder = Path.Combine(Path.GetTempPath(), "SQLEXPR_SETUP");
                try
                {
                    result = ExtractSQLInstallerTo(setupFolder);
                    // A nonzero extractor code skips setup and becomes the result.
                    if (result == 0)
                        result = InstallSql(setupFolder);
                }
                catch (Exception ex)
                {
                    Util.Log.Error("Error al instalar SQL Server 2022 Express Edition", ex);
                    result = -1;
                }
                finally
                {
                    // The finally block also runs after an exception, when result is -1, so thrown
                    // failures get the error dialog too.
                    if (result == 0 || result == Program.MSI_REBOOT_EXIT_CODE)
                    {
                        // Runs before the folder is deleted. Its own failures are only logged and
                        // never change result.
                        RemoveSQLDelayedStart();
                        Util.Log.Debug("Borrando carpeta temporal " + setupFolder);
                        if (Directory.Exists(setupFolder))
                            Directory.Delete(setupFolder, true);
                    }
                    else
                        UIFacade.ShowError($"No ha sido posible instalar SQL Server 2022 Express Edition.\r\n\r\nCódigo de Error: {result} (0x{result:X8})");
                }
            });
            return result;
        }

        private static int InstallSql(string setupFolder)
        {
            Util.Log.Debug("Instalando de SqlExpress");
            // No shell and a hidden window, so setup runs unattended, driven entirely by the
            // configuration file.
            using var installerProcess = new Process
			{
				StartInfo =
				{
					FileName = Path.Combine(setupFolder, "Setup.exe"),
                    Arguments = "/ConfigurationFile=\"" + Path.Combine(setupFolder, "ConfigurationFile.ini") + "\"",
					UseShellExecute = false,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				}
			};
			installerProcess.Start();
            Util.Log.Debug("Esperando a que termine la instalación de SqlExpress");
            // A synchronous wait, so the wait form stays up for the whole setup.
            installerProcess.WaitForExit();
            Util.Log.Debug("Terminada instalación de SqlExpress. ExitCode: " + installerProcess.ExitCode);
			return installerProcess.ExitCode;
		}

		private static int ExtractSQLInstallerTo(string folder)
		{
			Util.Log.Debug("Extrayendo instalador de SqlExpress a " + folder);
			// /q extracts quietly and /x: names the target folder. The folder is quoted so paths
			// with spaces work.
			using var extractorProcess = new Process
			{
				StartInfo =
				{
					FileName = GetSqlExpressSetupFilePath(),
					Arguments = "/q /x:\"" + folder + "\"",
					UseShellExecute = false
				}
			};
			extractorProcess.Start();
            Util.Log.Debug("Esperando a que termine la extracción del instalador de SqlExpress");
            extractorProcess.WaitForExit();
            Util.Log.Debug("Terminada extracción de SqlExpress. ExitCode: " + extractorProcess.ExitCode);
			// The configuration file is written only into a successful extraction.
			if (extractorProcess.ExitCode == 0)
				CopyConfigFile(folder);
			return extractorProcess.ExitCode;
		}

		private static void CopyConfigFile(string folder) {
			Util.Log.Debug("Copiando fichero de Configuración de SQL a " + folder);
			var fileName = Path.Combine(folder, "ConfigurationFile.ini");
			// Copies the embedded resource in 1 KB chunks. FileMode.Create replaces any file left
			// by an earlier run.
			using (Stream src = Assembly.GetExecutingAssembly().GetManifestResourceStream("CALVILIO.POS.Setup.ConfigurationFile.ini"))
			using (FileStream dst = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
				var buffer = new byte[1024];
				int sz;
				while ((sz = src.Read(buffer, 0, buffer.Length)) > 0) dst.Write(buffer, 0, sz);
			}
            Util.Log.Debug("Copiado fichero de Configuración de SQL");
            // On a 64-bit OS, %ProgramW6432% gives the native Program Files folder even to a
            // 32-bit process, and the WOW shared directory uses Program Files (x86). On a 32-bit
            // OS both use %ProgramFiles%.
            var progFiles = Environment.ExpandEnvironmentVariables(WindowsUtils.Is64BitOperatingSystem() ? "%ProgramW6432%" : "%ProgramFiles%");
            var progFilesX86 = Environment.ExpandEnvironmentVariables(WindowsUtils.Is64BitOperatingSystem() ? "%ProgramFiles(x86)%" : "%ProgramFiles%");
			var text = File.ReadAllText(fileName).
				Replace("%INSTALLSHAREDDIR%", Path.Combine(progFiles, "Microsoft SQL Server")).
				Replace("%INSTALLSHAREDWOWDIR%", Path.Combine(progFilesX86, "Microsoft SQL Server")).
				Replace("%INSTANCEDIR%", Path.Combine(progFiles, "Microsoft SQL Server")).
				Replace("%SQLSYSADMINACCOUNTS%", WindowsIdentity.GetCurrent().Name);
			// Written with Encoding.Default rather than the UTF-8 that File.WriteAllText uses
			// without an encoding argument.
			File.WriteAllText(fileName, text, System.Text.Encoding.Default);
		}
        private static string GetSqlExpressSetupFilePath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SqlExpress\\SQLEXPR_x64_ENU.EXE");
        }

        private void RemoveSQLDelayedStart()
        {
            try
            {
                Util.Log.Debug("Quitando inicio retardado de MSSQL$AGORA");
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = "sc.exe";
                // sc.exe requires the space after "start=". The value auto sets a plain automatic
                // start for the MSSQL$AGORA service.
                startInfo.Arguments = "config \"MSSQL$AGORA\" start= auto";
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = true;

                using var process = Process.Start(startInfo);
                // Process.Start can return null when no new process is started, hence the
                // null-conditional wait.
                process?.WaitForExit();
                Util.Log.Debug("Inicio retardado de MSSQL$AGORA eliminado");
            }
            catch (Exception ex)
            {
                Util.Log.Error("No se ha podido eliminar el inicio retardado de MSSQL$AGORA", ex);
            }
        }
    }
}
