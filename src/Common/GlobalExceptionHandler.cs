/*
 * Routes unhandled exceptions from any thread and from the Windows Forms UI thread into one
 * handler, which shows the error, logs it as fatal and exits the application.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using CALVILIO.POS.Setup.Common.UI;

namespace CALVILIO.POS.Setup.Common;

public class GlobalExceptionHandler
{
    public void AttachToUnhandledExceptions()
    {
        AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledDomainException;
        Application.ThreadException += this.OnThreadException;
    }

    private void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
        HandleUnexpectedException(e.Exception);
    }

    private static void HandleUnexpectedException(Exception ex)
    {
        UIFacade.ShowError(ex.ToString());
        Util.Log.Fatal("Error inesperado", ex);
        Application.Exit();
    }

    private void OnUnhandledDomainException(object sender, UnhandledExceptionEventArgs args)
    {
        // ExceptionObject need not be an Exception, so any other object is replaced by a generic
        // one.
        HandleUnexpectedException(args.ExceptionObject as Exception ?? new Exception("Error desconocido"));
    }
}
