/*
 * Decides whether installation may start by running checks in order: supported Windows version,
 * 64-bit OS, administrator role, and no Ágora component already present.
 */
using System.Security.Principal;
using CALVILIO.POS.Setup.Common.UI;

namespace CALVILIO.POS.Setup.Common;

public class InstallationPrerequisites
{
    /// <summary>
    /// Returns at the first failing check after logging and showing its message, so the user sees
    /// only one reason; true means every check passed.
    /// </summary>
    public bool Check()
    {
        if (!WindowsUtils.IsOSSupported())
        {
            ShowMessage(
                "Su versión de Windows no está soportada. Ágora requiere al menos Windows 10 1607 (build 14393) o Windows Server 2016, o superior.");
            return false;
        }

        if (!WindowsUtils.Is64BitOperatingSystem())
        {
            ShowMessage(
                "Su versión de Windows no está soportada. Ágora requiere un sistema operativo de 64 bits.");
            return false;
        }

        if (!new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
        {
            ShowMessage(
                "Para instalar Ágora es necesario tener privilegios de Administrador.");
            return false;
        }

        // An existing installation blocks the setup entirely rather than being upgraded.
        if (Util.IsAnyAgoraComponentInstalled)
        {
            ShowMessage("Ya está instalada una versión de Ágora, continuar con la instalación podría provocar la pérdida irremediable de todos sus datos, por lo que la instalación será cancelada." +
                             "\r\nPara actualizarla consulte con su distribuidor.");
            return false;
        }

        return true;
    }

    private static void ShowMessage(string message)
    {
        Util.Log.Debug(message);
        UIFacade.ShowError(message);
    }
}
