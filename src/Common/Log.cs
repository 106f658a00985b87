using System;
using System.IO;

namespace CALVILIO.POS.Setup.Common;

/// <summary>
/// Simple log implementation with the following characteristics:
/// 
/// 1. Lazy initialized. No log files created unless needed.
/// 2. Each log entry is immediately written to disk, so no inconsistencies are produced by abrupt process end.
/// </summary>
public class Log : IDisposable, ILog
{
    private readonly StreamWriter writer;

    /// <summary>
    /// The file sits in the user's temp folder and is appended to across runs. AutoFlush writes
    /// every line at once, so nothing is lost if the process ends abruptly.
    /// </summary>
    public Log(string fileName)
    {
        if (writer == null)
        {
            var path = Path.Combine(Path.GetTempPath(), fileName);
            writer = new StreamWriter(path, true);
            writer.AutoFlush = true;
        }
    }

    public void Debug(string msg)
    {
        // Local time, with the day before the month, to the second.
        writer.WriteLine($"{DateTime.Now:dd/MM/yyyy HH:mm:ss} DEBUG: {msg}");
    }

    public void Debug(string message, Exception exception)
    {
        writer.WriteLine(
            $"{DateTime.Now:dd/MM/yyyy HH:mm:ss} DEBUG: {message}\r\n----- EXCEPTION -----\r\n{exception}\r\n---- END EXCEPTION ----");
    }

    public void Error(string message)
    {
        writer.WriteLine($"{DateTime.Now:dd/MM/yyyy HH:mm:ss} ERROR: {message}");
    }

    public void Error(string message, Exception ex)
    {
        writer.WriteLine(
            $"{DateTime.Now:dd/MM/yyyy HH:mm:ss} ERROR: {message}\r\n----- EXCEPTION -----\r\n{ex}\r\n---- END EXCEPTION ----");
    }

    public void Fatal(string message)
    {
        writer.WriteLine($"{DateTime.Now:dd/MM/yyyy HH:mm:ss} FATAL: {message}");
    }

    public void Fatal(string message, Exception ex)
    {
        writer.WriteLine(
            $"{DateTime.Now:dd/MM/yyyy HH:mm:ss} FATAL: {message}\r\n----- EXCEPTION -----\r\n{ex}\r\n---- END EXCEPTION ----");
    }

    /// <summary>
    /// Every write method requires that Dispose has not been called.
    /// </summary>
    public void Dispose()
    {
        writer.Close();
    }
}
