/*
 * Runs the whole setup in a fixed order. It starts with logging and global exception handling,
 * then the prerequisite and pending-reboot checks, the application wizard, the support-contract
 * check and SQL Server Express. Configuration files, the service, the optional configuration
 * wizard, the security policy, bridge configuration and a server restart follow. A failure code
 * from any checked step ends Main with that code. Reboot codes from the two installers are
 * remembered and answered with one restart prompt at the end.
 */
using System;
using System.IO;
using System.Xml;
using CALVILIO.POS.Setup.Common;
using CALVILIO.POS.Setup.Common.UI;
using CALVILIO.POS.Setup.InstallAgora;
using CALVILIO.POS.Setup.InstallSqlExpress.Components;
using CALVILIO.POS.Setup.InstallSqlExpress.Presenters;
using CALVILIO.POS.Setup.LaunchWizard;
using CALVILIO.POS.Setup.SupportContract;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup;

static class Program {
    /// <summary>
    /// Assigned inside InstallSqlExpress and read later in Main, so that call must come first.
    /// </summary>
    private static InstallSqlExpressPresenter installSqlExpressPresenter;
    /// <summary>
    /// The Windows Installer code for success with a reboot required. SqlExpressInstaller also
    /// treats it as success.
    /// </summary>
    internal const int MSI_REBOOT_EXIT_CODE = 3010;

    [STAThread]
    static int Main() {
        ApplicationConfiguration.Initialize();
        // Logging is set up before anything that logs, including the exception handler attached
        // next.
        Util.Log = new Log("Ágora - Instalador.log");
        Util.Log.Debug("***Iniciando Setup.exe***");
        var handler = new GlobalExceptionHandler();
        handler.AttachToUnhandledExceptions();
        Util.DisableForceUnload();
        DummyMac.GenerateIfNeeded();
        
        if (!new InstallationPrerequisites().Check())
            return -1;

        // The user is asked only when a reboot is pending, and declining ends setup with -1.
        if (RebootIsPending() && !UserWantsToContinue())
            return -1;

        var exitCode = InstallAgora();
        // Only 0 and 3010 continue. A cancelled wizard's -1 or a failed package code is returned
        // as is.
        if (exitCode != 0 && exitCode != MSI_REBOOT_EXIT_CODE)
            return exitCode;

        var agoraRebootPending = exitCode == MSI_REBOOT_EXIT_CODE;

        new SupportContractChecker().Check();
        exitCode = InstallSqlExpress();
        var sqlRebootPending = exitCode == MSI_REBOOT_EXIT_CODE;
        if (exitCode != 0 && exitCode != MSI_REBOOT_EXIT_CODE)
            return exitCode;

        exitCode = DeployConfigurationFiles();
        if (exitCode != 0)
            return exitCode;

        ServiceConfigurator.ConfigureService();
        // The configuration wizard runs only when SQL Server installation was started in this run
        // and its code let setup continue.
        if (installSqlExpressPresenter.InstallationWasLaunched)
            new WizardLauncher().Launch();
        exitCode = new SecurityPolicyManager().Apply("CALVILIO.POS.Setup.SecurityConfig.inf");
        if (exitCode != 0)
            return exitCode;

        new NativeBridgeConfigurator().Configure();
        AgoraProcessManager.RestartServerIfInstalled();
        AgoraProcessManager.ExecuteRequiredApplicationsAfterInstall(false);
        // Here exitCode is the security policy result, 0, so Main returns 0 whether or not the
        // user restarts.
        if (sqlRebootPending || agoraRebootPending) {
            Util.Log.Debug($"Han pedido reinicio tras las instalación: Ágora {agoraRebootPending}, SQL Server {sqlRebootPending}");
            if (UIFacade.ShowConfirm("Es necesario reiniciar el equipo para completar la instalación. ¿Desea reiniciarlo ahora?")) {
                Util.Log.Debug("Reiniciando equipo para completar la instalación");
                WindowsController.Reboot();
                return exitCode;
            }

            Util.Log.Debug("El usuario no ha querido reiniciar el equipo para completar la instalación");
        }

        UIFacade.ShowInfo("La instalación de Ágora se ha completado con éxito.");
        Util.Log.Debug("***Terminado Setup.exe***");
        return exitCode;
    }

    private static bool RebootIsPending() {
        // Only the presence of each key is checked; their values are never read.
        using var componentBasedServicing = Registry64.Open(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending", Registry64.RegSAM.Read);
        using var windowsUpdate = Registry64.Open(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired", Registry64.RegSAM.Read);
        Util.Log.Debug("Component Based Servicing presente: " + (componentBasedServicing != null));
        Util.Log.Debug("Windows Update presente: " + (windowsUpdate != null));
        return componentBasedServicing != null || windowsUpdate != null;
    }

    private static bool UserWantsToContinue()
    {
        var continueUsingTheSystem = UIFacade.ShowConfirm("El sistema necesita reiniciarse antes de continuar. Puede continuar con la instalación, aunque podrían producirse errores si decide no reiniciar antes.\r\n\r\n" +
                                             "¿Desea continuar con la instalación?");
        if (continueUsingTheSystem)
        {
            Util.Log.Debug("El usuario acepta continuar con la instalación habiendo un reinicio de sistema pendiente.");
        }

        return continueUsingTheSystem;
    }

    private static int DeployConfigurationFiles() {
        Util.Log.Debug("Desplegando archivos de configuración");
        try {
            DeployConfigurationFile("log4net.config", "log4net.config");
            DeployConfigurationFile("hibernate.deploy.cfg.xml", "hibernate.cfg.xml");
            // server.settings.xml is deployed before UpdateInstallationType reads it, so a fresh
            // install has a file to update.
            if (Util.IsAgoraServerInstalled || Util.IsAgoraHubInstalled) {
                DeployConfigurationFile("server.settings.xml", "server.settings.xml");
                UpdateInstallationType();
            }

            if (Util.IsAnyAgoraClientInstalled)
                DeployConfigurationFile("pos.settings.xml", "pos.settings.xml");

            return 0;
        } catch (Exception ex) {
            UIFacade.ShowError($"Ha ocurrido un error inesperado al desplegar los archivos de configuración.\r\nEx: {ex.Message}");
            Util.Log.Debug($"Error al copiar archivos de configuración: {ex}");
            return -1;
        }
    }

    private static void UpdateInstallationType() {
        var serverSettingsPath = Path.Combine(Util.GetInstallPath(), "server.settings.xml");
        var xDoc = new XmlDocument();
        using (var readerXml = new XmlTextReader(serverSettingsPath)) {
            xDoc.Load(readerXml);
            var installationTypeNode = xDoc.SelectSingleNode("ServerSettings/InstallationType");
            // A file without InstallationType gets one appended to the ServerSettings root,
            // starting as Standalone.
            if (installationTypeNode == null) {
                installationTypeNode = xDoc.CreateElement("InstallationType");
                installationTypeNode.InnerText = "Standalone";
                var serverSettings = xDoc.SelectSingleNode("ServerSettings");
                serverSettings.AppendChild(installationTypeNode);
            }

            // An installed hub forces Hub. Otherwise only Hub is reset to Standalone, and any
            // other value is kept as it was.
            if (Util.IsAgoraHubInstalled)
                installationTypeNode.InnerText = "Hub";
            else if (installationTypeNode.InnerText == "Hub")
                installationTypeNode.InnerText = "Standalone";
        }

        // Saved after the using block, so the reader has released its handle on the same file.
        xDoc.Save(serverSettingsPath);
    }

    private static void DeployConfigurationFile(string resourceName, string targetFileName) {
        var installPath = Util.GetInstallPath();
        if (installPath == null) {
            Util.Log.Debug("No se ha encontrado la ruta de instalación. Probablemente se trate de una desinstalación de la aplicación");
            return;
        }

        var filePath = Path.Combine(installPath, targetFileName);
        // Resources carry the namespace prefix, and the target name can differ:
        // hibernate.deploy.cfg.xml is written as hibernate.cfg.xml.
        var resourceFullName = $"CALVILIO.POS.Setup.{resourceName}";
        Util.Log.Debug($"Comprobando si es necesario extraer recurso {resourceFullName} a fichero {filePath}");
        // Existing files are never overwritten, which keeps local changes. A deleted file is
        // recreated from its resource on the next run.
        if (File.Exists(filePath))
            return;

        Util.Log.Debug($"Copiando {targetFileName}");
        Util.ExtractResourceToFile(resourceFullName, filePath);
    }

    private static int InstallAgora() {
        var controller = new InstallAgoraController();
        return controller.Install();
    }

    private static int InstallSqlExpress() {
        Util.Log.Debug("Lanzando la instalación de SqlExpress");
        IComponentChecker sqlExpressChecker = new SqlExpressChecker();
        IComponentInstaller sqlExpressInstaller = new SqlExpressInstaller();
        // Stored in the static field so Main can later ask whether the installation was launched.
        installSqlExpressPresenter = new InstallSqlExpressPresenter(sqlExpressChecker, sqlExpressInstaller);
        var exitCode = installSqlExpressPresenter.Install();
        Util.Log.Debug($"Terminada instalación de SqlExpress con exitCode = {exitCode}");
        return exitCode;
    }
}
