/*
 * Runs Setup as a user and checks what it leaves behind: the service state, the support contract
 * in the registry, deployed configuration files, programs launched, the URL reservation and the
 * security policy. One test walks the whole wizard; the others call single steps directly,
 * including a non-public one by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CALVILIO.POS.Setup.Common;
using Xunit;

namespace CALVILIO.POS.Setup.Tests;

public class AfterInstallTests : SetupTest
{
    [Fact]
    public void SetupRunsEveryStepToTheSuccessMessage()
    {
        // Walks the wizard pages in order; Hub is ticked on top of the server and POS boxes that
        // start ticked, then Yes and OK answer the closing message boxes.
        var exitCode = RunAsUser(RunSetup,
            Click("Siguiente"), Type("txtInstallLocation", InstallFolder), Tick("chkHub"), Click("Siguiente"),
            Click("Instalar"), Click("Terminar"), Click("Yes"), Click("OK"));
        // Read now, because the reinstall below must remove the service's pid file.
        var serviceRan = File.Exists(Util.ServerStartedFlagFile) && File.Exists(Path.Combine(State, "services/Ágora/pid"));
        // A reinstall stops the running service first.
        InstallFeatures(Util.SERVER_FEATURE);
        Assert.False(File.Exists(Path.Combine(State, "services/Ágora/pid")));

        Assert.Equal(0, exitCode);
        Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), GetValue(AGORA_KEY, "SupportContract"));
        Assert.Equal("La instalación de Ágora se ha completado con éxito.", Messages[Messages.Count - 1]);
        Assert.True(serviceRan);
        Assert.Equal("auto", ReadState("services/Ágora/start").Trim());
        // Ticking Hub makes the server settings record Hub as the installation type.
        Assert.Contains("<InstallationType>Hub</InstallationType>", File.ReadAllText(Path.Combine(InstallFolder, "server.settings.xml")));
        Assert.True(File.Exists(Path.Combine(InstallFolder, "pos.settings.xml")));
        Assert.Contains("Wizard.exe --install", ReadState("programs.log"));
        Assert.Contains("ServerCfg.exe", ReadState("programs.log"));
        Assert.Equal("http://+:1988/ D:(A;;GX;;;BU)\n", ReadState("urlacl"));
        Assert.True(File.Exists(Path.Combine(State, "security-policy.inf")));
    }

    [Fact]
    public void DeploymentWritesTheFilesOfTheInstalledFeaturesAndKeepsExistingOnes()
    {
        // Existing files: log4net.config must be kept as is, while server.settings.xml gets
        // rewritten.
        Directory.CreateDirectory(InstallFolder);
        File.WriteAllText(Path.Combine(InstallFolder, "log4net.config"), "<log4net />");
        File.WriteAllText(Path.Combine(InstallFolder, "server.settings.xml"), "<ServerSettings><InstallationType>Hub</InstallationType></ServerSettings>");
        InstallFeatures(Util.SERVER_FEATURE);

        Assert.Equal(0, RunAsUser(DeployConfigurationFiles));

        Assert.Equal("<log4net />", File.ReadAllText(Path.Combine(InstallFolder, "log4net.config")));
        // With only the server feature installed, the type is rewritten from Hub to Standalone.
        Assert.Contains("<InstallationType>Standalone</InstallationType>", File.ReadAllText(Path.Combine(InstallFolder, "server.settings.xml")));
        Assert.False(File.Exists(Path.Combine(InstallFolder, "pos.settings.xml")));

        // Empty the folder so the listing below shows exactly what a POS-only install deploys.
        Directory.Delete(InstallFolder, true);
        InstallFeatures(Util.POS_FEATURE);

        Assert.Equal(0, RunAsUser(DeployConfigurationFiles));

        Assert.Equal(new[] { "hibernate.cfg.xml", "log4net.config", "pos.settings.xml" },
            Directory.GetFiles(InstallFolder).Select(Path.GetFileName).OrderBy(name => name));
    }

    [Fact]
    public void SecurityPolicyIsAppliedAndTheUrlIsReservedOnce()
    {
        Assert.Equal(0, RunAsUser(() => new SecurityPolicyManager().Apply("CALVILIO.POS.Setup.SecurityConfig.inf")));
        new NativeBridgeConfigurator().Configure();
        // A second Configure call must not add a second URL reservation.
        new NativeBridgeConfigurator().Configure();

        Assert.StartsWith("[Unicode]", ReadState("security-policy.inf"));
        Assert.Equal("http://+:1988/ D:(A;;GX;;;BU)\n", ReadState("urlacl"));
    }

    private static int DeployConfigurationFiles()
    {
        // Program's DeployConfigurationFiles is static and non-public, so it is invoked by
        // reflection with no instance or arguments.
        var program = typeof(Util).Assembly.GetType("CALVILIO.POS.Setup.Program");
        return (int)program.GetMethod("DeployConfigurationFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }
}
