using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.Common;

/// <summary>
/// Shared helpers. What the installed product records (install path, features, support contract)
/// lives in the same registry key as DummyMac's "dmac".
/// </summary>
public static class Util
{
    public const string SERVER_FEATURE = "AgoraServer";
    public const string HUB_FEATURE = "AgoraHub";
    public const string POS_FEATURE = "AgoraPos";

    private const string AGORA_KEY = @"Software\CALVILIO Microelectronics\Agora";

    public static ILog Log { get; set; }

    public static bool IsAgoraServerInstalled => IsFeatureInstalled(SERVER_FEATURE);

    public static bool IsAgoraHubInstalled => IsFeatureInstalled(HUB_FEATURE);

    public static bool IsAnyAgoraClientInstalled => IsFeatureInstalled(POS_FEATURE);

    public static bool IsAnyAgoraComponentInstalled => IsAgoraServerInstalled || IsAgoraHubInstalled || IsAnyAgoraClientInstalled;

    public static string HibernateConfigFile => Path.Combine(GetInstallPath(), "hibernate.cfg.xml");

    /// <summary>
    /// Written by the server once it listens for clients.
    /// </summary>
    public static string ServerStartedFlagFile => Path.Combine(GetInstallPath(), "server.started");

    /// <summary>
    /// Sets the "DisableForceUnload" policy, so Windows does not unload the user's registry at log
    /// off while the service still uses it.
    /// </summary>
    public static void DisableForceUnload()
    {
        using var key = Registry64.OpenOrCreate(RegistryHive.LocalMachine, @"SOFTWARE\Policies\Microsoft\Windows\System");
        key.SetValue("DisableForceUnload", 1);
    }

    /// <summary>
    /// Null when no install has recorded its path.
    /// </summary>
    public static string GetInstallPath()
    {
        return GetAgoraValue("InstallPath");
    }

    public static bool ExistsSupportContract()
    {
        return !string.IsNullOrEmpty(GetAgoraValue("SupportContract"));
    }

    public static void WriteSupportContract(DateTime date)
    {
        using var key = Registry64.OpenOrCreate(RegistryHive.LocalMachine, AGORA_KEY);
        key.SetStringValue("SupportContract", date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }

    public static void ExtractResourceToFile(string resourceName, string filePath)
    {
        using var resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        using var file = File.Create(filePath);
        resource.CopyTo(file);
    }

    /// <summary>
    /// Stops the service and programs of a previous install first, then waits for msiexec and
    /// returns its exit code.
    /// </summary>
    public static int ExecuteMsiUsingSilentMode(string msiPath, string installLocation, string[] features)
    {
        AgoraProcessManager.KillRequiredApplications();
        var arguments = $"/i \"{msiPath}\" /qn INSTALLDIR=\"{installLocation}\" ADDLOCAL={string.Join(",", features)}";
        Log.Debug($"Ejecutando msiexec {arguments}");
        using var process = Process.Start(new ProcessStartInfo("msiexec", arguments) { UseShellExecute = false });
        process.WaitForExit();
        Log.Debug($"Terminado msiexec con código {process.ExitCode}");
        return process.ExitCode;
    }

    /// <summary>
    /// The "connection.connection_string" property of hibernate.cfg.xml, or null when it has none.
    /// </summary>
    public static string GetConnectionString()
    {
        var xDoc = new XmlDocument();
        xDoc.Load(HibernateConfigFile);
        foreach (XmlElement property in xDoc.GetElementsByTagName("property"))
        {
            if (property.GetAttribute("name") == "connection.connection_string")
                return property.InnerText;
        }

        return null;
    }

    /// <summary>
    /// The installed features are kept as a comma-separated list, as passed to ADDLOCAL.
    /// </summary>
    private static bool IsFeatureInstalled(string feature)
    {
        return Array.IndexOf((GetAgoraValue("Features") ?? "").Split(','), feature) >= 0;
    }

    private static string GetAgoraValue(string name)
    {
        using var key = Registry64.Open(RegistryHive.LocalMachine, AGORA_KEY, Registry64.RegSAM.Read);
        return key?.GetStringValue(name);
    }
}
