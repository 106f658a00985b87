/*
 * Decides whether SQL Server Express must be installed and, only after user confirmation,
 * delegates to the injected installer. The checks run in order: server not installed, a working
 * existing hibernate configuration, then a registered AGORA instance, and each one short-circuits
 * with 0. InstallationWasLaunched records whether the installer actually ran, for the caller to
 * read afterwards.
 */
using System;
using System.IO;
using Microsoft.Data.SqlClient;
using CALVILIO.POS.Setup.Common;
using CALVILIO.POS.Setup.Common.UI;
using CALVILIO.POS.Setup.InstallSqlExpress.Components;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.InstallSqlExpress.Presenters {
    public class InstallSqlExpressPresenter : IComponentInstaller {
        private const string INSTALL_SQL_SERVER =
            "Microsoft SQL Server no se encuentra instalado y es necesario para la ejecución de Ágora.\r\n\r\n" +
            "¿Desea instalarlo en este equipo?";

        private const string INSTALL_AGORA_INSTANCE =
            "Microsoft SQL Server se encuentra instalado pero su configuración actual no permite la ejecución de Ágora.\r\n" +
            " ¿Desea reconfigurarlo?";

        private readonly IComponentChecker sqlExpressChecker;
        private readonly IComponentInstaller sqlExpressInstaller;
        private bool installationWasLaunched;

        public InstallSqlExpressPresenter(IComponentChecker sqlExpressChecker, IComponentInstaller sqlExpressInstaller) {
            this.sqlExpressChecker = sqlExpressChecker;
            this.sqlExpressInstaller = sqlExpressInstaller;
        }


        /// <summary>
        /// Every path returns 0 except the one that runs the installer, whose code is returned
        /// unchanged.
        /// </summary>
        public int Install() {
            if (!Util.IsAgoraServerInstalled) {
                installationWasLaunched = false;
                Util.Log.Debug("ÁgoraServer no está instalado");
                return 0;
            }

            if (CanConnectWithExistingHibernateCfg()) {
                Util.Log.Debug("Existe una configuración previa que funciona");
                installationWasLaunched = false;
                return 0;
            }
            // Reached only when the old configuration is absent or fails to connect. Deleting it
            // lets a fresh one be deployed later, since deployment skips files that already exist.
            RemoveExistingHibernateCfg();
            if (ExistsAgoraSQLInstance()) {
                Util.Log.Debug("Existe una instancia de Agora SQL");
                installationWasLaunched = false;
                return 0;
            }

            installationWasLaunched = false;
            // The prompt wording depends on whether the checker already sees SQL Server. Declining
            // returns 0 with the flag left false.
            if (!UIFacade.ShowConfirm(sqlExpressChecker.IsInstalled() ? INSTALL_AGORA_INSTANCE : INSTALL_SQL_SERVER)) {
                Util.Log.Debug("El usuario no quiere instalar SQL Server");
                return 0;
            }

            installationWasLaunched = true;
            return sqlExpressInstaller.Install();
        }

        public bool InstallationWasLaunched => installationWasLaunched;

        private static void RemoveExistingHibernateCfg() {
            if (File.Exists(Util.HibernateConfigFile)) {
                File.Delete(Util.HibernateConfigFile);
                Util.Log.Debug("Borramos el antiguo hibernate.cfg.xml");
            }
        }

        /// <summary>
        /// An absent file returns false without logging. Any other failure, such as an unreachable
        /// server, is logged and read as false.
        /// </summary>
        private static bool CanConnectWithExistingHibernateCfg() {
            try {
                if (!File.Exists(Util.HibernateConfigFile))
                    return false;

                using (var connection = new SqlConnection(Util.GetConnectionString()))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception ex) {
                Util.Log.Fatal("No se consiguió conectar con una configuración anterior", ex);
                return false;
            }
        }

		private static bool ExistsAgoraSQLInstance()
		{
			return ExistsSqlServer2014Instance() || ExistsSqlServer2022Instance();
		}
		private static bool ExistsSqlServerInstance(string instanceName, string expectedVersionPrefix)
		{
			try {
				// A null key means the registry has no instance list, so no instance is reported.
				using var key = Registry64.Open(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL", Registry64.RegSAM.AllAccess);
				if (key == null) return false;

				var value = key.GetStringValue(instanceName);
				// A case-insensitive prefix match on the instance's registered value. For example,
				// a value starting with mssql16 passes the second check, and any other prefix
				// fails both.
				return value != null && value.StartsWith(expectedVersionPrefix, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception e) {
				Util.Log.Debug("No se pudo encontrar la instancia SQL " + instanceName, e);
				return false;
			}
		}

		private static bool ExistsSqlServer2014Instance()
		{
			return ExistsSqlServerInstance("AGORA", "MSSQL12");
		}

		private static bool ExistsSqlServer2022Instance()
		{
			return ExistsSqlServerInstance("AGORA", "MSSQL16");
		}


	}
}
