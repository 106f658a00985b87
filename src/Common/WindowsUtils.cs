using System;
using Microsoft.Win32;

namespace CALVILIO.POS.Setup.Common;

public static class WindowsUtils
{
    private const int MINIMUM_BUILD = 14393;

    /// <summary>
    /// The build is read from the registry, because Environment.OSVersion reports Windows 8
    /// (build 9200) to programs without a compatibility manifest.
    /// </summary>
    public static bool IsOSSupported()
    {
        using var key = Registry64.Open(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", Registry64.RegSAM.Read);
        return int.TryParse(key?.GetStringValue("CurrentBuildNumber"), out var build) && build >= MINIMUM_BUILD;
    }

    public static bool Is64BitOperatingSystem()
    {
        return Environment.Is64BitOperatingSystem;
    }
}
