// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException. It holds
// only what SqlExpressChecker calls, and answers its query for SQL Server services from the
// instances registered in the stand-in registry (advapi32.c): one object per instance. With none
// registered, the SQL Server namespace is missing and Get throws, as WMI does.
using System.IO;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObjectCollection
    {
        internal ManagementObjectCollection(int count) { Count = count; }

        public int Count { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        private readonly string scope;

        public ManagementObjectSearcher(string scope, string queryString) { this.scope = scope; }

        public ManagementObjectCollection Get()
        {
            var instances = Path.Combine(Environment.GetEnvironmentVariable("SETUP_STUBS_STATE"),
                "registry/hkey_local_machine/software/microsoft/microsoft sql server/instance names/sql");
            var count = Directory.Exists(instances) ? Directory.GetFiles(instances).Length : 0;
            if (count == 0)
                throw new ManagementException("Invalid namespace " + scope);
            return new ManagementObjectCollection(count);
        }
    }
}
