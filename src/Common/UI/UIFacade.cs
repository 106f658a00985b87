using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace CALVILIO.POS.Setup.Common.UI;

/// <summary>
/// The dialogs Setup shows to the user.
/// </summary>
public static class UIFacade
{
    private const string CAPTION = "Instalación de Ágora";

    public static void ShowError(string message)
    {
        MessageBox.Show(message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void ShowInfo(string message)
    {
        MessageBox.Show(message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// True when the user answers Yes.
    /// </summary>
    public static bool ShowConfirm(string message)
    {
        return MessageBox.Show(message, CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }

    /// <summary>
    /// Shows a modal wait form with the message while the action runs on a pool thread. Returns
    /// only after the action has ended; an exception from the action is thrown again here.
    /// </summary>
    public static void ShowWaitFormWhileRunning(string message, Action<WaitForm> action)
    {
        Exception error = null;
        using var waitForm = new WaitForm(message);
        // The action starts once the form is shown, so the form has a handle to close it with.
        waitForm.Shown += (_, _) => ThreadPool.QueueUserWorkItem(_ =>
        {
            try
            {
                action(waitForm);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            waitForm.BeginInvoke(new Action(waitForm.Close));
        });
        waitForm.ShowDialog();
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }
}
