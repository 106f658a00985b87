using System;
using System.Diagnostics;

namespace CALVILIO.POS.Setup.Common;

public class NativeBridgeConfigurator
{
    private const int NATIVE_BRIDGE_PORT = 1988;

    public void Configure()
    {
        var urlPrefix = $"http://+:{NATIVE_BRIDGE_PORT}/";

        // The delete's exit code is not checked, so a prefix that was never reserved does not stop
        // the add that follows.
        this.RemovePreviousUrlAcl(urlPrefix);

        using var process = Process.Start(new ProcessStartInfo
        {
            CreateNoWindow = true,
            WindowStyle = ProcessWindowStyle.Hidden,
            FileName = "netsh",
            Arguments = $"http add urlacl url={urlPrefix} sddl=\"D:(A;;GX;;;BU)\"",
            RedirectStandardOutput = true,
            UseShellExecute = false,
        });

        // Standard output is read to the end before WaitForExit, so netsh cannot block on a full
        // output pipe while this method waits for it.
        var output = process.StandardOutput.ReadToEnd();

        Console.WriteLine(output);

        if (!process.WaitForExit((int)TimeSpan.FromSeconds(30).TotalMilliseconds))
        {
            throw new TimeoutException("Timeout while adding urlacl entry");
        }

        // A non-zero exit code throws, with the netsh output as the message.
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException(output);
        }
    }

    private void RemovePreviousUrlAcl(string urlPrefix)
    {
        using var process = Process.Start(new ProcessStartInfo
        {
            CreateNoWindow = true,
            WindowStyle = ProcessWindowStyle.Hidden,
            FileName = "netsh",
            Arguments = "http delete urlacl url=" + urlPrefix,
            RedirectStandardOutput = true,
            UseShellExecute = false
        });

        if (!process.WaitForExit((int)TimeSpan.FromSeconds(30).TotalMilliseconds))
        {
            throw new TimeoutException("Timeout while deleting previous urlacl entry");
        }
    }
}
