/*
 * Tests the SQL Express step by running InstallSqlExpressPresenter.Install through RunAsUser and
 * answering its boxes. Each test first sets up Agora features with InstallFeatures and instance
 * entries under the SQL Server instance names key. It then checks the return code, the box texts,
 * InstallationWasLaunched, the registry, the recorded service state and the temporary setup
 * folder. The cases cover a POS-only install, a declined offer, an existing AGORA instance, an
 * instance beside another one, a failing setup, a failing extraction and missing media.
 */
using System.IO;
using CALVILIO.POS.Setup.Common;
using CALVILIO.POS.Setup.InstallSqlExpress.Components;
using CALVILIO.POS.Setup.InstallSqlExpress.Presenters;
using Xunit;

namespace CALVILIO.POS.Setup.Tests;

public class InstallSqlExpressTests : SetupTest
{
    /// <summary>
    /// Value names are instance names and their data are instance ids, such as AGORA mapped to
    /// MSSQL16.AGORA.
    /// </summary>
    private const string INSTANCES_KEY = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

    private readonly InstallSqlExpressPresenter presenter = new(new SqlExpressChecker(), new SqlExpressInstaller());

    /// <summary>
    /// This folder is outside State, so Dispose never removes it, and tests that leave it behind
    /// must delete it themselves.
    /// </summary>
    private readonly string setupFolder = Path.Combine(Path.GetTempPath(), "SQLEXPR_SETUP");

    [Fact]
    public void SqlStepIsSkippedForPosDeclinedOrReusesAgora()
    {
        InstallFeatures(Util.POS_FEATURE);
        // With only the POS feature, the step returns 0 without showing any box.
        Assert.Equal(0, RunAsUser(presenter.Install));

        InstallFeatures(Util.SERVER_FEATURE);
        Util.ExtractResourceToFile("CALVILIO.POS.Setup.hibernate.deploy.cfg.xml", Util.HibernateConfigFile);
        // Answering No still returns 0 and deletes the Hibernate config extracted just before.
        Assert.Equal(0, RunAsUser(presenter.Install, Click("No")));
        Assert.False(File.Exists(Util.HibernateConfigFile));

        SetValue(INSTANCES_KEY, "AGORA", "MSSQL16.AGORA");
        // With an AGORA entry under MSSQL16, no box is shown, so the declined run gives the only
        // message.
        Assert.Equal(0, RunAsUser(presenter.Install));

        Assert.StartsWith("Microsoft SQL Server no se encuentra instalado", Assert.Single(Messages));
        Assert.False(presenter.InstallationWasLaunched);
    }

    [Fact]
    public void SqlStepInstallsTheAgoraInstanceBesideAnother()
    {
        InstallFeatures(Util.SERVER_FEATURE);
        // Only a different instance exists, so the offer says SQL Server is installed but not set
        // up for Agora.
        SetValue(INSTANCES_KEY, "SQLEXPRESS", "MSSQL15.SQLEXPRESS");

        Assert.Equal(0, RunAsUser(presenter.Install, Click("Yes")));

        Assert.StartsWith("Microsoft SQL Server se encuentra instalado pero su configuración actual", Assert.Single(Messages));
        Assert.True(presenter.InstallationWasLaunched);
        Assert.Equal("MSSQL16.AGORA", GetValue(INSTANCES_KEY, "AGORA"));
        // The service start mode is read from the state file that the run writes.
        Assert.Equal("auto", ReadState("services/MSSQL$AGORA/start").Trim());
        // A successful run removes its setup folder.
        Assert.False(Directory.Exists(setupFolder));
    }

    [Fact]
    public void SqlSetupFailureShowsItsCodeAndKeepsTheSetupFolder()
    {
        InstallFeatures(Util.SERVER_FEATURE);
        SetValue(INSTANCES_KEY, "AGORA", "MSSQL15.AGORA");

        // With the AGORA id under MSSQL15, Yes leads to a failure whose code 3 is both returned
        // and shown.
        Assert.Equal(3, RunAsUser(presenter.Install, Click("Yes"), Click("OK")));

        Assert.EndsWith("Código de Error: 3 (0x00000003)", Messages[1]);
        // The file is read and the folder deleted before the asserts, so a failing assert cannot
        // leave the folder behind for later tests.
        var configuration = File.ReadAllText(Path.Combine(setupFolder, "ConfigurationFile.ini"));
        Directory.Delete(setupFolder, true);
        Assert.Contains("INSTANCENAME=\"AGORA\"", configuration);
        // None of the percent placeholders may remain unreplaced in the written configuration.
        Assert.DoesNotMatch("%(INSTALLSHAREDDIR|INSTALLSHAREDWOWDIR|INSTANCEDIR|SQLSYSADMINACCOUNTS)%", configuration);
    }

    [Fact]
    public void SqlExtractionFailureOrMissingMediaShowsAnError()
    {
        InstallFeatures(Util.SERVER_FEATURE);
        // A file where the setup folder goes makes the extraction fail.
        File.WriteAllText(setupFolder, "");
        try
        {
            Assert.Equal(2, RunAsUser(presenter.Install, Click("Yes"), Click("OK")));
        }
        finally
        {
            File.Delete(setupFolder);
        }

        // The installer media sits beside the Util assembly, and moving it aside makes the step
        // return -1.
        var media = Path.Combine(Path.GetDirectoryName(typeof(Util).Assembly.Location), "SqlExpress", "SQLEXPR_x64_ENU.EXE");
        File.Move(media, media + ".aside");
        try
        {
            Assert.Equal(-1, RunAsUser(presenter.Install, Click("Yes"), Click("OK")));
        }
        finally
        {
            File.Move(media + ".aside", media);
        }

        // Each run adds the question and then the error, so the errors are at indices 1 and 3, and
        // -1 shows in hex as 0xFFFFFFFF.
        Assert.EndsWith("Código de Error: 2 (0x00000002)", Messages[1]);
        Assert.EndsWith("Código de Error: -1 (0xFFFFFFFF)", Messages[3]);
    }
}
