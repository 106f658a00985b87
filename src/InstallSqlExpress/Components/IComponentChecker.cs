/*
 * Contract for asking whether one installable component is already present.
 */
namespace CALVILIO.POS.Setup.InstallSqlExpress.Components
{
    public interface IComponentChecker
    {
        bool IsInstalled();
    }
}
