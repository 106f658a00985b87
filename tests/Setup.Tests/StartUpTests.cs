/*
 * Starts Setup through its entry point or runs the prerequisite check, answering the boxes from
 * the user thread. Cancelling the first window returns -1 after startup has written a policy value
 * and a dmac value. A bare RebootRequired key makes Setup ask first. Build 10240 fails the Windows
 * check, while 14393 passes it but stops on a recorded Agora feature.
 */
using CALVILIO.POS.Setup.Common;
using Microsoft.Win32;
using Xunit;

namespace CALVILIO.POS.Setup.Tests;

public class StartUpTests : SetupTest
{
    [Fact]
    public void StartRecordsItsRegistryValuesAndCancelEndsWithMinusOne()
    {
        Assert.Equal(-1, RunAsUser(RunSetup, Click("Cancelar")));

        // Registry writes show up as files under State/registry, with the path in lower case and
        // the value as dword text.
        Assert.Equal("dword:00000001", ReadState("registry/hkey_local_machine/software/policies/microsoft/windows/system/disableforceunload"));
        var dmac = GetValue(AGORA_KEY, "dmac");
        Assert.Matches("^X[0-9A-F](:[0-9A-F]{2}){5}$", dmac);
        // Calling this again keeps the existing dmac rather than creating a new one.
        DummyMac.GenerateIfNeeded();
        Assert.Equal(dmac, GetValue(AGORA_KEY, "dmac"));
    }

    [Fact]
    public void PendingRebootAsksBeforeGoingOn()
    {
        // The key only needs to exist; it has no values.
        Registry64.OpenOrCreate(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired").Dispose();

        Assert.Equal(-1, RunAsUser(RunSetup, Click("No")));

        Assert.StartsWith("El sistema necesita reiniciarse antes de continuar.", Assert.Single(Messages));
    }

    [Fact]
    public void PrerequisitesStopAtAnOldWindowsOrAnInstalledComponent()
    {
        Assert.True(RunAsUser(new InstallationPrerequisites().Check));

        SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", "10240");
        // Build 10240 fails the check, which answers the first message.
        Assert.False(RunAsUser(new InstallationPrerequisites().Check, Click("OK")));
        SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", "14393");
        SetValue(AGORA_KEY, "Features", Util.POS_FEATURE);
        // Build 14393 passes the Windows check, so this failure comes from the Features value
        // instead, as the second message shows.
        Assert.False(RunAsUser(new InstallationPrerequisites().Check, Click("OK")));

        Assert.StartsWith("Su versión de Windows no está soportada. Ágora requiere al menos", Messages[0]);
        Assert.StartsWith("Ya está instalada una versión de Ágora", Messages[1]);
    }
}
