namespace CALVILIO.POS.Setup.InstallSqlExpress.Components
{
    /// <summary>
    /// Install returns the exit code of the installation: 0 on success.
    /// </summary>
    public interface IComponentInstaller
    {
        int Install();
    }
}
