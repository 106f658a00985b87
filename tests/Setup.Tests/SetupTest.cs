using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALVILIO.POS.Setup.Common;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALVILIO.POS.Setup.Tests;

/// <summary>
/// Each test starts from an empty state of the stand-ins (run under stubs/host, which gives their
/// tools and libraries) on a supported Windows, and answers Setup's windows from another thread, as
/// the user would.
/// </summary>
public abstract class SetupTest : IDisposable
{
    protected const string AGORA_KEY = @"Software\CALVILIO Microelectronics\Agora";

    protected readonly string State = Path.Combine(Path.GetTempPath(), "setup-tests", Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The texts of the message boxes the user answered, in order.
    /// </summary>
    protected readonly List<string> Messages = new();

    protected SetupTest()
    {
        Environment.SetEnvironmentVariable("SETUP_STUBS_STATE", State);
        Directory.CreateDirectory(State);
        Util.Log = new Log(Path.Combine(State, "setup.log"));
        SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuildNumber", "19045");
    }

    protected string InstallFolder => Path.Combine(State, "Ágora");

    public void Dispose()
    {
        ((IDisposable)Util.Log).Dispose();
        Directory.Delete(State, true);
    }

    protected static void SetValue(string key, string name, string value)
    {
        using var registryKey = Registry64.OpenOrCreate(RegistryHive.LocalMachine, key);
        registryKey.SetStringValue(name, value);
    }

    protected static string GetValue(string key, string name)
    {
        using var registryKey = Registry64.Open(RegistryHive.LocalMachine, key);
        return registryKey?.GetStringValue(name);
    }

    protected string ReadState(string path) => File.ReadAllText(Path.Combine(State, path));

    /// <summary>
    /// Installs the features with the stand-in package, as the wizard does.
    /// </summary>
    protected int InstallFeatures(params string[] features)
    {
        var package = Path.Combine(Path.GetDirectoryName(typeof(Util).Assembly.Location), "Agora Restaurant", "data.msi");
        return Util.ExecuteMsiUsingSilentMode(package, InstallFolder, features);
    }

    protected static int RunSetup() => (int)typeof(Util).Assembly.EntryPoint.Invoke(null, null);

    protected static (string, Action<Control>) Click(string text) => (text, control => ((Button)control).PerformClick());

    protected static (string, Action<Control>) Type(string name, string text) => (name, control => control.Text = text);

    protected static (string, Action<Control>) Tick(string name) => (name, control => ((CheckBox)control).Checked = true);

    /// <summary>
    /// Runs Setup's code on this thread while the user takes the steps in order. A step waits until
    /// its control, found by name or text in the open windows, is shown and enabled. Fails when a
    /// step's control does not show up, or when a window is left that no step answers.
    /// </summary>
    protected T RunAsUser<T>(Func<T> setup, params (string Control, Action<Control> Act)[] steps)
    {
        string failure = null;
        var finished = new ManualResetEventSlim();
        var user = new Thread(() =>
        {
            failure = steps.Where(step => !Take(step)).Select(step => "No se ha mostrado " + step.Control).FirstOrDefault();
            if (!finished.Wait(TimeSpan.FromSeconds(60)))
                failure ??= "Ha quedado una ventana sin responder";
            for (; !finished.IsSet; Thread.Sleep(100))
                foreach (var form in OpenForms())
                    Post(form, form.Close);
        });
        user.Start();
        var result = setup();
        finished.Set();
        user.Join();
        Assert.Null(failure);
        return result;
    }

    private bool Take((string Control, Action<Control> Act) step)
    {
        var taken = 0;
        for (var deadline = DateTime.Now.AddSeconds(30); Volatile.Read(ref taken) == 0 && DateTime.Now < deadline; Thread.Sleep(100))
            foreach (var form in OpenForms())
                Post(form, () =>
                {
                    var control = Find(form, step.Control);
                    if (control == null || !control.Visible || !control.Enabled || Interlocked.Exchange(ref taken, 1) == 1)
                        return;
                    // Mono's message box keeps its text in this field.
                    if (form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) is string message)
                        Messages.Add(message);
                    step.Act(control);
                });
        return taken == 1;
    }

    private static void Post(Form form, Action action)
    {
        try
        {
            form.BeginInvoke(action);
        }
        catch (Exception ex) when (ex is InvalidOperationException or ObjectDisposedException)
        {
            // The window closed meanwhile.
        }
    }

    private static Control Find(Control parent, string nameOrText)
    {
        foreach (Control control in parent.Controls)
        {
            if (control.Name == nameOrText || control.Text == nameOrText)
                return control;
            var child = Find(control, nameOrText);
            if (child != null)
                return child;
        }

        return null;
    }

    /// <summary>
    /// The windows shown, the newest first. One that closes meanwhile is left out.
    /// </summary>
    private static Form[] OpenForms()
    {
        try
        {
            return Application.OpenForms.Cast<Form>().Where(form => form.IsHandleCreated && !form.IsDisposed).Reverse().ToArray();
        }
        catch (InvalidOperationException)
        {
            return new Form[0];
        }
    }
}
