/*
 * Receives every Unity log message through the threaded log event, formats it as type, local time,
 * message and stack trace followed by a blank line, and hands it to a file writer with a flag that
 * is true only for errors and exceptions. The handler is attached in the constructor and removed
 * only in OnDestroy, which also disposes the writer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogsManager
{
    private Logger.LogToFileWriter logsWriter;
    public LogsManager()
    {
        this.logsWriter = new Logger.LogToFileWriter("YummyWarsLog", 500000, 2, string.Empty, 10);
        // This event can be raised from threads other than the main one, so OnLogCallBack may run
        // off the main thread.
        Application.logMessageReceivedThreaded += this.OnLogCallBack;
    }

    private void OnLogCallBack(string condition, string stackTrace, LogType type)
    {
        this.logsWriter.LogHandler(type.ToString() + " " + DateTime.Now.ToString() + " Message: " + condition + System.Environment.NewLine + " Stack: " + stackTrace + System.Environment.NewLine + System.Environment.NewLine, type == LogType.Error || type == LogType.Exception);
    }

    public string GetCurrentLogFilePath()
    {
        return this.logsWriter.GetCurrentLogFilePath();
    }

    public List<string> GetLogFilePaths()
    {
        return this.logsWriter.GetLogFilePaths();
    }

    public void OnDestroy()
    {
        Application.logMessageReceivedThreaded -= this.OnLogCallBack;
        this.logsWriter.SafeDispose();
    }
}
