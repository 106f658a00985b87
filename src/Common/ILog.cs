/*
 * Logging contract used through Util.Log; each level takes a message, optionally with an
 * exception.
 */
using System;

namespace CALVILIO.POS.Setup.Common;

public interface ILog
{
    void Debug(string msg);
    void Debug(string message, Exception exception);
    void Error(string message);
    void Error(string message, Exception ex);
    void Fatal(string message);
    void Fatal(string message, Exception ex);
}
