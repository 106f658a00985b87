// Stand-in for the Service Control Manager (System.ServiceProcess), whose Mono build throws
// NotImplementedException. It holds only what AgoraProcessManager calls. A service is a folder
// under $SETUP_STUBS_STATE/services, named as the service, with the file "program" (the program
// it runs, written by whoever installs it) and, while it runs, "pid".
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController
    {
        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; private set; }

        private static string Services { get { return Path.Combine(Environment.GetEnvironmentVariable("SETUP_STUBS_STATE"), "services"); } }

        private string Folder { get { return Path.Combine(Services, ServiceName); } }

        private string PidFile { get { return Path.Combine(Folder, "pid"); } }

        public static ServiceController[] GetServices()
        {
            var names = Directory.Exists(Services) ? Directory.GetDirectories(Services) : new string[0];
            return Array.ConvertAll(names, folder => new ServiceController(Path.GetFileName(folder)));
        }

        /// <summary>
        /// Running while the process in "pid" lives; a zombie counts as ended.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (!Directory.Exists(Folder))
                    throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
                var stat = File.Exists(PidFile) ? "/proc/" + File.ReadAllText(PidFile) + "/stat" : "";
                return File.Exists(stat) && !File.ReadAllText(stat).Contains(") Z ") ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        /// <summary>
        /// Runs the service's program detached from Setup's console, as Windows runs services.
        /// </summary>
        public void Start()
        {
            if (Status != ServiceControllerStatus.Stopped)
                throw new InvalidOperationException("An instance of the service " + ServiceName + " is already running.");
            var program = new ProcessStartInfo(File.ReadAllText(Path.Combine(Folder, "program")).Trim())
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            File.WriteAllText(PidFile, Process.Start(program).Id.ToString());
        }

        /// <summary>
        /// Ends the service's program and returns once it has exited.
        /// </summary>
        public void Stop()
        {
            if (Status == ServiceControllerStatus.Running)
            {
                var process = Process.GetProcessById(int.Parse(File.ReadAllText(PidFile)));
                process.Kill();
                process.WaitForExit();
            }
            File.Delete(PidFile);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var start = DateTime.UtcNow;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow - start > timeout)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }
    }
}
