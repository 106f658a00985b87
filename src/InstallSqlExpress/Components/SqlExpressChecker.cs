/*
 * Reports whether SQL Server services are present by querying WMI, and treats a failed query as
 * absent.
 */
using System.Management;

namespace CALVILIO.POS.Setup.InstallSqlExpress.Components
{
    public class SqlExpressChecker : IComponentChecker
    {
        public bool IsInstalled()
        {
            return IsExpressEditionInstalled();
        }

        public bool IsExpressEditionInstalled()
        {
            try
            {
                var searcher = new ManagementObjectSearcher("root\\Microsoft\\SqlServer\\ComputerManagement", "select * from SqlServiceAdvancedProperty where SQLServiceType = 1 and (PropertyName = 'SKUNAME' or PropertyName = 'SPLEVEL')");

                var objCollection = searcher.Get();

                // True when the query returns at least one row for service type 1 with a SKUNAME
                // or SPLEVEL property. Any ManagementException yields false.
                return objCollection.Count > 0;
            }
            catch (ManagementException)
            {
                return false;
            }
        }
    }
}
