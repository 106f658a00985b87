/*
 * Drives the Agora install wizard through RunAsUser by clicking its buttons by caption and typing
 * into the location box, then checks the exit code, the files on disk and the install state that
 * Util reports. One test installs into the test folder. The other makes the chosen folder
 * impossible to create, so the wizard shows an error box and returns its code.
 */
using System.IO;
using CALVILIO.POS.Setup.Common;
using CALVILIO.POS.Setup.InstallAgora;
using Xunit;

namespace CALVILIO.POS.Setup.Tests;

public class InstallAgoraTests : SetupTest
{
    [Fact]
    public void WizardInstallsTheChosenFeatures()
    {
        // Atrás and then Siguiente go back a page and return, so the typed folder must survive
        // that round trip for the file checks below to pass.
        var exitCode = RunAsUser(new InstallAgoraController().Install,
            Click("Siguiente"), Type("txtInstallLocation", InstallFolder), Click("Siguiente"), Click("Atrás"),
            Click("Siguiente"), Click("Instalar"), Click("Terminar"));

        Assert.Equal(0, exitCode);
        Assert.True(File.Exists(Path.Combine(InstallFolder, "AgoraServer.exe")));
        Assert.True(File.Exists(Path.Combine(InstallFolder, "pos", "AgoraPos.exe")));
        // Server and POS files are present but no hub executable; the Util flags below must agree.
        Assert.False(File.Exists(Path.Combine(InstallFolder, "AgoraHub.exe")));
        Assert.Equal(InstallFolder, Util.GetInstallPath());
        Assert.True(Util.IsAgoraServerInstalled && Util.IsAnyAgoraClientInstalled && !Util.IsAgoraHubInstalled);
    }

    [Fact]
    public void WizardShowsThePackageErrorAndEndsWithItsCode()
    {
        // This plain file becomes a parent of the typed location, so no folder can be created
        // there.
        File.WriteAllText(Path.Combine(State, "file"), "");

        var exitCode = RunAsUser(new InstallAgoraController().Install,
            Click("Siguiente"), Type("txtInstallLocation", Path.Combine(State, "file", "Ágora")), Click("Siguiente"),
            Click("Instalar"), Click("OK"));

        Assert.Equal(3, exitCode);
        Assert.EndsWith("Código de error: 3", Assert.Single(Messages));
        Assert.Null(Util.GetInstallPath());
    }
}
